/*
 * Drives the title screen. On first start it applies the saved frame-rate and sound settings, and
 * its buttons open the settings, main, about and more-games screens. Button_More and Button_About
 * are shown only when the payment plugin's family id equals Channel.ID_EGAME, a check made each
 * time the object is enabled.
 */
using Jalledex;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Jalledex
{
    public class UIStart : UIScriptBehaviour
    {
        /// <summary>
        /// Static, so the settings are applied once for the life of the process, even if the start
        /// screen is opened again.
        /// </summary>
        static bool isLoad = false;
        public  static void Open()
        {
            Utility.PushUI<UIStart>("UI/Start.prefab", new UIPanelItem());
        }

        void OnEnable()
        {
            int id = Account.plugin.GetFamilyId();
            bool isHuawei = id == Channel.ID_EGAME;
            bool isMiGame = id == Channel.ID_EGAME;
            Util.GetChildRecursion(gameObject, "Button_More").SetActive(isHuawei);
            Util.GetChildRecursion(gameObject, "Button_About").SetActive(isMiGame);  
        }

        void Start()
        {
            if (isLoad)
                return;

            isLoad = true;

            // Power-save mode passes 30 instead of 55 as the first SetFPS value.
            Utility.SetFPS(Account.Instance.setting.isPowerSave ? 30 : 55, 30);

            Singleton<SoundManager>.Instance.IsMusicEnable = Account.Instance.setting.isMusicOn;
            Singleton<SoundManager>.Instance.IsEffectEnable = Account.Instance.setting.isAudioOn;
            // Runs the button visibility check again after the settings are applied.
            OnEnable();
        }

        public override Dictionary<string, EventTrigger.PointerHandler> GetClickedHandlers()
        {
            var dict = new Dictionary<string, EventTrigger.PointerHandler>();
            dict.Add("Button_Setting", OnSettingClicked);
            dict.Add("Button_Start", OnStartClicked);
            dict.Add("Button_About", OnAboutClicked);
            dict.Add("Button_More", OnMoreGameClicked);
            return dict;
        }

        void OnSettingClicked(EventTrigger go, UnityEngine.EventSystems.PointerEventData data)
        {
            UISetting.Open(false);
        }

        void OnStartClicked(EventTrigger go, UnityEngine.EventSystems.PointerEventData data)
        {
            // The start press is logged to the plugin after the main screen is opened.
            UIMain.Open(true);
            Account.plugin.LogEvent("Sys_PressStartGame");
        }

        void OnAboutClicked(EventTrigger go, UnityEngine.EventSystems.PointerEventData data)
        {
            UIAbout.Open();
        }

        void OnMoreGameClicked(EventTrigger go, UnityEngine.EventSystems.PointerEventData data)
        {
            Account.plugin.CallMethod("moreGame");
        }
    }
}
