/*
 * Builds the level select screen: one page per chapter row in chapterDB, each with a button per
 * level. It also handles unlocking chapters, claiming chapter rewards and starting levels.
 * OnOpened detaches the chapter and level templates, then clones them for every chapter and level.
 * FillChapter fills the clones, and UpdateChapter and UpdateLevel set their lock, star and reward
 * state. Triggers carry the chapter, level or cloned row as user data, so click handlers can
 * redraw the right row after a purchase or claim. Starting a level sets SettlementManager's result
 * and return callbacks, and OnMatchReturn later clears the UI and reopens the main screen.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jalledex
{
    public class UILevel : UIScriptBehaviour
    {

        /// <summary>
        /// 章节模板
        /// </summary>
        GameObject chapterTemplate;

        /// <summary>
        /// 关卡模板
        /// </summary>
        GameObject levelTemplate;
        UIPage page;
        global::PageArrowControl arrowControl;

        public static void Open()
        {
            UIPanelItem item = new UIPanelItem();
            item.isModal = false;
            item.hideBelowUI = true;
            Utility.PushUI<UILevel>("UI/Level.prefab", item);
        }

        public override IEnumerator OnOpened()
        {
            GameObject pageGo = Util.GetChildRecursion(item.panel, "Page");
            Transform chapterContent = Util.GetChildRecursion(pageGo, "Content").transform;
            // 克隆一个章节模板
            chapterTemplate = chapterContent.GetChild(0).gameObject;
            Utility.DetachTo(chapterTemplate, item.panel);

            // 克隆一个关卡模板
            levelTemplate = Util.GetChildRecursion(chapterTemplate, "LevelContent").transform.GetChild(0).gameObject;
            // Both templates are detached before the loop clones anything. Each level button is
            // later cloned from levelTemplate into its own chapter's LevelContent.
            Utility.DetachTo(levelTemplate, item.panel);

            ExcelDatabase chapterDB = GameAssetMgr.Instance.chapterDB;
            // Chapters are laid out in the order GetKeys returns them. The loop index becomes the
            // chapter number shown in the level labels.
            List<int> chapterIds = chapterDB.GetKeys();
            for (int i = 0; i < chapterIds.Count; ++i)
            {
                GameObject chapterGo = GameObject.Instantiate(chapterTemplate);
                chapterGo.SetActive(true);
                chapterGo.transform.SetParent(chapterContent, false);

                ChapterTemplate chapter = chapterDB.GetRow<ChapterTemplate>(chapterIds[i]);
                Util.GetChildRecursion(chapterGo, "Image_Title_Bg/Image").GetComponent<Text>().text = chapter.title;

                // 解锁按钮
                GameObject lockGroup = Util.GetChildRecursion(chapterGo, "UnlockGroup");
                EventTrigger unlockTrigger = Util.GetOrAddChildComponent<EventTrigger>(lockGroup, "Button_Unlock");
                // The unlock and reward triggers both carry the chapter template and its cloned
                // row, so their handlers can redraw just that row.
                unlockTrigger.AddUserData("chapter", chapter);
                unlockTrigger.AddUserData("item", chapterGo);
                unlockTrigger.onClicked += OnUnlockClicked;

                // 打开奖励
                EventTrigger openTrigger = Util.GetOrAddChildComponent<EventTrigger>(chapterGo, "Image_Reward_Close");
                openTrigger.onClicked += OnOpenRewardClicked;
                openTrigger.AddUserData("chapter", chapter);
                openTrigger.AddUserData("item", chapterGo);

                // FillChapter creates the level buttons. UpdateChapter then sets the lock cover,
                // the star total and the reward state.
                FillChapter(chapterGo, chapter, i);
                UpdateChapter(chapterGo, chapter);
            }


            // 从上一次玩过的章节开始

            page = pageGo.GetComponent<UIPage>();

            // The pager opens on the chapter from GetCurChapterIndex, and the arrow control is
            // reset for the same index.
            int index = Account.Instance.level.GetCurChapterIndex();
            page.SetPage(index, true);


            arrowControl = pageGo.GetComponent<global::PageArrowControl>();
            arrowControl.ResetPageVisible(index);

            // 礼包
            if (NewbieGuideStart.IsFinished)
            {
                // The gift popup is shown only after the newbie guide has finished. The two gift
                // buttons depend on enableGift instead.
                SwitchDefine.ShowGift("15", null, false);
            }
            Util.GetChildRecursion(item.panel, "Button_Gift1").SetActive(GameAssetMgr.Instance.gameConfig.enableGift);
            Util.GetChildRecursion(item.panel, "Button_Gift2").SetActive(GameAssetMgr.Instance.gameConfig.enableGift);

            return null;
        }

        void FillChapter(GameObject chapterGo, ChapterTemplate chapter, int chapterIndex)
        {
            // One button is added per level in chapter.levels order, so child k of LevelContent is
            // level k. OnUnlockClicked relies on child 0 being the first level.
            LevelData levelData = Account.Instance.level;

            for (int i = 0; i < chapter.levels.Count; ++i)
            {
                GameObject child = GameObject.Instantiate(this.levelTemplate);
                child.SetActive(true);
                child.transform.SetParent(Util.GetChildRecursion(chapterGo.transform, "LevelContent"), false);

                LevelTemplate levelTemplate = chapter.levels[i];
                LevelUserInfo userInfo = levelData.GetLevelUserInfo(levelTemplate.templateId);

                EventTrigger trigger = Util.GetOrAddComponent<EventTrigger>(child);
                trigger.onClicked += OnLevelClicked;
                trigger.AddUserData("level", levelTemplate);

                // The label is built from 1-based numbers, two digits each. Example: chapter index
                // 0, level i=2 gives "01-03".
                Util.GetChildRecursion(child, "Text_Name").GetComponent<Text>().text = string.Format("{0:00}-{1:00}", chapterIndex + 1, i + 1);
                Util.GetChildRecursion(child, "Text_Title").GetComponent<Text>().text = levelTemplate.name;
                UpdateLevel(child, userInfo);
            }
        }
        /// <summary>
        /// Shows either the lock group or the unlock group. When locked, the lock text's current
        /// content is used as a format string with unlockStar: a text of "Need {0}" and an
        /// unlockStar of 12 give "Need 12". When unlocked, it shows the first star condition, the
        /// stars earned and the cup or normal background. The condition text is hidden for cup
        /// levels in both cases.
        /// </summary>
        void UpdateLevel(GameObject child, LevelUserInfo info)
        {
            LevelTemplate template = info.template;
            bool isLocked = info.isLocked;
            GameObject lockGroup = Util.GetChildRecursion(child, "LockGroup");
            GameObject unLockGroup = Util.GetChildRecursion(child, "UnlockGroup");
            GameObject textCond = Util.GetChildRecursion(unLockGroup, "Text_Cond");

            lockGroup.SetActive(isLocked);
            unLockGroup.SetActive(!isLocked);
            if (isLocked)
            {
                Text textLock = Util.GetChildRecursion(lockGroup, "Text_Lock").GetComponent<Text>();
                textLock.text = string.Format(textLock.text, template.unlockStar);
            }
            else
            {
                textCond.GetComponent<Text>().text = template.GetStarCondition(0).ToString();
                GameObject stars = Util.GetChildRecursion(unLockGroup, "Stars");
                SetStar(stars, info != null ? info.star : 0);

                Util.GetChildRecursion(child, "Bg_Cup").SetActive(template.IsCupLevel);
                Util.GetChildRecursion(child, "Bg").SetActive(!template.IsCupLevel);
            }

            textCond.SetActive(!template.IsCupLevel);
        }
        /// <summary>
        /// Shows the first star children and hides the rest. Example: with 3 children, star 2 shows
        /// two and star 0 hides all. A star count above the child count shows all of them.
        /// </summary>
        public static void SetStar(GameObject starGo, int star)
        {
            // 数量 应该与数据配置
            for (int i = 0; i < starGo.transform.childCount; ++i)
            {
                starGo.transform.GetChild(i).gameObject.SetActive(i < star);
            }
        }

        void UpdateChapter(GameObject child, ChapterTemplate chapter)
        {
            // The unlock group, with its diamond price, is shown only while the chapter is locked.
            GameObject lockGo = Util.GetChildRecursion(child, "UnlockGroup");
            lockGo.SetActive(chapter.isLocked);
            if (chapter.isLocked)
            {
                Util.GetChildRecursion(lockGo, "Text_Unlock").GetComponent<Text>().text = chapter.unlockDiamond.ToString();
            }

            // 星星
            Text starText = Util.GetChildRecursion(child, "Text_Star").GetComponent<Text>();
            // Example: 7 stars earned out of 15 gives "7/15".
            starText.text = string.Format("{0}/{1}", Account.Instance.level.GetChapterGainedStar(chapter), chapter.totalStarCount);

            // 奖励
            {
                GameObject close = Util.GetChildRecursion(child, "Image_Reward_Close");
                GameObject open = Util.GetChildRecursion(child, "Image_Reward_Open");

                ChapterUserInfo chapterInfo = Account.Instance.level.GetChapterUserInfo(chapter.templateId);
                // The closed chest shows until the reward is taken, and it animates only while the
                // reward can be claimed. The open chest shows after the reward is taken.
                close.SetActive(!chapterInfo.isGotReward);
                DOTweenAnimation doTweenAnim = close.GetComponent<DOTweenAnimation>();
                if (chapterInfo.CanGetReward)
                {
                    doTweenAnim.DOPlay();
                }
                else
                {
                    doTweenAnim.DOPause();
                }
                open.SetActive(chapterInfo.isGotReward);
            }
        }

        void SelectChapter(int index)
        {
        }

        /// <summary>
        /// Pairs each fixed button name under the panel with its click handler.
        /// </summary>
        public override Dictionary<string, EventTrigger.PointerHandler> GetClickedHandlers()
        {
            Dictionary<string, EventTrigger.PointerHandler> result = new Dictionary<string, EventTrigger.PointerHandler>();
            result.Add("Button_Back", OnBackClicked);
            result.Add("Button_Gift1", OnGift1Clicked);
            result.Add("Button_Gift2", OnGift2Clicked);
            return result;
        }


        protected virtual void OnIndexChanged(int index)
        {
            SelectChapter(index);
        }


        /// <summary>
        /// Opens the reward popup for any chapter, whether the reward can be claimed or not. The
        /// confirm callback checks CanGetReward again when it runs. It marks the reward as taken
        /// before adding it to the account, then redraws that chapter row. When the reward can't be
        /// claimed a tip is set; otherwise the confirm button text changes.
        /// </summary>
        void OnOpenRewardClicked(EventTrigger trigger, UnityEngine.EventSystems.PointerEventData data)
        {
            ChapterTemplate template = trigger.GetUserData<ChapterTemplate>("chapter");
            UIGetReward.Open(template.rewards, 2);
            ChapterUserInfo info = Account.Instance.level.GetChapterUserInfo(template.templateId);
            UIGetReward.OnConfirm += () =>
            {
                if (info.CanGetReward)
                {
                    info.isGotReward = true;
                    UIGetReward.AddRewardToAccount();

                    Utility.PlayAudioEffect(this, "Audio/UI/Magical.wav");

                    GameObject child = trigger.GetUserData<GameObject>("item");
                    this.UpdateChapter(child, template);
                }
            };
            if (!info.CanGetReward)
            {
                UIGetReward.Tips = Utility.GetTxt("ui/key25");
            }
            else
            {
                UIGetReward.ButtonText = Utility.GetTxt("ui/key26");
            }
        }


        void OnBackClicked(EventTrigger trigger, UnityEngine.EventSystems.PointerEventData data)
        {
            UIPanelManager.Instance.PopUI(item.panel);
        }

        // 钻石礼包
        void OnGift1Clicked(EventTrigger trigger, UnityEngine.EventSystems.PointerEventData data)
        {
            ExcelDatabase shopDatabase = GameAssetMgr.Instance.shopDB;
            UIBuyGift.Open(shopDatabase.GetRow<ShopTemplate>(11), null, false, true);
        }
        // 金币礼包
        void OnGift2Clicked(EventTrigger trigger, UnityEngine.EventSystems.PointerEventData data)
        {
            ExcelDatabase shopDatabase = GameAssetMgr.Instance.shopDB;
            UIBuyGift.Open(shopDatabase.GetRow<ShopTemplate>(12), null, false, true);
        }

        void OnLevelClicked(EventTrigger trigger, UnityEngine.EventSystems.PointerEventData data)
        {
            // Clicks on locked levels are ignored. Cup levels report results to OnCupMatchResult
            // and open the cup screen. Other levels use OnMatchResult and open the confirm screen
            // with the button's label, such as "01-03". Both paths set OnMatchReturn.
            LevelTemplate levelTemplate = trigger.GetUserData<LevelTemplate>("level");
            LevelUserInfo info = Account.Instance.level.GetLevelUserInfo(levelTemplate.templateId);
            if (info.isLocked)
            {
                return;
            }
            if (levelTemplate.IsCupLevel)
            {
                SettlementManager.Instance.OnMatchResult = Account.Instance.level.OnCupMatchResult;
                UILevelCup.Open(info);
            }
            else
            {
                SettlementManager.Instance.OnMatchResult = Account.Instance.level.OnMatchResult;
                string name = Util.GetChildRecursion(trigger.gameObject, "Text_Name").GetComponent<Text>().text;
                UILevelConfirm.Open(levelTemplate, name, true, null);
            }
            SettlementManager.Instance.OnMatchReturn = OnMatchReturn;
        }

        /// <summary>
        /// Both outcomes clear the UI stack and reopen the main screen. After a loss, the main
        /// screen's open action first opens car select, and choosing a car reopens this level
        /// screen.
        /// </summary>
        public static void OnMatchReturn(bool win)
        {
            // 如果胜利需要打开选择自己车
            // 在比赛之前选择，让玩家选车有一个预期
            // 失败了就再来一次, 失望也减小
            if (!win)
            {
                UIPanelManager.Instance.Clear();

                UIMain.onOpenAction = () =>
                {
                    UICarSelect.Open((x) =>
                    {
                        UILevel.Open();
                    });
                };
                UIMain.Open(false);
            }
            else
            {
                UIPanelManager.Instance.Clear();
                UIMain.Open(false);
            }
        }

        /// <summary>
        /// Only a locked chapter can be bought. ConsumeMoney takes unlockDiamond with showShop set
        /// to true, and nothing changes if the payment fails.
        /// </summary>
        void OnUnlockClicked(EventTrigger trigger, UnityEngine.EventSystems.PointerEventData data)
        {
            ChapterTemplate template = trigger.GetUserData<ChapterTemplate>("chapter");

            if (!template.isLocked)
            {
                return;
            }

            bool success = CurrencyTool.ConsumeMoney(CurrencyType.Diamond, template.unlockDiamond, true);
            if (success)
            {
                // On success the chapter and its first level are unlocked and saved. Then the
                // chapter row is redrawn, along with its first level button, which is child 0 of
                // LevelContent because FillChapter adds it first.
                ChapterUserInfo chapter = Account.Instance.level.GetChapterUserInfo(template.templateId);
                chapter.isLocked = false;
                LevelTemplate firstLevelTemp = chapter.template.levels[0];
                LevelUserInfo firstLevel = Account.Instance.level.GetLevelUserInfo(firstLevelTemp.templateId);
                firstLevel.isLocked = false;

                Account.Save();

                GameObject child = trigger.GetUserData<GameObject>("item");
                this.UpdateChapter(child, template);
                this.UpdateLevel(Util.GetChildRecursion(child.transform, "LevelContent").GetChild(0).gameObject, firstLevel);
            }
        }
    }
}
