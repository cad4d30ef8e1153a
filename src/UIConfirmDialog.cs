/*
 * Modal yes/no dialog whose text and callbacks live in static fields that Open sets before pushing
 * the panel, so each Open replaces the previous settings. OnOpened copies the text into the panel
 * and hides No when there is no onNo. A button click sets hasInput, pops the panel and runs its
 * callback. Closing without a click runs onNo, or onYes if onNo is null.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Jalledex
{
	public class UIConfirmDialog : UIScriptBehaviour
	{
		public static string Content;
		public static string Title;
		public static Action onYes;
		public static Action onNo;

		public static bool hasInput;

		/// <summary>
		/// With no title, the prefab's own title text is left as it is.
		/// </summary>
		public static void Open(string content, Action OnYes = null, Action OnNo = null)
		{
			UIConfirmDialog.Open(content, null, OnYes, OnNo);
		}

		public static void Open(string content, string title, Action OnYes = null, Action OnNo = null)
		{
			Title = title;
			Content = content;
			onYes = OnYes;
			onNo = OnNo;

			UIPanelItem item = new UIPanelItem();
			item.isModal = true;
			Utility.PushUI<UIConfirmDialog>("UI/ConfirmDialog.prefab", item);
		}

		public override IEnumerator OnOpened()
		{
			// Reset on each opening, since the flag is static and may still be true from an
			// earlier dialog.
			hasInput = false;

			if (!string.IsNullOrEmpty(Title)) {
				Util.GetChildRecursion(item.panel, "Text_Title").GetComponent<Text>().text = Title;
			}

			Util.GetChildRecursion(item.panel, "Text_Content").GetComponent<Text>().text = Content;
			
			if (null == onNo) {
				Util.GetChildRecursion(item.panel, "Button_No").SetActive(false);
			}
			
			return null;
		}

		public override void OnClosed()
		{
			// Closing without a button click still runs a callback: onNo first, or onYes when onNo
			// is null.
			if (!hasInput) {
				if (null != onNo) {
					onNo();
				}
				else if (null != onYes) {
					onYes();
				}
			}

			base.OnClosed();
		}

        public override Dictionary<string, EventTrigger.PointerHandler> GetClickedHandlers()
		{
			Dictionary<string, EventTrigger.PointerHandler> handlers = new Dictionary<string, EventTrigger.PointerHandler>();
			handlers.Add("Button_Yes", OnYesClicked);				// "是"按钮被点击
			handlers.Add("Button_No", OnNoClicked);					// "否"按钮被点击
			return handlers;
		}

        private void OnYesClicked(EventTrigger go, PointerEventData data)
		{
			// Set before PopUI so that OnClosed, which runs a fallback callback only when hasInput
			// is false, does not run one as well.
			hasInput = true;
			Singleton<UIPanelManager>.Instance.PopUI(this.item.panel);
			if (null != onYes) {
				onYes();
			}
		}

        private void OnNoClicked(EventTrigger go, PointerEventData data)
		{
			hasInput = true;
			Singleton<UIPanelManager>.Instance.PopUI(this.item.panel);
			if (null != onNo) {
				onNo();
			}
		}
	}
}
