/*
 * Shows the level-end star reward. OnOpened asks SettlementManager for the star count, shows the
 * gold reward for that count, and shows only the star image that matches it. The close callback
 * given to Open is kept in a static field and run when the panel closes.
 */
using Jalledex;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jalledex
{
    public class UIStarReward : UIScriptBehaviour
    {
        /// <summary>
        /// Static because Open runs before the panel's script exists; each Open replaces the
        /// previous callback.
        /// </summary>
        static Action onClose;

        public static void Open(Action onClose)
        {
            UIStarReward.onClose = onClose;

            UIPanelItem item = new UIPanelItem();
            item.isModal = true;

            Utility.PushUI<UIStarReward>("UI/StarReward.prefab", item);
        }

        public override IEnumerator OnOpened()
        {
            int starNumber = Singleton<SettlementManager>.Instance.CalculateStarNumber();
            int gold = MonoSingleton<Scene>.Instance.GetLevelRewardGoldCount(starNumber);

            Util.GetChildRecursion(item.panel, "Text_Gold").GetComponent<Text>().text = gold.ToString();
            Transform text_starTran = Util.GetChildRecursion(item.panel, "Text_Star").transform;
            for (int i = 0; i < text_starTran.childCount; i++)
            {
                // Only the child at index starNumber - 1 stays active: 3 stars shows child 2,
                // while 0 stars leaves every child hidden.
                text_starTran.GetChild(i).gameObject.SetActive(i == starNumber - 1);
            }

            return null;
        }

        public override void OnClosed()
        {
            if (onClose != null)
            {
                onClose();
            }
        }


        public override Dictionary<string, EventTrigger.PointerHandler> GetClickedHandlers()
        {
            var dict = new Dictionary<string, EventTrigger.PointerHandler>();
            dict.Add("Button_Yes", OnYesClicked);
            return dict;
        }

        public void Next()
        {
            Singleton<UIPanelManager>.Instance.PopUI(gameObject);
        }

        void OnYesClicked(EventTrigger go, UnityEngine.EventSystems.PointerEventData data)
        {
            Next();
            Singleton<UIPanelManager>.Instance.PopUI(item.panel);
        }
    }
}
