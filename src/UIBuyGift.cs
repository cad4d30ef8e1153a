/*
 * Shows a purchase popup for a shop gift bundle and reports whether the player paid. Open stores
 * the item and the result callback in static fields, splits the gift's items into the UIGetReward
 * reward lists and pushes the panel. OnOpened shows the layout for the configured mode, wires its
 * buttons, takes over Account.plugin.OnPay and pauses a running scene; OnClosed undoes both. A
 * payment result or the back button reports to the callback and then pops the panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using Jalledex.Skills;

namespace Jalledex
{
    public class UIBuyGift : UIGetReward
    {
        /// <summary>
        /// Each value's name matches a child object under Mode, and OnOpened activates only the
        /// child whose name equals the current mode.
        /// </summary>
        public enum GiftMode
        {
            ShenHe = 1,
            PuTong,
            XianShang,
            KengDie
        }

        public static GiftMode mode = GiftMode.ShenHe;

        static public bool Open(ShopTemplate shopItem, System.Action<bool> OnPay = null, bool force = false, bool record = true)
        {
            mode = Singleton<GameAssetMgr>.Instance.gameConfig.giftMode;

            // When gifts are disabled and force is not set, the caller still gets a false result
            // and no panel is shown.
            if (!Singleton<GameAssetMgr>.Instance.gameConfig.enableGift && !force)
            {
                if (OnPay != null)
                    OnPay(false);
                return false;
            }

            Account.Save();

            UIBuyGift.shopItem = shopItem;
            UIBuyGift.OnPayResult = OnPay;

            UIGetReward.items = ItemAdapterManager.GetItemArray(shopItem.giftItems, ItemAdapterManager.ItemAdapter, 2);
            UIGetReward.currencys = ItemAdapterManager.GetItemArray(shopItem.giftItems, ItemAdapterManager.CurrencyAdapter, 2);
            UIGetReward.roles = ItemAdapterManager.GetItemArray(shopItem.giftItems, ItemAdapterManager.RoleAdapter, 2);
            UIGetReward.carChips = ItemAdapterManager.GetItemArray(shopItem.giftItems, ItemAdapterManager.CarChipsAdapter, 2);
            UIGetReward.cars = ItemAdapterManager.GetItemArray(shopItem.giftItems, ItemAdapterManager.CarAdapter, 2);

            // Resets the shared UIGetReward settings so values from an earlier reward popup do not
            // carry over.
            UIGetReward.OnConfirm = null;
            UIGetReward.Tips = string.Empty;
            UIGetReward.ButtonText = string.Empty;

            UIPanelItem item = new UIPanelItem();
            item.hideBelowUI = false;
            item.isModal = true;

            Utility.PushUI<UIBuyGift>("UI/BuyGift.prefab", item);

            if (record)
                Account.plugin.LogEvent("GiftPopup_" + shopItem.templateId);
            return true;
        }

        protected override void InitTextNumber(Text text, string name, int number)
        {
            // The label's existing text is a format string, with {0} for the name and {1} for the
            // number.
            text.text = string.Format(text.text, name, number);
        }

        public override IEnumerator OnOpened()
        {
            base.OnOpened();
            Util.GetOrAddComponent<ImageSpriteLoader>(Util.GetChildRecursion(gameObject, "Bg")).SetPath(shopItem.bgPath);

            var mode = Util.GetChildRecursion(transform, "Mode");

            // Buttons are wired on every mode child, active or not, so whichever layout is shown
            // responds. Button_OK1 is optional.
            foreach (Transform child in mode)
            {
                child.gameObject.SetActive(child.name.Equals(UIBuyGift.mode.ToString()));

                var priceText = Util.GetChildRecursion(child.gameObject, "Text_Price").GetComponent<Text>();
                priceText.text = string.Format(priceText.text, shopItem.price);

                Util.GetOrAddComponent<EventTrigger>(Util.GetChildRecursion(child.gameObject, "Button_Back")).onClicked += OnBackClicked;

                Util.GetOrAddComponent<EventTrigger>(Util.GetChildRecursion(child.gameObject, "Button_OK")).onClicked += OnBuyClicked;

                var okObject = Util.GetChildRecursion(child.gameObject, "Button_OK1");
                if (okObject != null)
                    Util.GetOrAddComponent<EventTrigger>(okObject).onClicked += OnBuyClicked;
            }

            // The previous handler is kept in a static field and restored in OnClosed, so payment
            // results reach this panel only while it is open.
            oldOnPay = Account.plugin.OnPay;
            Account.plugin.OnPay = OnPay;

            // Pause the game
            if (Scene.Instance != null)
                Utility.PauseGame(true);

            return null;
        }

        public override void OnClosed()
        {
            // Resume the game
            if (Scene.Instance != null)
                Utility.ResumeGame();

            shopItem = null;

            Account.plugin.OnPay = oldOnPay;

            base.OnClosed();
        }

        private void OnPay(AccoutPlugin.Result result)
        {
            if (result.success)
            {
                // Counts the purchase on the shop entry for this template before the rewards are
                // granted.
                var info = Account.Instance.shop.GetShopUserInfo(shopItem.templateId);
                ++info.buyCount;

                // 更新账户信息
                UIGetReward.AddRewardToAccount();

                // Inside a running scene the reward panel is not opened, but the rewards have
                // already been added to the account.
                if (Scene.Instance == null)
                    UIGetReward.Open(UIGetReward.items, UIGetReward.currencys, UIGetReward.roles, UIGetReward.carChips, UIGetReward.cars);

                Account.plugin.LogEvent("Buy_" + shopItem.templateId);
            }
            else
            {
                // A cancelled payment closes silently, while other failures show the plugin's tip.
                if (!result.isCancel)
                    UIConfirmDialog.Open(result.tip, null, null);
            }

            if (OnPayResult != null)
                OnPayResult(result.success);

            // This runs after the callback, so the caller sees the result before the panel is
            // popped.
            Singleton<UIPanelManager>.Instance.PopUI(item.panel);
        }

        private void OnBackClicked(EventTrigger go, PointerEventData data)
        {
            if (OnPayResult != null)
                OnPayResult(false);

            Singleton<UIPanelManager>.Instance.PopUI(item.panel);
        }

        private void OnBuyClicked(EventTrigger go, PointerEventData data)
        {
            // This only starts the payment; the outcome arrives through the OnPay handler that
            // OnOpened installed.
            Utility.Pay(shopItem);
        }

        private static ShopTemplate shopItem;
        private static AccoutPlugin.CallbackHandler oldOnPay;
        private static System.Action<bool> OnPayResult;
    }
}
