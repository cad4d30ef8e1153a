/*
 * Entry object that survives scene loads and waits until AccoutHandler holds a creation result. It
 * then shows the loading UI, loads the game config if needed, re-enables input on every panel
 * push, initialises switches and opens the start UI. Update maps Escape to back navigation: pop
 * the top panel, return from the main panel to start, or run the exit flow.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Jalledex;

namespace Jalledex
{
	//游戏入口类
	public class GameStart : Behaviour
	{
		//初始化游戏
		private IEnumerator Start()
		{
			DontDestroyOnLoad(gameObject);
			//等待第三方插件初始化
			while(null == AccoutHandler.OnCreateResult)
				yield return null;
			//启动游戏
			StartCoroutine(StartGame());
		}

		public void OnSignatureFailed()
		{
			int sig = SignatureProtection.GetSignatureHashCode();
			var msg = "" + sig;
			Debug.LogError (msg);
			UIConfirmDialog.Open (msg,()=>{
				Application.Quit();
			}, null);
		}
		//启动游戏
		private IEnumerator StartGame()
		{
            PrefabsUtility prefabs = GetComponent<PrefabsUtility>();
            UILoading.Open(prefabs.prefabs[0]);
            // Stays 0.9 while the config loads and becomes 1 afterwards; it remains 0.9 when the
            // config was already loaded.
            UILoading.progressScale = 0.9f;
            if (Singleton<GameAssetMgr>.Instance.gameConfig == null)
            {
                Coroutine co = StartCoroutine(Singleton<GameAssetMgr>.Instance.LoadConfigAsync());
                UILoading.request = Singleton<GameAssetMgr>.Instance.gameConfigRequest;
                yield return co;
                UILoading.progressScale = 1f;
            }
            Singleton<UIPanelManager>.Instance.panelStack.OnPushPanel += delegate(string arg1, UIPanelItem arg2)
            {
                Singleton<UIPanelManager>.Instance.panelStack.EnableInput(true);
            };
			SwitchDefine.OnInitSwitch ();
			UIStart.Open ();
		}

		//退出按钮
		void Update()
		{
			if(Input.GetKeyUp(KeyCode.Escape)&&MonoSingleton<Scene>.Instance==null)
			{
				UIPanelItem topItem = Singleton<UIPanelManager>.Instance.panelStack.GetTop();
				int panelCount = Singleton<UIPanelManager>.Instance.panelStack.GetCount();
				// With one panel open, Escape on any panel but the main one starts the exit flow
				// unless the plugin has its own exit action; on the main panel it resets to the
				// start UI.
				if (panelCount <= 1)
				{
					if(topItem.panel.GetComponent<UIMain>()==null)
					{
						if(Account.plugin!=null&&!Account.plugin.HasExitAction())
						{
							OnExitClicked();
						}
					}
					else
					{
						Singleton<UIPanelManager>.Instance.Clear();
						UIStart.Open();
					}
				}
				else if(topItem.panel.GetComponent<UIBuyGift>()==null)
				{
					Singleton<UIPanelManager>.Instance.PopUI(topItem.panel);
				}
			}
		}
		void OnExitClicked ()
		{
			// This one channel id skips the confirmation dialog.
			if (Account.plugin.GetChannelId () == 30010100) {
				Account.plugin.CallMethod ("OnExit", null);
			} else {
				UIConfirmDialog.Open (Utility.GetTxt ("ui/key4"), () => {
					Account.plugin.CallMethod ("OnExit", null);
				}, () => {});
			}
		}
	}
}
