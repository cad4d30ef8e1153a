/*
 * Shows a modal panel where the player types a code, sends it through Account.plugin.CallMethod as
 * "CDKey", and turns the reply into a reward. OnOpened subscribes OnMethod to
 * Account.plugin.OnMethod and OnClosed removes it, so replies reach this panel only while it is
 * open. A failed reply shows its tip in a confirm dialog; a successful one grants the listed items
 * and destroys the panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Jalledex
{
	public class UICDKey : UIScriptBehaviour
	{
		public static void Open()
		{
			var item = new UIPanelItem();
			item.isModal = true;
			
			Utility.PushUI<UICDKey>("UI/CDKey.prefab", item);
		}

		public override IEnumerator OnOpened()
		{
			// 设置回传数据回调
			Account.plugin.OnMethod += OnMethod;
			return null;
		}
			
		public override void OnClosed()
		{
			Account.plugin.OnMethod -= OnMethod;
			base.OnClosed();
		}
			
		/// <summary>
		/// The method name is not checked, so any reply raised while this panel is subscribed is
		/// handled as a code result.
		/// </summary>
		public void OnMethod(string method, AccoutPlugin.Result result)
		{
			if (!result.success)
			{
				UIConfirmDialog.Open(result.tip, null, null);
				return;
			}

			// 发道具
			List<int> itemPair = new List<int>();
			// Each ext entry becomes two ints, key then value; text that fails to parse becomes 0.
			// For example, {"101":"5"} gives [101, 5].
			foreach (var kv in result.ext)
			{
				int key = 0;
				int value = 0;
				int.TryParse(kv.Key, out key);
				int.TryParse(kv.Value, out value);
				itemPair.Add(key);
				itemPair.Add(value);
			}
			
			UIGetReward.Open(itemPair.ToArray(), 2);
			
			UIGetReward.AddRewardToAccount();
			Utility.PlayAudioEffect(this, "Audio/UI/Magical.wav");
			//关闭窗口
			Destroy(this.gameObject);
		}

		public override Dictionary<string, EventTrigger.PointerHandler> GetClickedHandlers()
		{
			Dictionary<string, EventTrigger.PointerHandler> handlers = new Dictionary<string, EventTrigger.PointerHandler>();
			handlers.Add("Button", OnYesClicked);				// "是"按钮被点击
			handlers.Add("Button_Back", OnBackClicked);
			
			return handlers;
		}

		private void OnBackClicked(EventTrigger go, PointerEventData data)
		{
			Destroy(this.gameObject);
		}

		private void OnYesClicked(EventTrigger go, PointerEventData data)
		{
			string input = Util.GetChildRecursion(this.gameObject, "InputField").GetComponent<InputField>().text;
			// An empty field sends nothing and gives no feedback.
			if (string.IsNullOrEmpty(input)) {
				return;
			}

			//提交信息到服务器
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters["cdkey"] = input;
			Account.plugin.CallMethod("CDKey", parameters);
		}
	}
}
