using UnityEngine;

namespace Jalledex {
	/// <summary>
	/// A behaviour that follows one property of a source object through its Binder and handles
	/// each value in OnValueChanged.
	/// </summary>
	public abstract class BaseBind : MonoBehaviour {
		private PropBinder binder;

		public PropBinder Binder {
			get {
				if (binder == null) {
					binder = new PropBinder(this);
				}
				return binder;
			}
		}

		public void OnValueChanged_(string key, object value) {
			OnValueChanged(key, value);
		}

		internal abstract void OnValueChanged(object key, object newValue);

		protected virtual void OnEnable() {
			Binder.OnEnable();
		}

		protected virtual void OnDestroy() {
			Binder.OnDestroy();
		}
	}
}
