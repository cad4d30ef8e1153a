/*
 * Task panel that shows two scrolling lists, one for daily tasks and one for success tasks, both
 * fed from Account.Instance.task. Open pushes the panel, and OnOpened wires the back button,
 * builds the lists and publishes the static instance so RefreshUI can redraw from outside. Each
 * list hands its sorted data to an EnchanceScrollerDelegate, whose cell callback draws one row
 * through RefreshItemUI. Clicking a row's Button_Get grants the template's money once progress
 * reaches the condition and marks the reward as taken.
 */
using System.Collections;
using System.Collections.Generic;
using Jalledex;
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;

namespace Jalledex
{
    public class UITask:UIScriptBehaviour
    {
        /// <summary>
        /// This is set in OnOpened and cleared on back, so RefreshUI does nothing while the panel
        /// is closed.
        /// </summary>
        public static UITask instance;
        TaskData taskData;

        Transform dailyPanel;
        Transform successPanel;

        /// <summary>
        /// Guards the toggle handler so it builds the success list only the first time the toggle
        /// turns on.
        /// </summary>
        bool isRefreshTaskUI;

        #region UI
        public static void Open()
        {
            var pd = new UIPanelItem();
            pd.isModal = false;
            pd.hideBelowUI = true;
            Utility.PushUI<UITask>("UI/Task.prefab", pd);
        }
        public static void RefreshUI()
        {
            if (instance != null)
            {
                instance.RefreshTaskDailyUI();
                instance.RefreshTaskSuccessUI();
            }
        }

        public override IEnumerator OnOpened()
        {
            EventTrigger trigger = Util.GetOrAddChildComponent<EventTrigger>(item.panel, "Button_Back");
            trigger.onClicked += OnBackClicked;


            InitUI();

            // Assigned after InitUI, so an outside RefreshUI call only reaches a panel whose lists
            // are already wired.
            instance = this;

            return null;
        }
        void InitUI()
        {
            taskData = Account.Instance.task;


            dailyPanel = Util.GetChildRecursion(item.panel, "Pages/Page_Task/Scroll View").transform;
            Util.GetChildRecursion(item.panel, "Pages/Item").SetActive(false);
            RefreshTaskDailyUI();

            successPanel = Util.GetChildRecursion(item.panel, "Pages/Page_Reward/Scroll View").transform;
            Util.GetChildRecursion(item.panel, "Toggle_Reward").GetComponent<Toggle>().onValueChanged.AddListener((b) =>{
                if(b && (!isRefreshTaskUI))
                {
                    isRefreshTaskUI = true;
                    RefreshTaskSuccessUI();
                }
                });
        }


        void RefreshTaskDailyUI()
        {
            //排序
            taskData.taskDaily_myTasks.Sort();

            EnchanceScrollerDelegate esd = dailyPanel.GetComponent<EnchanceScrollerDelegate>();
            esd.onUpdateCellView = UpdateDailyListItem;
            esd.Data = taskData.taskDaily_myTasks;
        }
        void UpdateDailyListItem(EnhancedUI.EnhancedScroller.EnhancedScrollerCellView item, int dataIndex, int cellIndex)
        {
            // dataIndex is a position in the sorted list. The row's templateId then picks its
            // template from AllDailyTemplateMap.
            TaskDaily_userInfo userTask = taskData.taskDaily_myTasks[dataIndex];
            TaskDailyTemplate template = taskData.AllDailyTemplateMap[userTask.templateId];
            RefreshItemUI(true,item.gameObject, successPanel,  template, userTask);
        }

        void RefreshTaskSuccessUI()
        {
            //排序
            taskData.taskSuccess_mySuccess.Sort();

            EnchanceScrollerDelegate esd = successPanel.GetComponent<EnchanceScrollerDelegate>();
            esd.onUpdateCellView = UpdateTaskListItem;
            esd.Data = taskData.taskSuccess_mySuccess;
        }
        void UpdateTaskListItem(EnhancedUI.EnhancedScroller.EnhancedScrollerCellView item, int dataIndex, int cellIndex)
        {
            TaskSuccess_userInfo userTask = taskData.taskSuccess_mySuccess[dataIndex];
            TaskSuccessTemplate template = taskData.AllSuccessTemplateMap[userTask.templateId];
            RefreshItemUI(false,item.gameObject, successPanel, template,  userTask);
        }

        void RefreshItemUI(bool isDaily,GameObject child,  Transform content, TaskTemplate template,  TaskDaily_userInfo userTask)
        {
            child.SetActive(true);
            // Only success rows set an icon. An itemId of 0 or more picks a sprite from
            // gameConfig.itemIcons, while a negative one loads iconPath through ImageSpriteLoader.
            // Daily rows keep whatever icon their cell already shows.
            if(!isDaily)
            {
                if(template.itemId >= 0)
                {
                    Util.GetChildRecursion(child, "Image_Icon").GetComponent<Image>().sprite = Singleton<GameAssetMgr>.Instance.gameConfig.itemIcons[template.itemId];
                }else
                {
                    Util.GetOrAddComponent<ImageSpriteLoader>(Util.GetChildRecursion(child, "Image_Icon")).SetPath(template.iconPath);
                }
                
            }
            Util.GetOrAddComponent<Image>(Util.GetChildRecursion(child, "Image_Money")).sprite = CurrencyTool.getMoneyIconSprite(template.moneyTypeEnum);
            Util.GetChildRecursion(child, "Text_Name").GetComponent<Text>().text = template.name;
            Util.GetChildRecursion(child, "Text_Desc").GetComponent<Text>().text = template.desc;
            Util.GetChildRecursion(child, "Text_Money").GetComponent<Text>().text = template.money + "";
            // Progress reads as data/condition, for example 3/5, and the slider uses the same two
            // values.
            Util.GetChildRecursion(child, "Text_Progress").GetComponent<Text>().text = userTask.data + "/" + template.condition;

            Slider slider = Util.GetChildRecursion(child, "Slider").GetComponent<Slider>();
            slider.maxValue = template.condition;
            slider.value = userTask.data;


            GameObject mButton = Util.GetChildRecursion(child, "Button_Get");
            EventTrigger trigger = mButton.GetComponent<EventTrigger>();
            // The click handler is attached only when the EventTrigger is first added, so a reused
            // cell is not subscribed twice. Its user data is set on every refresh so the handler
            // reads the current row.
            if(trigger == null)
            {
                trigger = mButton.AddComponent<EventTrigger>();
                trigger.onClicked += OnTaskClicked;
            }
            trigger.AddUserData("isDaily", isDaily);
            trigger.AddUserData("id", template.templateId);
            // There are three button states: reward taken (disabled), condition not reached
            // (disabled) and reward ready (enabled). Each state sets its own label text.
            if(userTask.isGetReward == true)
            {
                SetButtonGeted(mButton);
            }else
            {
                // For example, data 5 with condition 5 counts as reached.
                bool hadInCondition = userTask.data >= template.condition;
                if(!hadInCondition)
                {
                    mButton.GetComponent<Button>().interactable = false;
                    Util.GetChildRecursion(mButton, "Text").GetComponent<Text>().text = Utility.GetTxt("ui/key17");
                }else
                {
                    mButton.GetComponent<Button>().interactable = true;
                    Util.GetChildRecursion(mButton, "Text").GetComponent<Text>().text = Utility.GetTxt("ui/key29");
                }
            }
        }

        void SetButtonGeted(GameObject mButton)
        {
            mButton.GetComponent<Button>().interactable = false;
            Util.GetChildRecursion(mButton, "Text").GetComponent<Text>().text = Utility.GetTxt("ui/key16");
        }
        /// <summary>
        /// Reads back the isDaily flag and template id stored on the button and finds the row with
        /// that templateId. It then checks, in order, that the template was found, the condition is
        /// reached and the reward is not yet taken.
        /// </summary>
        void OnTaskClicked(EventTrigger trigger, UnityEngine.EventSystems.PointerEventData eventData) {
            bool isDaily = trigger.GetUserData<bool>("isDaily");
            int templateId = trigger.GetUserData<int>("id");

            TaskTemplate template = null;
            TaskDaily_userInfo userTask = null;
            if(isDaily)
            {
                template = taskData.AllDailyTemplateMap[templateId];
                userTask = taskData.taskDaily_myTasks.Find((TaskDaily_userInfo data) => {
                    return data.templateId == templateId;
                });
            }else
            {
                template = taskData.AllSuccessTemplateMap[templateId];
                userTask = taskData.taskSuccess_mySuccess.Find((TaskSuccess_userInfo data) => {
                    return data.templateId == templateId;
                });
            }

            //找不到改任务
            if(template == null)
            {
                UIConfirmDialog.Open(Utility.GetTxt("ui/key12"), null, null);
                return;
            }
            //未到成就
            if(userTask.data < template.condition)
            {
                UIConfirmDialog.Open(Utility.GetTxt("ui/key13"), null, null);
                return;
            }
            //已获得成就
            if(userTask.isGetReward)
            {
                UIConfirmDialog.Open(Utility.GetTxt("ui/key14"), null, null);
                return;
            }

            // Grants the template's money and marks the row as taken so later clicks hit the
            // already-taken check. It then shows the reward popup with the money type and amount.
            Account.Instance.currency.AddMoney(template.moneyTypeEnum, template.money, false);
            userTask.isGetReward = true;
            UIGetReward.Open(new int[] { (int)template.moneyTypeEnum, template.money });
            Utility.PlayAudioEffect(this, "Audio/UI/Magical.wav");

            // The pressed button switches to the taken state at once, then the matching list is
            // re-sorted and redrawn.
            SetButtonGeted(trigger.gameObject);

            if(isDaily)
            {
                RefreshTaskDailyUI();
            }else
            {
                RefreshTaskSuccessUI();
            }
        }

        void OnBackClicked(EventTrigger go, UnityEngine.EventSystems.PointerEventData data)
        {
            // Clearing instance first stops RefreshUI from touching the panel after it is popped.
            instance = null;
            Singleton<UIPanelManager>.Instance.PopUI(item.panel);
        }
        #endregion

        
    }
}
