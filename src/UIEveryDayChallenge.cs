/*
 * Daily challenge panel. OnOpened clones a tab template once per key in the daily challenge table,
 * then fills the current day's star reward slots and shows the challenge level's heart value. A
 * reward button is clickable once the day's earned stars exceed its slot index and the slot is
 * unclaimed. Claiming adds gold, marks the slot, opens the reward popup and logs an event. The
 * challenge button routes match results to the account's challenge data, then runs car selection
 * and level confirmation. After the match, OnMatchReturn reopens the main UI with this panel's
 * Open queued.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalledex
{
    public class UIEveryDayChallenge : UIScriptBehaviour
    {
        private LevelTemplate levelTemplate;

        public static void Open()
        {
            UIPanelItem item = new UIPanelItem();
            item.hideBelowUI = true;
            item.isModal = false;
            Utility.PushUI<UIEveryDayChallenge>("UI/EveryDayChallenge.prefab", item);
        }

        public override IEnumerator OnOpened()
        {
            EveryDayChallengeData everyDayChallenge = Account.Instance.everyDayChallenge;
            EveryDayChallengeUserData currentChallengeUserData = everyDayChallenge.CurrentChallengeUserData;
            // The level is looked up once here and reused by the challenge button and the heart
            // text.
            levelTemplate = Singleton<GameAssetMgr>.Instance.levelDB.GetRow<LevelTemplate>(currentChallengeUserData.template.levelId);
            int currentDayIndex = everyDayChallenge.CurrentDayIndex;
            GameObject top = Util.GetChildRecursion(item.panel, "Top");
            // The first child of Top serves as the tab template. Clones are appended after it, and
            // the template is destroyed once all tabs exist.
            GameObject tabTemplate = top.transform.GetChild(0).gameObject;
            List<int> keys = Singleton<GameAssetMgr>.Instance.everyDayChallengeDB.GetKeys();
            for (int i = 0; i < keys.Count; i++)
            {
                EveryDayChallengeUserData everyDayChallengeUserData = everyDayChallenge.Get(keys[i]);
                GameObject tab = Object.Instantiate(tabTemplate);
                tab.SetActive(true);
                tab.transform.SetParent(top.transform, false);
                // Only the tab whose position equals the current day index starts switched on.
                // Positions follow the order GetKeys returns, not the key values.
                tab.GetComponent<Toggle>().isOn = (currentDayIndex == i);
                // Day labels are 1-based: position 0 reads as day 1.
                Util.GetChildRecursion(tab, "Text_Day").GetComponent<Text>().text = string.Format(Utility.GetTxt("ui/key24"), i + 1);
                Util.GetChildRecursion(tab, "Text_Star").GetComponent<Text>().text = everyDayChallengeUserData.template.gold.ToString();
                UILevel.SetStar(Util.GetChildRecursion(tab, "Stars"), everyDayChallengeUserData.star);
            }
            Object.Destroy(tabTemplate);
            EveryDayChallengeUserData curDay = Account.Instance.everyDayChallenge.CurrentChallengeUserData;
            Transform items = Util.GetChildRecursion(transform, "Items");
            for (int i = 0; i < items.childCount; i++)
            {
                Transform child = items.GetChild(i);
                Util.GetChildRecursion(child, "Gold").GetComponent<Text>().text = curDay.template.GetGold(i + 1).ToString();
                Button btn = Util.GetChildRecursion(child, "Button_Get").GetComponent<Button>();
                // A per-iteration copy of i for the click handler. Slot i, counted from 0, pays
                // GetGold(i + 1).
                int star = i;
                bool taken = curDay.starGots[star];
                // A slot unlocks when the earned star count exceeds its index; for example, 2
                // stars enable slots 0 and 1 but not slot 2.
                btn.interactable = (curDay.star > star && !taken);
                if (taken)
                {
                    Util.GetChildRecursion(btn.gameObject, "Text").GetComponent<Text>().text = Utility.GetTxt("ui/key16");
                }
                btn.onClick.AddListener(delegate
                {
                    int gold = curDay.template.GetGold(star + 1);
                    CurrencyTool.AddMoney(CurrencyType.Gold, gold, false);
                    curDay.starGots[star] = true;
                    btn.interactable = false;
                    Util.GetChildRecursion(btn.gameObject, "Text").GetComponent<Text>().text = Utility.GetTxt("ui/key16");
                    // The popup takes a flat pair of currency type and amount.
                    UIGetReward.Open(new int[2]
                    {
                    (int)CurrencyType.Gold,
                    gold
                    });
                    Utility.PlayAudioEffect(this, "Audio/UI/Magical.wav");
                    // Log names use the 1-based star count; any slot beyond the third logs
                    // nothing.
                    switch (star + 1)
                    {
                        case 1:
                            Account.plugin.LogEvent("Sys_GetEveryDayChannenge1Star");
                            break;
                        case 2:
                            Account.plugin.LogEvent("Sys_GetEveryDayChannenge2Star");
                            break;
                        case 3:
                            Account.plugin.LogEvent("Sys_GetEveryDayChannenge3Star");
                            break;
                    }
                });
            }
            Util.GetChildRecursion(item.panel, "Text_Challenge").GetComponent<Text>().text = levelTemplate.heart.ToString();
            Account.plugin.LogEvent("Sys_EnterEveryDayChannengeUI");
            return null;
        }

        public override Dictionary<string, EventTrigger.PointerHandler> GetClickedHandlers()
        {
            Dictionary<string, EventTrigger.PointerHandler> handlers = new Dictionary<string, EventTrigger.PointerHandler>();
            handlers.Add("Button_Back", OnBackClicked);
            handlers.Add("Button_Challenge", OnChallengeClicked);
            return handlers;
        }

        private void OnBackClicked(EventTrigger go, PointerEventData data)
        {
            Singleton<UIPanelManager>.Instance.PopUI(item.panel);
        }

        private void OnChallengeClicked(EventTrigger go, PointerEventData data)
        {
            // Both callbacks are registered before car selection starts, so the finished match
            // reports to the challenge data and returns through OnMatchReturn.
            Singleton<SettlementManager>.Instance.OnMatchResult = Account.Instance.everyDayChallenge.OnMatchResult;
            Singleton<SettlementManager>.Instance.OnMatchReturn = OnMatchReturn;
            UICarSelect.Open(delegate
            {
                UILevelConfirm.Open(levelTemplate, string.Empty, false, delegate
                {
                    Account.plugin.LogEvent("Sys_EnterEveryDayChannengeMatch");
                });
            });
        }

        private static void OnMatchReturn(bool win)
        {
            // Clears the whole panel stack, then sets this panel's Open as UIMain.onOpenAction
            // before opening the main UI.
            Singleton<UIPanelManager>.Instance.Clear();
            UIMain.onOpenAction = Open;
            UIMain.Open(false);
        }
    }
}
