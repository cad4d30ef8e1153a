/*
 * Shows a modal settings panel whose toggles write straight into the account's settings and apply
 * them to sound and frame rate. Open stores isShowBtns in a static field before pushing, and
 * OnOpened reads it to hide the button row. OnOpened pauses the game through Utility.PauseGame,
 * and OnDestroy calls Utility.ResumeGame, pairing the two. The modal area, Bg_1 and the continue
 * button all pop the panel, while exit asks a running match to end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System;
using UnityEngine.UI;

namespace Jalledex
{
	public class UISetting : UIScriptBehaviour
	{
		public static void Open(bool isShowBtns = true)
		{
			UIPanelItem item = new UIPanelItem();
			item.isModal = true;

			// The value is static, so it must be set before the panel opens, and the last Open
			// call wins.
			UISetting.isShowBtns = isShowBtns;

			Utility.PushUI<UISetting>("UI/Setting.prefab", item);

			if(Scene.Instance != null)
			{
				// The native pause call is made only when a race scene exists and the guide is not
				// the one showing settings.
				if (!NewbieGuideStart.IsGuideOpenSetting)
				{
					Debug.Log("OnPauseGame");
					Account.plugin.CallMethod("OnPauseGame");
				}
			}
		}

		private static bool isShowBtns = true;

		public override IEnumerator OnOpened()
		{
			Toggle accelToggle = Util.GetChildRecursion(item.panel, "Toggle_Accel").GetComponent<Toggle>();
			Toggle musicToggle = Util.GetChildRecursion(item.panel, "Toggle_Music").GetComponent<Toggle>();
			Toggle audioToggle = Util.GetChildRecursion(item.panel, "Toggle_Audio").GetComponent<Toggle>();
			Toggle powerSaveToggle = Util.GetChildRecursion(item.panel, "Toggle_HighEnd").GetComponent<Toggle>();
			
			// Toggles take their saved values before listeners are attached, so this
			// initialisation fires no handler.
			accelToggle.isOn = Account.Instance.setting.isUseAccel;
			musicToggle.isOn = Account.Instance.setting.isMusicOn;
			audioToggle.isOn = Account.Instance.setting.isAudioOn;
			powerSaveToggle.isOn = Account.Instance.setting.isPowerSave;
			
			accelToggle.onValueChanged.AddListener(OnAccelValueChanged);
			musicToggle.onValueChanged.AddListener(OnMusicValueChanged);
			audioToggle.onValueChanged.AddListener(OnAudioValueChanged);
			powerSaveToggle.onValueChanged.AddListener(OnHighEndValueChanged);
			
			Util.GetChildRecursion(item.panel, "Version").GetComponent<Text>().text = PluginNativeHelp.Native_GetVersion();

			if (!isShowBtns) { Util.GetChildRecursion(item.panel, "Buttons").SetActive(false); }

			if (NewbieGuideStart.IsBattleGuide)
			{
				var exitBtn = Util.GetChildRecursion(gameObject, "Button_Exit").GetComponent<Button>();
				exitBtn.interactable = false;
			}

			// The argument says whether a race scene exists. OnDestroy's ResumeGame runs either
			// way.
			Utility.PauseGame( Scene.Instance != null );

			return null;
		}
		
		public override Dictionary<string, EventTrigger.PointerHandler> GetClickedHandlers() 
		{
			Dictionary<string, EventTrigger.PointerHandler> handlers = new Dictionary<string, EventTrigger.PointerHandler>();
			handlers.Add("modal", OnContinueClicked);
			handlers.Add("Bg_1", OnContinueClicked);
			handlers.Add("Button_Continue", OnContinueClicked);
			handlers.Add("Button_Exit", OnExitClicked);
			handlers.Add("Button_Restart", OnRestartClicked);
			return handlers;
		}
		
		protected override void OnDestroy()
		{
			Utility.ResumeGame();
			base.OnDestroy ();
		}
		
		private void OnAccelValueChanged(bool isOn)
		{
			Account.Instance.setting.isUseAccel = isOn;
		}
		
		private void OnMusicValueChanged(bool isOn)
		{
			Account.Instance.setting.isMusicOn = isOn;
			Singleton<SoundManager>.Instance.IsMusicEnable = isOn;
		}
		
		private void OnAudioValueChanged(bool isOn)
		{
			Account.Instance.setting.isAudioOn = isOn;
			Singleton<SoundManager>.Instance.IsEffectEnable = isOn;
		}
		
		private void OnHighEndValueChanged(bool isOn)
		{
			Account.Instance.setting.isPowerSave = isOn;
			// Power save caps the frame rate at 30, otherwise 55. The second argument is 30 in
			// both cases.
			Utility.SetFPS(Account.Instance.setting.isPowerSave?30:55, 30);
		}
		
		private void OnExitClicked(EventTrigger go, UnityEngine.EventSystems.PointerEventData data)
		{
			// Outside a match, exit does nothing.
			if (UIMatch.Instance != null)
				UIMatch.Instance.AskExitMatch();
		}
		
		private void OnContinueClicked(EventTrigger go, UnityEngine.EventSystems.PointerEventData data)
		{
			UIPanelManager.Instance.PopUI(item.panel);
		}

		private void OnRestartClicked(EventTrigger go, UnityEngine.EventSystems.PointerEventData data)
		{
		}
	}
}
