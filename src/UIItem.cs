/*
 * Shows a shop of item templates with a preview pane and a row of equipped slots, and lets the
 * player buy or equip items. Open stores its options in static fields and pushes the prefab.
 * OnOpened then runs InitUI, which caches the panels and pulls the row templates out of their
 * containers, and RefreshUI, which rebuilds both lists and the preview. Clicks carry the template
 * id as user data on each EventTrigger, so handlers read it back to change nowShowItemId, the
 * equipped list or the purchase count. Closing saves the account and runs the stored callback.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalledex
{
    public class UIItem : UIGiftPopupBehaviour
    {
        /// <summary>
        /// These are static, so each call to Open overwrites the previous values. InitUI and
        /// OnClosed read them after the prefab has been pushed.
        /// </summary>
        public static Action OnClosedCallback;
        public static int firstSelectedTemplateId = 0;
        public static bool canEquip;
        ItemData itemData;
        /// <summary>
        /// Template id whose details fill the preview. It must match an entry of AllTemplateList so
        /// that RefreshUI can find its toggle.
        /// </summary>
        int nowShowItemId;
        Transform itemPanel;
        GameObject template;
        Transform equipPanel;
        GameObject positionTemplate;

        // 商店弹窗
        public static void Open(bool showGift, int firstSelectedTemplateId = 0, bool canEquip = true, Action OnClosed = null)
        {
            OnClosedCallback = OnClosed;
            UIItem.firstSelectedTemplateId = firstSelectedTemplateId;
            UIItem.canEquip = canEquip;

            GiftPanelItem item = new GiftPanelItem();
            item.isModal = false;
            item.hideBelowUI = true;
            item.isShowGift = showGift;
            item.giftKey = "7";
            Utility.PushUI<UIItem>("UI/ItemShop.prefab", item);
        }

        /// <summary>
        /// InitUI must run before RefreshUI, because RefreshUI uses the item data, panels and
        /// templates that InitUI caches.
        /// </summary>
        public override IEnumerator OnOpened()
        {
            InitUI();
            RefreshUI();
            return base.OnOpened();
        }

        public override void OnClosed()
        {
            // The account is saved on every close, whether or not anything was bought. The
            // optional callback from Open runs after that.
            Account.Save();
            if (OnClosedCallback != null)
            {
                OnClosedCallback();
            }
        }

        void InitUI()
        {
            itemData = Account.Instance.item;

            // A positive id from Open preselects that item. Otherwise the first template in the
            // list is shown, which requires AllTemplateList to be non-empty.
            if (firstSelectedTemplateId > 0)
            {
                nowShowItemId = firstSelectedTemplateId;
            }
            else
            {
                nowShowItemId = itemData.AllTemplateList[0].templateId;
            }

            EventTrigger button_Close = Util.GetOrAddChildComponent<EventTrigger>(item.panel, "Button_Back");
            button_Close.onClicked += OnBackClicked;

            itemPanel = Util.GetChildRecursion(item.panel, "ItemGroup/Scroll View/Viewport/Content").transform;
            // 克隆一个模板以后就能用来克隆其它的Items
            template = itemPanel.GetChild(0).gameObject;
            // The row template is detached to the panel before the content is cleared, so it
            // survives DestroyChildrenImmediate and RefreshItem can clone it later.
            Utility.DetachTo(template, item.panel);
            Util.DestroyChildrenImmediate(itemPanel.gameObject);

            GameObject previewGroup = Util.GetChildRecursion(item.panel, "PreviewGroup");
            GameObject buyButton = Util.GetChildRecursion(previewGroup, "Button_Buy");
            EventTrigger buyTrigger = Util.GetOrAddComponent<EventTrigger>(buyButton);
            buyTrigger.onClicked += OnBuyClicked;

            GameObject equipButton = Util.GetChildRecursion(previewGroup, "Button_Equip");
            // When equipping is off, the button is hidden and gets no handler, so OnUseItemClicked
            // can't run.
            if (canEquip)
            {
                EventTrigger equipTrigger = Util.GetOrAddComponent<EventTrigger>(equipButton);
                equipTrigger.onClicked += OnUseItemClicked;
            }
            else
            {
                equipButton.SetActive(false);
            }

            equipPanel = Util.GetChildRecursion(Util.GetChildRecursion(item.panel, "EquipGroup"), "Items").transform;
            // The equip row uses the same pattern: its first child is kept as the slot template,
            // then the row is cleared.
            positionTemplate = equipPanel.GetChild(0).gameObject;
            Utility.DetachTo(positionTemplate, item.panel);
            Util.DestroyChildrenImmediate(equipPanel.gameObject);
        }
        void RefreshUI()
        {
            // The list is rebuilt from scratch on every call. Each new row's toggle is cleared,
            // and only the shown item's toggle is set again below.
            Util.DestroyChildrenImmediate(itemPanel.gameObject);

            GameObject first = null;
            // 刷新道具列表
            for (int i = 0; i < itemData.AllTemplateList.Count; ++i)
            {
                ItemTemplate itemTemplate = itemData.AllTemplateList[i];
                Item_userInfo userItem = itemData.FindUserItem(itemTemplate.templateId);

                GameObject obj = RefreshItem(template, itemPanel, itemTemplate, userItem, OnItemClicked);

                if (itemTemplate.templateId == nowShowItemId)
                {
                    first = obj;
                }

                Toggle toggle = obj.GetComponent<Toggle>();
                toggle.isOn = false;
            }
            // This switches on the row that matches nowShowItemId, so that id must be present in
            // AllTemplateList.
            first.GetComponent<Toggle>().isOn = true;

            RefreshItemDetail();

            RefreshEquipPositions();
        }

        /// <summary>
        /// Finds a list row by the id that RefreshItem stored in its EventTrigger. Returns null
        /// when no row matches.
        /// </summary>
        GameObject SearchItemObject(int templateId)
        {
            foreach (Transform child in itemPanel)
            {
                GameObject obj = child.gameObject;
                EventTrigger trigger = Util.GetOrAddComponent<EventTrigger>(obj);
                int id = trigger.GetUserData<int>("id");
                if (templateId == id)
                {
                    return obj;
                }
            }
            return null;
        }

        void RefreshItemDetail()
        {
            GameObject panel = Util.GetChildRecursion(item.panel, "PreviewGroup");
            // The int id is cast to ItemType to index the map, so template ids and enum values are
            // the same numbers.
            ItemTemplate itemTemplate = itemData.AllTemplateMap[(ItemType)nowShowItemId];
            Image icon = Util.GetOrAddComponent<Image>(Util.GetChildRecursion(panel, "Image_Icon"));
            icon.sprite = itemTemplate.iconSprite;
            GameObject nameText = Util.GetChildRecursion(panel, "Text_Name");
            nameText.GetComponent<Text>().text = itemTemplate.name;
            GameObject descText = Util.GetChildRecursion(panel, "Text_Desc");
            descText.GetComponent<Text>().text = itemTemplate.desc;

            Image moneyIcon = Util.GetOrAddComponent<Image>(Util.GetChildRecursion(panel, "Image_CurIcon"));
            moneyIcon.sprite = CurrencyTool.getMoneyIconSprite(itemTemplate.moneyTypeEnum);
            GameObject priceText = Util.GetChildRecursion(panel, "Text_Price");
            priceText.GetComponent<Text>().text = itemTemplate.price + "";

            GameObject buyButton = Util.GetChildRecursion(panel, "Button_Buy");
            Button btn = buyButton.GetComponent<Button>();
            // Items priced at 0 can't be bought from here. BuyItem also rejects them and shows a
            // message.
            btn.interactable = itemTemplate.price > 0;
            EventTrigger buyTrigger = Util.GetOrAddComponent<EventTrigger>(buyButton);
            // Both buttons carry the shown item's id, which OnBuyClicked and OnUseItemClicked read
            // back.
            buyTrigger.AddUserData("id", itemTemplate.templateId);

            GameObject equipButton = Util.GetChildRecursion(panel, "Button_Equip");
            EventTrigger equipTrigger = Util.GetOrAddComponent<EventTrigger>(equipButton);
            equipTrigger.AddUserData("id", itemTemplate.templateId);
        }
        /// <summary>
        /// Rebuilds the slot row with one slot for each id in useItems, in list order. A skill book
        /// slot is then added after them, whatever useItems holds.
        /// </summary>
        void RefreshEquipPositions()
        {
            Util.DestroyChildrenImmediate(equipPanel.gameObject);

            // 要装备的道具
            foreach (int itemId in itemData.useItems)
            {
                ItemTemplate itemTemplate = itemData.AllTemplateMap[(ItemType)itemId];
                Item_userInfo userItem = itemData.FindUserItem(itemTemplate.templateId);

                RefreshItem(positionTemplate, equipPanel, itemTemplate, userItem, OnEquipPositionClicked);
            }

            // 额外装备技能书
            ItemTemplate skillBook = itemData.AllTemplateMap[ItemType.SkillBook];
            Item_userInfo skillBookUserItem = itemData.FindUserItem(skillBook.templateId);
            RefreshItem(positionTemplate, equipPanel, skillBook, skillBookUserItem, OnEquipPositionClicked);
        }

        /// <summary>
        /// Clones a template under content and fills it from the item. It is used for both list
        /// rows and equip slots, and action picks the click handler.
        /// </summary>
        GameObject RefreshItem(GameObject template, Transform content, ItemTemplate itemTemplate, Item_userInfo userItem, EventTrigger.PointerHandler action)
        {
            GameObject child = Instantiate(template);
            child.SetActive(true);
            // Passing false for worldPositionStays keeps the template's local layout values under
            // the new parent.
            child.transform.SetParent(content, false);

            GameObject nameText = Util.GetChildRecursion(child, "Text_Name");
            if (nameText != null) nameText.GetComponent<Text>().text = itemTemplate.name;
            GameObject number = Util.GetChildRecursion(child, "Text_Number");
            // The count text is bound to userItem's number field instead of being written once.
            TextBind bind = Util.GetOrAddComponent<TextBind>(number);
            bind.Bind(userItem, "number");


            Image icon = Util.GetOrAddComponent<Image>(Util.GetChildRecursion(child, "Image_Icon"));
            icon.sprite = itemTemplate.iconSprite;

            EventTrigger trigger = Util.GetOrAddComponent<EventTrigger>(child);
            trigger.onClicked += action;
            trigger.AddUserData("id", itemTemplate.templateId);

            return child;
        }

        void OnBuyClicked(EventTrigger trigger, PointerEventData eventData)
        {
            int id = trigger.GetUserData<int>("id");
            bool success = BuyItem(id);
            if (success)
            {
                Utility.PlayAudioEffect(this, "Audio/UI/Magical.wav");
            }
        }

        /// <summary>
        /// This is static, so it can be called without the shop open. A price below 1 shows a
        /// message and buys nothing. Otherwise ConsumeMoney decides, and showShop is passed on to
        /// it. Only when that call succeeds is the count raised by one, the event logged and the
        /// account saved.
        /// </summary>
        public static bool BuyItem(int templateId, bool showShop = true)
        {
            ItemData itemData = Account.Instance.item;
            ItemTemplate itemTemplate = itemData.AllTemplateMap[(ItemType)templateId];
            Item_userInfo userItem = itemData.FindUserItem(templateId);
            if (itemTemplate.price < 1)
            {
                UIConfirmDialog.Open(Utility.GetTxt("ui/key20"), () =>
                {
                }, null);
                return false;
            }
            bool success = CurrencyTool.ConsumeMoney(itemTemplate.moneyTypeEnum, itemTemplate.price, showShop);
            if (!success)
            {
                return false;
            }
            userItem.number += 1;
            Account.plugin.LogEvent("BuyItem_" + templateId);
            Account.Save();
            return true;
        }

        void OnUseItemClicked(EventTrigger trigger, PointerEventData eventData)
        {
            int id = trigger.GetUserData<int>("id");
            // Ids that are already equipped, and IceFireMaxItem, are refused with a message and
            // leave useItems unchanged.
            if (itemData.useItems.Contains(id) || id == (int)ItemType.IceFireMaxItem)
            {
                UIConfirmDialog.Open(Utility.GetTxt("ui/key19"), () =>
                {
                }, null);
                return;
            }
            // 最后一个是特殊位置, 保留
            itemData.useItems.RemoveAt(itemData.useItems.Count - 1);
            itemData.useItems.Insert(0, id);

            RefreshEquipPositions();
        }

        void OnItemClicked(EventTrigger trigger, PointerEventData eventData)
        {
            // Only the preview is redrawn here; the list isn't rebuilt.
            nowShowItemId = trigger.GetUserData<int>("id");
            RefreshItemDetail();
        }

        /// <summary>
        /// An equip slot selects the matching row in the list by turning its toggle on, then shows
        /// that item's details. The slot's id must have a row in the list.
        /// </summary>
        void OnEquipPositionClicked(EventTrigger trigger, PointerEventData eventData)
        {
            nowShowItemId = trigger.GetUserData<int>("id");
            GameObject obj = SearchItemObject(nowShowItemId);
            obj.GetComponent<Toggle>().isOn = true;
            RefreshItemDetail();
        }

        void OnBackClicked(EventTrigger go, PointerEventData data)
        {
            UIPanelManager.Instance.PopUI(item.panel);
        }
    }
}
