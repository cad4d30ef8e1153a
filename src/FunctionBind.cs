namespace Jalledex {
	/// <summary>
	/// Calls a function with the property name and value when a property of a source object is
	/// bound and each time it changes.
	/// </summary>
	public class FunctionBind : BaseBind {
		private System.Action<object, object> func;

		public void SetFunc(System.Action<object, object> func) {
			this.func = func;
		}

		public FunctionBind Bind(object srcOwner, string srcPropName) {
			Binder.Bind(gameObject, srcOwner, srcPropName, OnValueChanged_);
			return this;
		}

		internal override void OnValueChanged(object key, object newValue) {
			if (func != null) {
				func(key, newValue);
			}
		}
	}
}
