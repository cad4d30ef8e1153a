/*
 * Activity shop panel with a left list of offers from Account.Instance.wonderful and a right
 * detail area for the selected offer. InitUI keeps the first list child as a row template and
 * wires back and buy clicks. RefreshUI rebuilds the rows, skipping one-time offers already bought,
 * and RefreshItemDetail shows the selection. A buy goes through a confirm dialog, and
 * buyTemplateId holds the pending offer until the result is handled.
 */
using System.Collections;
using System.Collections.Generic;
using Jalledex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalledex
{
    public class UIWonderful:UIScriptBehaviour
    {
        WonderfulActivityData waData;

        int nowShowItemId;

        Transform itemPanel;
        GameObject template;

        #region UI
        public static void Open()
        {
            var pd = new UIPanelItem();
            pd.isModal = false;
            pd.hideBelowUI = true;
            Utility.PushUI<UIWonderful>("UI/Activity.prefab", pd);

        }
        public override IEnumerator OnOpened()
        {
            InitUI();
            RefreshUI();

            return null;
        }
        void InitUI()
        {
            waData = Account.Instance.wonderful;
            // 0: RefreshUI shows the first offer still listed.
            nowShowItemId = 0;

            //初始化通用
            EventTrigger trigger = Util.GetOrAddChildComponent<EventTrigger>(item.panel, "Button_Back");
            trigger.onClicked += OnBackClicked;

            //初始化左侧条目
            itemPanel = Util.GetChildRecursion(item.panel, "ActivityGroup/Scroll View/Viewport/Content").transform;
            // The first child is kept as the row template and passed to Utility.DetachTo with the
            // panel before the content's children are destroyed. RefreshItem then clones it for
            // each row.
            template = itemPanel.GetChild(0).gameObject; //获得模板对象
            Utility.DetachTo(template,item.panel);
            Util.DestroyChildrenImmediate(itemPanel.gameObject);


            //初始化右侧内容区域
            GameObject ContentGroup = Util.GetChildRecursion(item.panel, "ContentGroup");
            GameObject BtnBuy = Util.GetChildRecursion(ContentGroup, "Button_Buy");
            // Both the whole content area and the buy button start a purchase.
            Util.GetOrAddComponent<EventTrigger>(ContentGroup).onClicked += OnBuyClicked;
            Util.GetOrAddComponent<EventTrigger>(BtnBuy).onClicked += OnBuyClicked;
        }

        void RefreshUI()
        {
            Util.DestroyChildrenImmediate(itemPanel.gameObject);
            for(int i = 0;i< waData.AllTemplateList.Count; i++)
            {
                ActivityTemplate template = waData.AllTemplateList[i];
                if(!template.canBuyRepeatedly && waData.isBuyed(template.templateId))
                {
                    continue;
                }
                // The first offer that passes the filter fills an unset selection, and only the
                // selected offer's toggle is turned on. With no offers listed, the id stays 0.
                if(nowShowItemId == 0)
                {
                    nowShowItemId = template.templateId;
                }
                GameObject child = RefreshItem(itemPanel, template, OnItemClicked);
                Util.GetOrAddComponent<Toggle>(child).isOn = template.templateId == nowShowItemId;
            }

            RefreshItemDetail();
        }

        void RefreshItemDetail()
        {
            // Expects nowShowItemId to be a key of AllTemplateMap. The id is also written onto
            // both buy triggers, which is where OnBuyClicked reads it.
            ActivityTemplate template = waData.AllTemplateMap[nowShowItemId];
            GameObject ContentGroup = Util.GetChildRecursion(item.panel, "ContentGroup");
            Util.GetOrAddComponent<Image>(Util.GetChildRecursion(ContentGroup, "Bg_1")).sprite = template.bgSprite;
            Util.GetChildRecursion(ContentGroup, "Text_Price2").GetComponent<Text>().text = template.price + "";
            GameObject BtnBuy = Util.GetChildRecursion(ContentGroup, "Button_Buy");
            EventTrigger trigger = Util.GetOrAddComponent<EventTrigger>(BtnBuy);
            trigger.AddUserData("id", template.templateId);
            trigger = Util.GetOrAddComponent<EventTrigger>(ContentGroup);
            trigger.AddUserData("id", template.templateId);
        }

        GameObject RefreshItem(Transform content, ActivityTemplate itemTemplate, EventTrigger.PointerHandler action)
        {

            GameObject child = GameObject.Instantiate<GameObject>(template);
            child.SetActive(true);
            child.transform.SetParent(content, false);

            //设置道具名
            Util.GetChildRecursion(child, "Text_Name").GetComponent<Text>().text = itemTemplate.name;
            //设置道具icon
            Util.GetOrAddComponent<Image>(Util.GetChildRecursion(child, "Image_Icon")).sprite = itemTemplate.iconSprite;

            //设置点击监听
            EventTrigger trigger = Util.GetOrAddComponent<EventTrigger>(child);
            // Each row is a fresh clone on every refresh, so it gets the handler once. Its id lets
            // OnItemClicked switch the detail area.
            trigger.onClicked += action;
            trigger.AddUserData("id", itemTemplate.templateId);

            return child;
        }

        void OnBuyClicked(EventTrigger trigger, UnityEngine.EventSystems.PointerEventData eventData) {
            // A nonzero buyTemplateId means a purchase is still waiting on its dialog, so a second
            // click only shows a message.
            if(buyTemplateId > 0)
            {
                UIConfirmDialog.Open(Utility.GetTxt("ui/key10"), () => { }, null);
                return;
            }
            buyTemplateId = trigger.GetUserData<int>("id");

            ActivityTemplate template = waData.AllTemplateMap[buyTemplateId];
            // A price below 1 clears the pending id at once, so the next click can start again.
            if(template.price < 1)
            {
                buyTemplateId = 0;
                UIConfirmDialog.Open(Utility.GetTxt("ui/key20"), () => { }, null);
                return;
            }
            // The dialog's two callbacks decide whether the buy is treated as success or failure.
            UIConfirmDialog.Open(Utility.GetTxt("ui/key23"), NotifyBuyResult_success, NotifyBuyResult_fail);
        }

        void NotifyBuyResult_success()
        {
            NotifyBuyResult(true);
        }
        void NotifyBuyResult_fail()
        {
            NotifyBuyResult(false);
        }
        void NotifyBuyResult(bool isBuySuccess)
        {
            // finally clears buyTemplateId on every path, including the early return on failure
            // and any exception, so a new buy can start.
            try
            {
                if(!isBuySuccess)
                {
                    UIConfirmDialog.Open(Utility.GetTxt("ui/key9"), () => { }, null);
                    return;
                }
                ActivityTemplate template = waData.AllTemplateMap[buyTemplateId];
                // The purchase is recorded and saved before the success message appears.
                waData.notifyBuyed(template);
                Account.Save();

                UIConfirmDialog.Open(Utility.GetTxt("ui/key22"), () => { }, null);
                if(!template.canBuyRepeatedly)
                {
                    // A one-time offer drops out after buying, so the selection resets to 0 and
                    // the rebuilt list picks the first remaining offer.
                    nowShowItemId = 0;
                    RefreshUI();
                }
            }finally
            {
                buyTemplateId = 0;
            }
        }

        void OnItemClicked(EventTrigger trigger, UnityEngine.EventSystems.PointerEventData eventData) {
            // Only the detail area is redrawn, not the list.
            nowShowItemId = trigger.GetUserData<int>("id");
            RefreshItemDetail();
        }

        void OnBackClicked(EventTrigger go, UnityEngine.EventSystems.PointerEventData data)
        {
            Singleton<UIPanelManager>.Instance.PopUI(item.panel);
        }
        #endregion

        #region Buy
        int buyTemplateId; //购买该模板对应的物品
        #endregion
    }
}
