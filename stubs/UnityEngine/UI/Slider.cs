// Engine stand-in: UnityEngine.UI.Slider; value is kept within minValue..maxValue, onValueChanged
// hears changes, and the fill rect stretches from the left to the value.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		[SerializeField]
		private RectTransform m_FillRect;
		[SerializeField]
		private float m_MinValue = 0;
		[SerializeField]
		private float m_MaxValue = 1;
		[SerializeField]
		protected float m_Value;
		[SerializeField]
		private SliderEvent m_OnValueChanged = new SliderEvent();

		public RectTransform fillRect { get { return m_FillRect; } set { m_FillRect = value; UpdateVisuals(); } }
		public float minValue { get { return m_MinValue; } set { if (m_MinValue != value) { m_MinValue = value; Set(m_Value); UpdateVisuals(); } } }
		public float maxValue { get { return m_MaxValue; } set { if (m_MaxValue != value) { m_MaxValue = value; Set(m_Value); UpdateVisuals(); } } }

		public virtual float value
		{
			get { return m_Value; }
			set { Set(value); }
		}

		public float normalizedValue
		{
			get
			{
				if (Mathf.Approximately(minValue, maxValue)) return 0;
				return Mathf.InverseLerp(minValue, maxValue, value);
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			Set(m_Value, false);
			UpdateVisuals();
		}

		private void Set(float input, bool sendCallback = true)
		{
			// Clamping only; Unity's Slider also rounds the value when wholeNumbers is set.
			float newValue = Mathf.Clamp(input, minValue, maxValue);
			if (m_Value == newValue) return;
			m_Value = newValue;
			UpdateVisuals();
			if (sendCallback) m_OnValueChanged.Invoke(newValue);
		}

		/// <summary>The fill stretches from the left to the value (a Filled image fills to it instead).</summary>
		private void UpdateVisuals()
		{
			if (m_FillRect == null || !(m_FillRect.parent is RectTransform)) return;
			// Left to right only; Unity's Slider chooses the axis and side from its direction.
			Vector2 anchorMax = Vector2.one;
			var fillImage = m_FillRect.GetComponent<Image>();
			if (fillImage != null && fillImage.type == Image.Type.Filled)
				fillImage.fillAmount = normalizedValue;
			else
				anchorMax.x = normalizedValue;
			m_FillRect.anchorMin = Vector2.zero;
			m_FillRect.anchorMax = anchorMax;
		}
	}
}
