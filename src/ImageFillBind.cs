/*
 * Drives an Image's fill amount from two bound values, a current value and a maximum, each
 * supplied through its own PropBinder. Both values are cached, so a change to either one
 * recomputes the fill from the latest pair.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalledex {
	public class ImageFillBind : MonoBehaviour {
		private Image mImage;
		private float value;
		private float maxValue;

		public PropBinder MaxBinder {
			get;
			private set;
		}
		public PropBinder ValueBinder {
			get;
			private set;
		}

		public ImageFillBind() {
			MaxBinder = new PropBinder(this);
			ValueBinder = new PropBinder(this);
		}

		internal void OnValueChanged(string key, object newValue) {
			if (mImage == null) {
				mImage = GetComponent<Image>();
			}
			value = Util.Obj2Float(newValue);

			// For value 30 and maxValue 120 the fill is 0.25; the Image is fetched lazily because
			// either callback may fire first.
			mImage.fillAmount = value / maxValue;
		}

		internal void OnMaxValueChanged(string key, object newValue) {
			if (mImage == null) {
				mImage = GetComponent<Image>();
			}

			maxValue = Util.Obj2Float(newValue);

			mImage.fillAmount = value / maxValue;
		}

		public void BindValue(object obj, string valuePropName) {
			ValueBinder.Bind(gameObject, obj, valuePropName, OnValueChanged);
		}

		public void BindMaxValue(object obj, string maxPropName) {
			MaxBinder.Bind(gameObject, obj, maxPropName, OnMaxValueChanged);
		}

		protected virtual void OnEnable() {
			ValueBinder.OnEnable();
			MaxBinder.OnEnable();
		}

		protected virtual void OnDestroy() {
			ValueBinder.OnDestroy();
			MaxBinder.OnDestroy();
		}
	}
}
