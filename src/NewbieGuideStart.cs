/*
 * Runs a beginner tutorial that moves forward on one saved PlayerPrefs integer, "NewbieGuide": 0
 * covers the first race, 1 the second stage, 2 the third, and NewbieGuideData.StepEnd means done.
 * Start subscribes to panel pushes and sends each new panel to a guide routine chosen by panel
 * type and the stored step. Each routine drives NewbieGuideMgr (EnableOverMask, GuideStory,
 * GuideSelectable, ShowWindow) and passes the next routine as a callback, so the steps form a
 * chain. During the race, coroutines pause and resume Time.timeScale between prompts. The three
 * pointer components at the end report a selection to selectedEvent for the handlers attached at
 * that moment, and run onUpdateEvent every frame until then.
 */
using Jalledex;
using Jalledex.NewbieGuide;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalledex
{
    /// <summary>
    /// Lives across scene loads (see Awake), so the panel-push handler added in Start stays active
    /// from the menus into the race and back.
    /// </summary>
    public class NewbieGuideStart : MonoBehaviour
    {
        /// <summary>
        /// Localized guide strings, read once in Awake with Utility.GetTxt by key. Each is shown by
        /// one guide step through GuideStory.
        /// </summary>
        internal string startGuideText;
        internal string leftControllerText;
        internal string rightControllerText;
        internal string openSettingText;
        internal string accelText;
        internal string continueGameText;
        internal string shopItemDescText;
        internal string skillDescText;
        internal string obtainedItemDescText;
        internal string focusEnergyDescText;
        internal string useDaoDanItemText;
        internal string useHuZhaoItemText;
        internal string useDanQiItemText;
        internal string useSkillText;
        internal string battleCompletedText;
        internal string takeRewardText;
        internal string buyGiftText;
        internal string startUpgradeCardText;
        internal string upgradeCardText;

        private bool guidedSetting;

        /// <summary>
        /// Runs before Start, so every string is loaded before the push handler can show any of
        /// them.
        /// </summary>
        private void Awake()
        {
            startGuideText = Utility.GetTxt("guide/startGuide");
            leftControllerText = Utility.GetTxt("guide/leftController");
            rightControllerText = Utility.GetTxt("guide/rightController");
            openSettingText = Utility.GetTxt("guide/openSettingText");
            accelText = Utility.GetTxt("guide/accelText");
            continueGameText = Utility.GetTxt("guide/continueGameText");
            shopItemDescText = Utility.GetTxt("guide/shopItemDescText");
            obtainedItemDescText = Utility.GetTxt("guide/obtainedItemDescText");
            focusEnergyDescText = Utility.GetTxt("guide/focusEnergyDescText");
            skillDescText = Utility.GetTxt("guide/skillDescText");
            useDaoDanItemText = Utility.GetTxt("guide/useDaoDanItemText");
            useHuZhaoItemText = Utility.GetTxt("guide/useHuZhaoItemText");
            useDanQiItemText = Utility.GetTxt("guide/useDanQiItemText");
            useSkillText = Utility.GetTxt("guide/useSkill");
            battleCompletedText = Utility.GetTxt("guide/battleCompletedText");
            takeRewardText = Utility.GetTxt("guide/takeReward");
            buyGiftText = Utility.GetTxt("guide/buyGiftText");
            startUpgradeCardText = Utility.GetTxt("guide/startUpgradeCard");
            upgradeCardText = Utility.GetTxt("guide/upgradeCard");

            // Unity keeps the component's GameObject when a new scene loads. Without this, the
            // guide would be destroyed when the first race scene opens.
            DontDestroyOnLoad(this);
        }

        /// <summary>
        /// PlayerPrefs.GetInt returns 0 for a missing key, so a fresh install counts as step 0.
        /// Example with stored 1: IsBeforeGuide(2) is true, IsAfterGuide(0) is true, IsGuide(1) is
        /// true.
        /// </summary>
        public static bool IsBeforeGuide(int guideIndex)
        {
            return PlayerPrefs.GetInt("NewbieGuide") < guideIndex;
        }

        public static bool IsAfterGuide(int guideIndex)
        {
            return PlayerPrefs.GetInt("NewbieGuide") > guideIndex;
        }

        public static bool IsGuide(int guideIndex)
        {
            return guideIndex == PlayerPrefs.GetInt("NewbieGuide");
        }

        public static bool IsBattleGuide
        {
            get { return (NewbieGuideData.BattleGuideStep == PlayerPrefs.GetInt("NewbieGuide")); }
        }

        /// <summary>
        /// Uses &gt;=, so any stored value at or past StepEnd counts as finished.
        /// </summary>
        public static bool IsFinished
        {
            get { return PlayerPrefs.GetInt("NewbieGuide") >= NewbieGuideData.StepEnd; }
        }

        public static bool IsGuideOpenSetting { get; set; }

        private void Start()
        {
            // A finished player never gets the push handler, so no guide branch can run for them.
            if (IsFinished)
            {
                return;
            }

            // The step is read again on every push, so a value written by an earlier routine picks
            // the branch for the next panel. For example, OnGuideMatchResult writes 1, and the
            // next UIMain push then runs the gift or upgrade prompt rather than UpgradeRole.
            Singleton<UIPanelManager>.Instance.panelStack.OnPushPanel += delegate (string path, UIPanelItem panelItem)
            {
                int guideIndex = PlayerPrefs.GetInt("NewbieGuide");

                if (panelItem.script is UIStart && guideIndex == 0)
                {
                    this.ResetGameEnterButton(panelItem.script as UIStart);
                }
                else if (panelItem.script is UIMatch && guideIndex == 0)
                {
                    StartGuided(panelItem.script as UIMatch);
                }
                else if (panelItem.script is UISetting && guideIndex == 0 && MonoSingleton<Scene>.Instance != null)
                {
                }
                else if (panelItem.script is UITurnOverACard && guideIndex == 1)
                {
                    TakeReward(panelItem.script as UITurnOverACard);
                }
                else if (panelItem.script is UIMain && guideIndex == 1)
                {
                    // With gifts enabled, the gift prompt comes first. BuyGiftComplete then calls
                    // RemainUpgrade itself once the player is back on UIMain.
                    if (Singleton<GameAssetMgr>.Instance.gameConfig.enableGift)
                    {
                        RemainBuyGift(panelItem.script as UIMain);
                    }
                    else
                    {
                        RemainUpgrade(panelItem.script as UIMain);
                    }
                }
                else if (panelItem.script is UICar && guideIndex == 1)
                {
                    UpgradeCar(panelItem.script as UICar);
                }
                else if (panelItem.script is UILevel && guideIndex == 1)
                {
                    ChapterLevel(panelItem.script as UILevel);
                }
                else if (panelItem.script is UILevelConfirm && guideIndex == 1)
                {
                    // LevelConfirm waits before looking up its button, so it has to run as a
                    // coroutine on this object.
                    StartCoroutine(LevelConfirm(panelItem.script as UILevelConfirm));
                }
                else if (panelItem.script is UIMain && guideIndex == 2)
                {
                    UpgradeRole(panelItem.script as UIMain);
                }
                else if (panelItem.script is UIRole && guideIndex == 2)
                {
                    UpgradeRole2(panelItem.script as UIRole);
                }
            };
        }

        #region 第一关
        /// <summary>
        /// 重置开始游戏按钮组件
        /// </summary>
        /// <param name="uiStart"></param>
        public void ResetGameEnterButton(UIStart uiStart)
        {
            // Removes the EventTrigger from Button_Start and adds EnterChapter to its onClick.
            // AddListener leaves any listeners already on onClick in place.
            var goButton = Util.GetChildRecursion(uiStart.transform, "Button_Start");

            EventTrigger eventTrigger = goButton.GetComponent<EventTrigger>();
            // Unity's DestroyObject removes the component at the end of the frame, not right away.
            DestroyObject(eventTrigger);

            Button button = goButton.GetComponent<Button>();
            button.onClick.AddListener(EnterChapter);
        }

        /// <summary>
        /// 进入章节
        /// </summary>
        public void EnterChapter()
        {
            // Level row 0 is raced with a fixed car id and role id, whatever the player owns.
            LevelTemplate levelTemplate = Singleton<GameAssetMgr>.Instance.levelDB.GetRow<LevelTemplate>(0);

            CarUserInfo carUserInfo = new CarUserInfo();
            carUserInfo.id = 5000; //赛车id

            RoleUserInfo roleUserInfo = new RoleUserInfo();
            roleUserInfo.id = 6009; //角色id

            // Swaps in the guide's result handler so the first race ends in OnGuideMatchResult.
            // The return handler stays UILevel's normal one.
            Singleton<SettlementManager>.Instance.OnMatchResult = this.OnGuideMatchResult;
            Singleton<SettlementManager>.Instance.OnMatchReturn = UILevel.OnMatchReturn;

            StartCoroutine(UILevelConfirm.GoToLevel(carUserInfo, roleUserInfo, levelTemplate, -1));
        }

        private void OnGuideMatchResult(int levelId, int cupId, bool isSuccess, int star, int gold, int gotGoldCount)
        {
            // Unlocks the record for the level that was just raced and credits the gold. It does
            // this whatever the isSuccess and star values are.
            LevelUserInfo userInfo = Account.Instance.level.GetLevelUserInfo(levelId);

            //解锁下关
            userInfo.isLocked = false;

            //加金币
            Account.Instance.currency.AddMoney(CurrencyType.Gold, gold, false);

            // Step 1 makes the next card-flip and main-menu pushes run the second-stage routines.
            // Save writes the value to storage so it lasts past a restart.
            PlayerPrefs.SetInt("NewbieGuide", 1);  //指引阶段
            PlayerPrefs.Save();

            // 打赌抽卡触发用的事件
            Singleton<EventDispatcher>.Instance.Dispatch("levelWin", userInfo, cupId, gold, 0, gotGoldCount);
        }

        /// <summary>
        /// 进入比赛界面
        /// </summary>
        public void StartGuided(UIMatch uiObject)
        {
            // Two skill books are granted for the skill step, which the player reaches later.
            Item_userInfo userInfo = Account.Instance.item.FindUserItem((int)ShopType.EmpBomb);
            if (userInfo != null)
            {
                userInfo.number = 2;
            }

            // The skill button stays off through the control and item steps. UseSkill is the only
            // place that enables it again.
            Transform skillItem = Util.GetChildRecursion(UIMatch.Instance.transform, "SkillItem");
            skillItem.GetComponent<Button>().interactable = false;

            // Freezes the race while the first dialog is up. Each later step sets timeScale back
            // to 1 before it waits, then sets it to 0 again before its next prompt.
            Time.timeScale = 0;

            // Clears the skill cooldown at the start, so the skill is ready when UseSkill points
            // to it.
            MonoSingleton<Scene>.Instance.player.skill.ClearCooldown();

            Singleton<NewbieGuideMgr>.Instance.EnableOverMask();
            Singleton<NewbieGuideMgr>.Instance.GuideStory(startGuideText, Controller2);
            Singleton<NewbieGuideMgr>.Instance.ShowWindow();
        }

        /// <summary>
        /// 控制器指引第一步
        /// </summary>
        public void Controller2()
        {
            Account.Instance.setting.isUseAccel = false;

            // Nested prompts: the left button's story callback shows the right button. The right
            // button's callback starts ShopItemDesc. Each level calls EnableOverMask and
            // ShowWindow again.
            var goBtnLeft = Util.GetChildRecursion(UIMatch.Instance.transform, "Button_Left") as RectTransform;

            Singleton<NewbieGuideMgr>.Instance.EnableOverMask();
            Singleton<NewbieGuideMgr>.Instance.GuideSelectable(goBtnLeft);
            Singleton<NewbieGuideMgr>.Instance.GuideStory(leftControllerText, delegate
            {
                var goBtnRight = Util.GetChildRecursion(UIMatch.Instance.transform, "Button_Right") as RectTransform;
                Singleton<NewbieGuideMgr>.Instance.EnableOverMask();
                Singleton<NewbieGuideMgr>.Instance.GuideSelectable(goBtnRight);
                Singleton<NewbieGuideMgr>.Instance.GuideStory(rightControllerText, delegate
                {
                    //开始指引商店道具
                    StartCoroutine(ShopItemDesc());
                });
                Singleton<NewbieGuideMgr>.Instance.ShowWindow();
            });
            Singleton<NewbieGuideMgr>.Instance.ShowWindow();
        }

        /// <summary>
        /// 指引获得物品
        /// </summary>
        /// <returns></returns>
        public IEnumerator ShopItemDesc()
        {
            // Yielding a plain value waits one frame before the race is frozen and the shop prompt
            // is shown.
            yield return 1;

            Time.timeScale = 0;

            var itemParent = Util.GetChildRecursion(UIMatch.Instance.transform, "ShopItems");
            Singleton<NewbieGuideMgr>.Instance.EnableOverMask();
            Singleton<NewbieGuideMgr>.Instance.GuideStory(this.shopItemDescText, UseDaoDanShopItem);
            Singleton<NewbieGuideMgr>.Instance.GuideSelectable(itemParent as RectTransform);
            Singleton<NewbieGuideMgr>.Instance.ShowWindow();

            // Disables every shop item button. UseShopItem later enables one at a time, by child
            // index 0, 1 and then 2.
            for (int i = 0; i < itemParent.childCount; i++)
            {
                var button = itemParent.GetChild(i).GetComponent<Button>();
                button.interactable = false;
            }

            // useItems holds item template ids. Each matching user item is set to 2, so every item
            // the guide points to has stock.
            for (int i = 0; i < Account.Instance.item.useItems.Count; i++)
            {
                int itemTemplateId = Account.Instance.item.useItems[i];
                Item_userInfo itemInfo = Account.Instance.item.FindUserItem(itemTemplateId);
                if (itemInfo != null)
                {
                    itemInfo.number = 2;
                }
            }
        }

        /// <summary>
        /// 使用道旦
        /// </summary>
        public void UseDaoDanShopItem()
        {
            // WaitForSeconds counts scaled time, so the next wait would never finish at timeScale
            // 0. That is why time is resumed first here and in the following steps.
            Time.timeScale = 1;

            var itemParent = Util.GetChildRecursion(UIMatch.Instance.transform, "ShopItems");
            // Timeline after the shop dialog: 8 s, then child 0. Selecting it leads to 3 s, the
            // guide missile, 3 s more, then child 1. Selecting that leads to 3 s, then child 2.
            // Selecting that leads to 5 s, then the skill button.
            StartCoroutine(UseShopItem(itemParent, 8, 0, useDaoDanItemText, () => StartCoroutine(UseHuZhaoShopItem(itemParent))));
        }

        public IEnumerator UseHuZhaoShopItem(Transform itemParent)
        {
            Time.timeScale = 1f;

            yield return new WaitForSeconds(3);

            // Fires MissileEffect's guide-only missile, then UseShopItem waits another 3 s before
            // prompting item 1.
            Singleton<MissileEffect>.Instance.newbieGuideEmissionGuidedMissile();

            StartCoroutine(UseShopItem(itemParent, 3, 1, useHuZhaoItemText, () => UseDanQiShopItem(itemParent)));
        }

        /// <summary>
        /// 使用胆气
        /// </summary>
        public void UseDanQiShopItem(Transform itemParent)
        {
            Time.timeScale = 1;
            StartCoroutine(UseShopItem(itemParent, 3, 2, useDanQiItemText, () => StartCoroutine(UseSkill())));
        }

        /// <summary>
        /// The caller must leave timeScale above 0 or the wait never ends. The story gets a null
        /// callback. The next step is tied to selecting the enabled item through GuideSelectable,
        /// not to closing the text.
        /// </summary>
        private IEnumerator UseShopItem(Transform itemParent, float waitSeconds, int childIndex, string text, System.Action callback)
        {
            yield return new WaitForSeconds(waitSeconds);
            Time.timeScale = 0;
            var itemButton = itemParent.GetChild(childIndex);
            itemButton.GetComponent<Button>().interactable = true;
            Singleton<NewbieGuideMgr>.Instance.EnableOverMask();
            Singleton<NewbieGuideMgr>.Instance.GuideStory(text, null);
            Singleton<NewbieGuideMgr>.Instance.GuideSelectable(itemButton as RectTransform, callback);
            Singleton<NewbieGuideMgr>.Instance.ShowWindow();
        }

        public IEnumerator UseSkill()
        {
            Time.timeScale = 1;
            // A 5 s scaled wait after the third item is selected. Then the race freezes and the
            // skill button is enabled and highlighted.
            yield return new WaitForSeconds(5);

            Time.timeScale = 0;
            var skillItem = Util.GetChildRecursion(UIMatch.Instance.transform, "SkillItem");
            skillItem.GetComponent<Button>().interactable = true;
            Singleton<NewbieGuideMgr>.Instance.EnableOverMask();
            Singleton<NewbieGuideMgr>.Instance.GuideStory(useSkillText, null);
            // Selecting the skill starts ModifyAiSpeed, which waits 3 s and then retunes the AI
            // karts.
            Singleton<NewbieGuideMgr>.Instance.GuideSelectable(skillItem as RectTransform, () => StartCoroutine(ModifyAiSpeed()));
            Singleton<NewbieGuideMgr>.Instance.ShowWindow();
        }

        public IEnumerator ModifyAiSpeed()
        {
            Time.timeScale = 1;

            yield return new WaitForSeconds(3);

            KartRole player = MonoSingleton<Scene>.Instance.player;

            // One random offset between -8 and -3 is drawn once. It is used for all three stats of
            // every AI kart.
            float random = UnityEngine.Random.Range(-8f,-3f);

            for (int i = 0; i < MonoSingleton<Scene>.Instance.kartRoleList.Count; i++)
            {
                KartRole kartRole = MonoSingleton<Scene>.Instance.kartRoleList[i];
                if (kartRole == player)
                {
                    continue;
                }

                // Every kart except the player gets the player's real values plus the offset.
                // Example with an offset of -5: a player max speed of 100 gives the AI 95, and an
                // accel of 20 gives 15.
                kartRole.carController.maxSpeed = player.carUserInfo.GetRealMaxSpeed(player.roleUserInfo) + random;
                kartRole.carController.accelSpeed = player.carUserInfo.GetRealAccel(player.roleUserInfo) + random;
                kartRole.carController.maxSteerAngle = player.carUserInfo.GetRealMaxSteerAngle(player.roleUserInfo) + random;
            }

            // Writes step 1 here as well as in OnGuideMatchResult, so the stored step is 1 before
            // the race result arrives.
            PlayerPrefs.SetInt("NewbieGuide", 1);
            PlayerPrefs.Save();

            StartCoroutine(BattleComplete());
        }

        /// <summary>
        /// Waits 5 s, then freezes and shows the completion text. Closing it runs Settlement.
        /// </summary>
        public IEnumerator BattleComplete()
        {
            yield return new WaitForSeconds(5);
            Time.timeScale = 0;
            Singleton<NewbieGuideMgr>.Instance.EnableOverMask();
            Singleton<NewbieGuideMgr>.Instance.GuideStory(this.battleCompletedText, Settlement);
            Singleton<NewbieGuideMgr>.Instance.ShowWindow();
        }

        public void Settlement()
        {
            // Time must be running again before settlement. SettlementManager then calls the
            // OnMatchResult that EnterChapter set.
            Time.timeScale = 1;
            Singleton<SettlementManager>.Instance.Settlement();
        }

        public void TakeReward(UITurnOverACard uiObject)
        {
            Singleton<NewbieGuideMgr>.Instance.EnableOverMask();
            // Highlights the whole card panel rather than one button.
            Singleton<NewbieGuideMgr>.Instance.GuideSelectable(uiObject.transform as RectTransform);
            // An empty callback, not null, is passed. The next step is driven by RewardToNext
            // watching the Next button, not by closing this window.
            Singleton<NewbieGuideMgr>.Instance.GuideStory(takeRewardText, delegate { });
            Singleton<NewbieGuideMgr>.Instance.ShowWindow();

            StartCoroutine(RewardToNext(uiObject));
        }

        public IEnumerator RewardToNext(UITurnOverACard uiObject)
        {
            // Polls once per frame until the Next child becomes active. Then it removes the mask's
            // event and points at Next, with an empty callback.
            RectTransform next = uiObject.transform.Find("Next") as RectTransform;

            while (!next.gameObject.activeSelf)
            {
                yield return 1;
            }
            Singleton<NewbieGuideMgr>.Instance.RemoveOverMaskEvent();

            Singleton<NewbieGuideMgr>.Instance.GuideSelectable(next, delegate { });
            Singleton<NewbieGuideMgr>.Instance.ShowWindow();
        }
        #endregion

        #region 第二关
        /// <summary>
        /// Closing the text opens the gift window. Subscribing to panel destroys lets the guide
        /// move on once the player is back on the main panel.
        /// </summary>
        public void RemainBuyGift(UIMain uiObject)
        {
            Singleton<NewbieGuideMgr>.Instance.EnableOverMask();
            Singleton<NewbieGuideMgr>.Instance.GuideStory(buyGiftText, () => ShowBuyGiftWindow());
            Singleton<NewbieGuideMgr>.Instance.ShowWindow();
            Singleton<UIPanelManager>.Instance.panelStack.OnDestroyPanel += BuyGiftComplete;
        }

        /// <summary>
        /// Runs on every panel destroy and ignores its arguments. It acts only when UIMain is on
        /// top and no push is pending. It unsubscribes before calling RemainUpgrade, so it fires
        /// only once.
        /// </summary>
        private void BuyGiftComplete(string arg1, UIPanelItem arg2)
        {
            UIPanelItem item = Singleton<UIPanelManager>.Instance.panelStack.GetTop();
            if (item.script is UIMain && !Singleton<UIPanelManager>.Instance.panelStack.HasPushTask())
            {
                Singleton<UIPanelManager>.Instance.panelStack.OnDestroyPanel -= BuyGiftComplete;
                this.RemainUpgrade(item.script as UIMain);
            }
        }

        public void ShowBuyGiftWindow()
        {
            // The window opens only when SwitchDefine.GetGift("1") returns a value. It uses shop
            // row 12.
            if (SwitchDefine.GetGift("1") != null)
            {
                UIBuyGift.Open(Singleton<GameAssetMgr>.Instance.shopDB.GetRow<ShopTemplate>(12), null, false, true);
            }
        }

        public void RemainUpgrade(UIMain uiObject)
        {
            Singleton<NewbieGuideMgr>.Instance.EnableOverMask();
            // Closing the upgrade text leads to LevelGuide, which highlights Button_Level.
            Singleton<NewbieGuideMgr>.Instance.GuideStory(startUpgradeCardText, () => LevelGuide(uiObject));
            Singleton<NewbieGuideMgr>.Instance.ShowWindow();
        }

        public void LevelGuide(UIMain uiObject)
        {
            Singleton<NewbieGuideMgr>.Instance.EnableOverMask();
            var goBtnLevel = uiObject.transform.Find("Button_Level") as RectTransform;
            // The empty callback ends this chain. The next step comes from whichever panel the
            // press pushes, through the handler in Start.
            Singleton<NewbieGuideMgr>.Instance.GuideSelectable(goBtnLevel, delegate { });
            Singleton<NewbieGuideMgr>.Instance.ShowWindow();
        }

        /// <summary>
        /// Card-upgrade chain: Toggles with the text, then Toggle_Prop, then Button_Upgrade_Car,
        /// then Button_Next. Each selection starts the next step.
        /// </summary>
        public void UpgradeCar(UICar uiObject)
        {
            var goToggles = Util.GetChildRecursion(uiObject.transform, "Toggles") as RectTransform;
            Singleton<NewbieGuideMgr>.Instance.EnableOverMask();
            Singleton<NewbieGuideMgr>.Instance.GuideSelectable(goToggles);
            Singleton<NewbieGuideMgr>.Instance.GuideStory(upgradeCardText, () => this.UpgradeCar2(uiObject));
            Singleton<NewbieGuideMgr>.Instance.ShowWindow();
        }

        public void UpgradeCar2(UICar uiObject)
        {
            var goToggleProp = Util.GetChildRecursion(uiObject.transform, "Toggle_Prop") as RectTransform;
            Singleton<NewbieGuideMgr>.Instance.EnableOverMask();
            Singleton<NewbieGuideMgr>.Instance.GuideSelectable(goToggleProp, () => this.UpgradeCar3(uiObject));
            Singleton<NewbieGuideMgr>.Instance.ShowWindow();
        }

        public void UpgradeCar3(UICar uiObject)
        {
            var goBtnUpgrade = Util.GetChildRecursion(uiObject.transform, "Button_Upgrade_Car") as RectTransform;
            Singleton<NewbieGuideMgr>.Instance.GuideSelectable(goBtnUpgrade, () => this.NextToLevel(uiObject));
            Singleton<NewbieGuideMgr>.Instance.ShowWindow();
        }

        public void NextToLevel(UICar uiObject)
        {
            var goBtnNext = Util.GetChildRecursion(uiObject.transform, "Button_Next") as RectTransform;
            Singleton<NewbieGuideMgr>.Instance.GuideSelectable(goBtnNext, delegate { });
            Singleton<NewbieGuideMgr>.Instance.ShowWindow();
        }

        public void ChapterLevel(UILevel uiObject)
        {
            // Points at the first child of LevelContent, and that child's transform is assumed to
            // be a RectTransform.
            var goContent = Util.GetChildRecursion(uiObject.transform, "LevelContent") as RectTransform;
            var levelButton = goContent.GetChild(0) as RectTransform;
            Singleton<NewbieGuideMgr>.Instance.GuideSelectable(levelButton, delegate { });
            Singleton<NewbieGuideMgr>.Instance.ShowWindow();
        }

        public IEnumerator LevelConfirm(UILevelConfirm uiObject)
        {
            // The 0.56 s is scaled time, so this wait also needs timeScale above 0.
            yield return new WaitForSeconds(0.56f);
            var btnOk = Util.GetChildRecursion(uiObject.transform, "Button_Yes") as RectTransform;
            // The highlight goes on Button_Yes's first child, not on Button_Yes itself.
            btnOk = btnOk.GetChild(0) as RectTransform;
            Singleton<NewbieGuideMgr>.Instance.GuideSelectable(btnOk, () =>
            {
                // Step 2 makes the next UIMain push run UpgradeRole instead of the second-stage
                // prompts.
                PlayerPrefs.SetInt("NewbieGuide", 2);  //指引阶段
                PlayerPrefs.Save();
            });
            Singleton<NewbieGuideMgr>.Instance.ShowWindow();
        }
        #endregion

        #region 第三关
        public void UpgradeRole(UIMain uiObject)
        {
            Singleton<NewbieGuideMgr>.Instance.EnableOverMask();
            // Highlights Button_m2. Its press pushes a panel, and a UIRole push at step 2
            // continues with UpgradeRole2.
            var goBtnRole = Util.GetChildRecursion(uiObject.transform, "Button_m2") as RectTransform;
            Singleton<NewbieGuideMgr>.Instance.GuideSelectable(goBtnRole, delegate { });
            Singleton<NewbieGuideMgr>.Instance.ShowWindow();
        }

        public void UpgradeRole2(UIRole uiObject)
        {
            Singleton<NewbieGuideMgr>.Instance.EnableOverMask();
            // UIRole's upgrade control uses the same child name as the car panel,
            // Button_Upgrade_Car.
            var goBtnUpgrade = Util.GetChildRecursion(uiObject.transform, "Button_Upgrade_Car") as RectTransform;
            Singleton<NewbieGuideMgr>.Instance.GuideSelectable(goBtnUpgrade, () => this.UpgradeRole3(uiObject));
            Singleton<NewbieGuideMgr>.Instance.ShowWindow();
        }

        public void UpgradeRole3(UIRole uiObject)
        {
            var goBtnBack = Util.GetChildRecursion(uiObject.transform, "Button_Back") as RectTransform;
            Singleton<NewbieGuideMgr>.Instance.GuideSelectable(goBtnBack, delegate
            {
                // Writing StepEnd makes IsFinished true, so on the next launch Start returns
                // before subscribing.
                PlayerPrefs.SetInt("NewbieGuide", NewbieGuideData.StepEnd);
                PlayerPrefs.Save();
            });
            Singleton<NewbieGuideMgr>.Instance.ShowWindow();
        }
        #endregion
    }
}

namespace Jalledex.NewbieGuide
{
    /// <summary>
    /// Runs onUpdateEvent every frame until selection. The first pointer down reports false and
    /// then removes this component.
    /// </summary>
    public class PointerDownEvent : MonoBehaviour, ISelectedEvent, IPointerDownHandler
    {
        public event System.Action onUpdateEvent;
        public event System.Action<bool> selectedEvent;

        void Update()
        {
            if (this.onUpdateEvent != null)
            {
                this.onUpdateEvent();
            }
        }

        void OnDisable()
        {
            // Being disabled reports true. Unity also calls OnDisable when the component is
            // destroyed. After a pointer down, though, Selected has already cleared selectedEvent,
            // so the DestroyImmediate does not report a second time.
            this.Selected(true);
        }

        #region IPointerDownHandler 成员

        public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
        {
            this.Selected(false);
            DestroyImmediate(this);
        }

        #endregion

        /// <summary>
        /// Copies and clears both events before invoking. That makes the report fire once even if a
        /// handler disables this object or adds itself again.
        /// </summary>
        private void Selected(bool disable)
        {
            if (this.selectedEvent != null)
            {
                System.Action<bool> temp = this.selectedEvent;
                this.selectedEvent = null;
                this.onUpdateEvent = null;
                temp(disable);
            }
        }
    }

    /// <summary>
    /// Same contract as PointerDownEvent, but it fires on pointer up instead of pointer down.
    /// </summary>
    public class PointerUpvent : MonoBehaviour, ISelectedEvent, IPointerUpHandler
    {
        public event System.Action onUpdateEvent;
        public event System.Action<bool> selectedEvent;


        void Update()
        {
            if (this.onUpdateEvent != null)
            {
                this.onUpdateEvent();
            }
        }

        void OnDisable()
        {
            this.Selected(true);
        }

        #region IPointerUpHandler 成员

        public void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
        {
            this.Selected(false);
            DestroyImmediate(this);
        }

        #endregion

        private void Selected(bool disable)
        {
            if (this.selectedEvent != null)
            {
                System.Action<bool> temp = this.selectedEvent;
                this.selectedEvent = null;
                this.onUpdateEvent = null;
                temp(disable);
            }
        }
    }

    /// <summary>
    /// Same contract, but it fires on the click callback from the OnClickedEventTrigger base class.
    /// </summary>
    public class PointerClickEvent :OnClickedEventTrigger, ISelectedEvent
    {
        public event System.Action onUpdateEvent;
        public event System.Action<bool> selectedEvent;

        private void Update()
        {
            if (this.onUpdateEvent != null)
            {
                this.onUpdateEvent();
            }
        }

        private void OnDisable()
        {
            this.Selected(true);
        }

        #region IPointerClickHandler 成员

        public override void OnPointerClicked(PointerEventData eventData)
        {
            this.Selected(false);
            DestroyImmediate(this);
        }

        #endregion

        private void Selected(bool disable)
        {
            if (this.selectedEvent != null)
            {
                System.Action<bool> temp = this.selectedEvent;

                this.selectedEvent = null;
                this.onUpdateEvent = null;

                temp(disable);
            }
        }
    }
}
