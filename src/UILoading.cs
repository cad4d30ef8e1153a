using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Jalledex
{
	/// <summary>
	/// Loading screen. GameStart opens it with the loading view of its PrefabsUtility, then sets
	/// the request being waited on and the share of the bar it fills (progressScale). The bar
	/// (the Slider in the view) and Text_Progress show request.progress * progressScale; the
	/// panel closes itself once that reaches 1, when the request is done and the scale is full.
	/// </summary>
	public class UILoading : UIScriptBehaviour
	{
		public static LoadOperation request;
		public static float progressScale = 1f;

		Slider slider;
		Text progressText;

		public static void Open(GameObject prefab)
		{
			request = null;
			UIPanelItem item = new UIPanelItem();
			item.isModal = false;
			item.hideBelowUI = false;
			Utility.PushUI<UILoading>(prefab, item);
		}

		public override IEnumerator OnOpened()
		{
			slider = GetComponentInChildren<Slider>();
			GameObject text = Util.GetChildRecursion(gameObject, "Text_Progress");
			if (text != null)
			{
				progressText = text.GetComponent<Text>();
			}
			ShowProgress(Progress);
			return null;
		}

		static float Progress
		{
			get { return request != null ? request.progress * progressScale : 0f; }
		}

		void ShowProgress(float progress)
		{
			if (slider != null)
			{
				slider.value = progress;
			}
			if (progressText != null)
			{
				progressText.text = string.Format("{0}%", (int)(progress * 100));
			}
		}

		void Update()
		{
			float progress = Progress;
			ShowProgress(progress);
			if (progress >= 1f && item != null)
			{
				// Cleared first, so the panel asks to close only once.
				request = null;
				Singleton<UIPanelManager>.Instance.PopUI(item.panel);
			}
		}
	}
}
