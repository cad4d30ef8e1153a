using UnityEngine.UI;

namespace Jalledex {
	/// <summary>
	/// Keeps the Text on its object showing a property of a source object.
	/// </summary>
	public class TextBind : BaseBind {
		public TextBind Bind(object srcOwner, string srcPropName) {
			Binder.Bind(gameObject, srcOwner, srcPropName, OnValueChanged_);
			return this;
		}

		internal override void OnValueChanged(object key, object newValue) {
			Text text = GetComponent<Text>();
			if (text != null) {
				text.text = newValue != null ? newValue.ToString() : string.Empty;
			}
		}
	}
}
