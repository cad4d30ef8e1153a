/*
 * Daily sign-in panel. Open pushes the prefab, and OnOpened wires the back, leave and sign-in
 * buttons before drawing the rows. UpdateUI redraws one row per child of Content from the daily
 * sign-in table and greys days already signed. SignIn checks eligibility, records the sign-in on
 * the account, grants and displays that day's reward, logs an event and redraws.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalledex
{
    public class UIDailySigned : UIScriptBehaviour
    {
        private Button signInButton;

        private Image signInButtonImage;

        public static void Open()
        {
            UIPanelItem item = new UIPanelItem();
            item.isModal = false;
            item.hideBelowUI = true;
            Utility.PushUI<UIDailySigned>("UI/DailySigned.prefab", item);
        }

        public override System.Collections.IEnumerator OnOpened()
        {
            Button backButton = transform.Find("ButtonBack").GetComponent<Button>();
            Button leaveButton = transform.Find("ControllPanel/Leave").GetComponent<Button>();
            signInButton = transform.Find("ControllPanel/SignIn").GetComponent<Button>();
            signInButtonImage = signInButton.GetComponent<Image>();
            backButton.onClick.AddListener(Leave);
            leaveButton.onClick.AddListener(Leave);
            signInButton.onClick.AddListener(SignIn);
            UpdateUI();
            return null;
        }

        public void UpdateUI()
        {
            DailySignedData dailySigned = Account.Instance.dailySigned;
            Transform content = transform.Find("Content");
            for (int i = 0; i < content.childCount; i++)
            {
                // Table rows are keyed from 1, so child i shows row i + 1. A day counts as signed
                // when signedAmount exceeds i; for example, signedAmount 3 marks children 0, 1 and
                // 2.
                DailySignedTemplate row = Singleton<GameAssetMgr>.Instance.dailySignedDB.GetRow<DailySignedTemplate>(i + 1);
                SetDailyData(content.GetChild(i), row, dailySigned.signedAmount > i);
            }
            signInButton.interactable = dailySigned.CheckSignIn();
            // The grey material is used only when signing in is not allowed; null restores the
            // default look.
            signInButtonImage.material = ((!signInButton.interactable) ? Singleton<GameAssetMgr>.Instance.gameConfig.uiGray : null);
        }

        public void Leave()
        {
            Singleton<UIPanelManager>.Instance.PopUI(item.panel);
        }

        public void SignIn()
        {
            DailySignedData dailySigned = Account.Instance.dailySigned;
            // Eligibility is checked again here instead of relying on the button state.
            if (!dailySigned.CheckSignIn())
            {
                return;
            }
            dailySigned.SignIn();
            // The reward row is looked up after SignIn() using the current signedAmount as its
            // key, the same 1-based keying UpdateUI uses.
            DailySignedTemplate row = Singleton<GameAssetMgr>.Instance.dailySignedDB.GetRow<DailySignedTemplate>(dailySigned.signedAmount);
            ItemAdapterManager.RewardItemAdapter(row.itemAdapterType, row.number);
            ItemAdapterManager.ShowRewardItem(row.itemAdapterType, row.number);
            Account.plugin.LogEvent("Sys_SignDaily");
            // Redrawing after the grant greys the new day and disables the button if CheckSignIn
            // now refuses.
            UpdateUI();
            if (dailySigned.signedAmount + 1 == 0)
            {
                SwitchDefine.ShowGift("10", delegate (bool success)
                {
                    Account.Instance.currency.leftTimeGiftSeconds = ((!success) ? 7200 : 0);
                }, true);
            }
        }

        public void SetDailyData(Transform dailyUi, DailySignedTemplate template, bool signed)
        {
            Image icon = dailyUi.Find("Icon").GetComponent<Image>();
            Text number = dailyUi.Find("Number").GetComponent<Text>();
            Transform signedMark = dailyUi.Find("Signed");
            number.text = template.number.ToString();
            signedMark.gameObject.SetActive(signed);
            // Signed days are greyed; unsigned days get a null material, which keeps the default
            // look.
            icon.material = ((!signed) ? null : Singleton<GameAssetMgr>.Instance.gameConfig.uiGray);
            ItemAdapterManager.SetItemAdapterIcon(icon, template.itemAdapterType);
        }
    }
}
