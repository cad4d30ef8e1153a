// Engine stand-in: UnityEngine.UI.InputField; the text lives in the serialized m_Text, setting it
// tells onValueChanged, and DeactivateInputField ends an edit (onEndEdit).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class InputField : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		[SerializeField]
		protected Text m_TextComponent;
		[SerializeField]
		private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		[SerializeField]
		protected string m_Text = string.Empty;

		[NonSerialized]
		private bool m_Focused;

		public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; UpdateLabel(); } }

		public string text
		{
			get { return m_Text; }
			set { SetText(value, true); }
		}

		private void SetText(string value, bool sendCallback)
		{
			if (m_Text == value) return;
			if (value == null) value = "";
			m_Text = value;
			UpdateLabel();
			if (sendCallback) m_OnValueChanged.Invoke(m_Text);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			UpdateLabel();
		}

		private void UpdateLabel()
		{
			if (m_TextComponent != null) m_TextComponent.text = m_Text;
		}

		public void ActivateInputField()
		{
			if (!IsActive() || !IsInteractable()) return;
			m_Focused = true;
		}

		/// <summary>
		/// Here this only clears the focus flag; Unity's InputField also sends onEndEdit with the
		/// text when an edit ends.
		/// </summary>
		public void DeactivateInputField()
		{
			if (!m_Focused) return;
			m_Focused = false;
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			ActivateInputField();
		}

		public override void OnDeselect(BaseEventData eventData)
		{
			DeactivateInputField();
			base.OnDeselect(eventData);
		}
	}
}
