/*
 * Runs the in-game shop panel. Open records which page to show and pushes the shop prefab.
 * OnOpened then loads every shop row, builds the Diamond, Gold, Heart and Gift pages from them,
 * and switches on the requested tab. Each row becomes a clickable clone of its page's first
 * template entry, and clicks go either to TryBuyItem or to the gift popup. Purchases priced in
 * in-game currency are settled at once, while real-money purchases go through Utility.Pay and
 * finish in OnPay, which reads the item saved in currentItem. The game is paused while the panel
 * is open and resumed when it closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalledex;

namespace Jalledex
{
    public class UIShop : UIGiftPopupBehaviour
    {
        /// <summary>
        /// The values start at 2, are compared with ShopTemplate.type and are cast to CurrencyType,
        /// so Heart, Gold, Diamond and Gift stand for shop row types 2, 3, 4 and 5.
        /// </summary>
        public enum PageType
        {
            Heart = 2,
            Gold,
            Diamond,
            Gift,
        }

        /// <summary>
        /// Static so that Open, which runs before the panel exists, can hand the requested page to
        /// OnOpened.
        /// </summary>
        private static PageType defaultType;
        /// <summary>
        /// Set only for real-money purchases in TryBuyItem, right before Utility.Pay, and read back
        /// by OnPay to know what to credit.
        /// </summary>
        private ShopTemplate currentItem;

        /// <summary>
        /// Gives the gift key passed to the popup base for Diamond, Gold and Heart; Gift and any
        /// other value get null.
        /// </summary>
        public static string GetGiftKey(PageType type)
        {
            switch (type)
            {
                case PageType.Diamond:
                    return "5";
                case PageType.Gold:
                    return "4";
                case PageType.Heart:
                    return "6";
            }
            return null;
        }

        /// <summary>
        /// Set after the push in Open and cleared in OnClosed.
        /// </summary>
        public static bool IsOpened { get; set; }
        public static void Open(bool showGift, PageType type = PageType.Diamond)
        {
            defaultType = type;
            GiftPanelItem item = new GiftPanelItem();
            item.isModal = false;
            item.hideBelowUI = true;
            item.isShowGift = showGift;
            item.giftKey = GetGiftKey(defaultType);
            Utility.PushUI<UIShop>("UI/Shop.prefab", item);
            IsOpened = true;
        }

        public override void OnClosed()
        {
            IsOpened = false;
            Utility.ResumeGame();
            base.OnClosed();
        }

        /// <summary>
        /// Fills all four pages from the shop table and selects the tab for defaultType; Gift
        /// selects none, leaving the prefab's default. It also registers OnPay as the payment
        /// plugin's callback, replacing whatever callback was set before. The pause flag passed in
        /// is whether a Scene instance exists.
        /// </summary>
        public override IEnumerator OnOpened()
        {
            Utility.PauseGame(MonoSingleton<Scene>.Instance != null);
            List<ShopTemplate> items = new List<ShopTemplate>();

            List<int> keys = Singleton<GameAssetMgr>.Instance.shopDB.GetKeys();
            for (int i = 0; i < keys.Count; i++)
            {
                items.Add(Singleton<GameAssetMgr>.Instance.shopDB.GetRow<ShopTemplate>(keys[i]));
            }

            // The list holds every row; each FillPage call keeps only the rows whose type matches
            // its page.
            FillPage(Util.GetChildRecursion(item.panel, "Page_Diamond"), items, PageType.Diamond, OnBuyClicked);
            FillPage(Util.GetChildRecursion(item.panel, "Page_Gold"), items, PageType.Gold, OnBuyClicked);
            FillPage(Util.GetChildRecursion(item.panel, "Page_Heart"), items, PageType.Heart, OnBuyClicked);
            FillPage(Util.GetChildRecursion(item.panel, "Page_Gift"), items, PageType.Gift, OnBuyGiftClicked);

            switch(defaultType)
            {
                case PageType.Diamond:
                    Util.GetChildRecursion(item.panel, "Toggle_Diamond").GetComponent<Toggle>().isOn = true;
                    break;
                case PageType.Gold:
                    Util.GetChildRecursion(item.panel, "Toggle_Gold").GetComponent<Toggle>().isOn = true;
                    break;
                case PageType.Heart:
                    Util.GetChildRecursion(item.panel, "Toggle_Heart").GetComponent<Toggle>().isOn = true;
                    break;
            }

            Account.plugin.OnPay = OnPay;
            return base.OnOpened();
        }

        /// <summary>
        /// Reached only after Utility.Pay, so currentItem must still hold the item that was paid
        /// for. On success the item's count is added to the currency matching its type, the account
        /// is saved, a confirmation shows the amount and currency name, and a purchase event is
        /// logged. A cancelled payment shows nothing; any other failure shows the plugin's tip.
        /// </summary>
        private void OnPay(AccoutPlugin.Result result)
        {
            if (result.success)
            {
                Account.Instance.currency.AddMoney((CurrencyType)currentItem.type, currentItem.count);
                Account.Save();
                UIConfirmDialog.Open(string.Format(Utility.GetTxt("ui/key11"), currentItem.count, Singleton<GameAssetMgr>.Instance.gameConfig.currencyNames[currentItem.type]));
                Account.plugin.LogEvent("Buy_" + currentItem.templateId);
            } else
            {
                if (!result.isCancel)
                    UIConfirmDialog.Open(result.tip);
            }
        }

        /// <summary>
        /// Only the back button is wired by name; shop entries get their handlers in FillPage.
        /// </summary>
        public override Dictionary<string, EventTrigger.PointerHandler> GetClickedHandlers()
        {
            var dict = new Dictionary<string, EventTrigger.PointerHandler>();
            dict.Add("Button_Back", new EventTrigger.PointerHandler(OnExitClicked));
            return dict;
        }


        private void FillPage(GameObject page, List<ShopTemplate> items, PageType type, EventTrigger.PointerHandler handler)
        {

            // The first child of Content serves as the template for every entry; detaching it to
            // the page keeps it out of the scrolled list while it stays available for cloning.
            Transform content = Util.GetChildRecursion(page, "Scroll View/Viewport/Content").transform;
            Transform sample = content.GetChild(0);

            GameObject itemSample = sample.gameObject;
            Utility.DetachTo(itemSample, page);


            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                if (item.type != (int)type)
                    continue;

                // Clones are activated explicitly and parented without keeping world position, so
                // they lay out under Content.
                GameObject child = GameObject.Instantiate(itemSample);
                child.SetActive(true);
                child.transform.SetParent(content, false);
                EventTrigger trigger = Util.GetOrAddComponent<EventTrigger>(child);
                // The row travels with the trigger as user data under "item" so the click handlers
                // can read it back.
                trigger.AddUserData("item", item);
                trigger.onClicked += handler;
                Util.GetChildRecursion(child, "Text_Number").GetComponent<Text>().text = item.name;
                Util.GetOrAddComponent<ImageSpriteLoader>(Util.GetChildRecursion(child, "Image_Icon")).SetPath(item.iconPath);

                GameObject priceGo = Util.GetChildRecursion(child, "Text_Price");
                GameObject priceGo1 = Util.GetChildRecursion(child, "Text_Price1");

                // A price type of zero or below marks a real-money price. For example, price 6
                // with price type 0 shows "6" plus the ui/key7 text in Text_Price1 and hides
                // Text_Price, while price type 3 shows a plain "6" in Text_Price.
                bool isRmb = item.priceType <= 0;
                var price = item.price.ToString();
                priceGo.GetComponent<Text>().text = price;
                priceGo1.GetComponent<Text>().text = price + Utility.GetTxt("ui/key7");
                priceGo.SetActive(!isRmb);
                priceGo1.SetActive(isRmb);

                if (type == PageType.Gift)
                {
                    // Only gift rows with a buy limit of zero or more get a function tied to the
                    // user's buyCount through FunctionBind. Once the limit is reached, that
                    // function greys the entry and replaces both price texts with ui/key30; for
                    // example, a limit of 1 after one purchase gives 1 < 1, which is false, so the
                    // entry is greyed.
                    if (item.buyCount >= 0)
                    {
                        ShopUserInfo userInfo = Account.Instance.shop.GetShopUserInfo(item.templateId);
                        var bind = Util.GetOrAddComponent<FunctionBind>(child);
                        bind.SetFunc((go, userData) =>
                        {
                            bool enable = userInfo.buyCount < item.buyCount || item.buyCount < 0;
                            child.GetComponent<UIGrey>().enabled = !enable;
                            if (!enable)
                            {
                                priceGo.GetComponent<Text>().text = Utility.GetTxt("ui/key30");
                                priceGo1.GetComponent<Text>().text = Utility.GetTxt("ui/key30");
                            }
                            return;
                        });
                        bind.Bind(userInfo, "buyCount");
                    }
                }
            }
        }

        /// <summary>
        /// Real-money items are handed to Utility.Pay and finished in OnPay. Other items are paid
        /// from the currency named by priceType, with the price truncated to int. When ConsumeMoney
        /// returns false, nothing is credited and the player is offered the Diamond page instead.
        /// </summary>
        private void TryBuyItem(ShopTemplate item)
        {
            var type = (CurrencyType)item.type;
            var priceType = (CurrencyType)item.priceType;
            bool isRmb = item.priceType <= 0;

            if (isRmb)
            {
                currentItem = item;
                Utility.Pay(item);
            }
            else
            {
                if (CurrencyTool.ConsumeMoney(priceType, (int)item.price, false))
                {
                    Account.Instance.currency.AddMoney(type, item.count);
                    Account.Save();
                    UIConfirmDialog.Open(string.Format(Utility.GetTxt("ui/key11"), item.count, Singleton<GameAssetMgr>.Instance.gameConfig.currencyNames[item.type]));
                }
                else
                {
                    AskTurnToDiamondPage();
                }
            }
        }

        /// <summary>
        /// The Diamond toggle is switched on only if the player confirms the dialog.
        /// </summary>
        private void AskTurnToDiamondPage()
        {
            UIConfirmDialog.Open(Utility.GetTxt("ui/key6"), () =>
            {
                Util.GetChildRecursion(this.item.panel, "Toggle_Diamond").GetComponent<Toggle>().isOn = true;
            });
        }

        private void OnBuyClicked(EventTrigger trigger, UnityEngine.EventSystems.PointerEventData data)
        {
            ShopTemplate item = trigger.GetUserData<ShopTemplate>("item");
            TryBuyItem(item);
        }

        /// <summary>
        /// Does nothing when the gift has a positive limit and the user has already bought that
        /// many; otherwise the gift popup opens and takes over the purchase.
        /// </summary>
        private void OnBuyGiftClicked(EventTrigger trigger, UnityEngine.EventSystems.PointerEventData data)
        {
            ShopTemplate item = trigger.GetUserData<ShopTemplate>("item");
            ShopUserInfo userInfo = Account.Instance.shop.GetShopUserInfo(item.templateId);
            if (userInfo.buyCount >= item.buyCount && item.buyCount > 0)
                return;

            UIBuyGift.Open(item);
        }

        private void OnExitClicked(EventTrigger trigger, UnityEngine.EventSystems.PointerEventData data)
        {
            Singleton<UIPanelManager>.Instance.PopUI(this.item.panel);
        }
    }

}
