/*
 * Base panel behaviour that, when opened, asks SwitchDefine to show a gift. This happens only
 * after the newbie guide is finished and when the panel was pushed with a GiftPanelItem whose
 * isShowGift is set.
 */
using System.Collections;

namespace Jalledex
{
    public class GiftPanelItem : UIPanelItem
    {
        public bool isShowGift;

        public string giftKey;
    }

    public class UIGiftPopupBehaviour : UIScriptBehaviour
    {
        protected void ShowGift()
        {
            if (NewbieGuideStart.IsFinished)
            {
                // A plain UIPanelItem fails this cast, so no gift is shown.
                GiftPanelItem giftPanelItem = item as GiftPanelItem;
                if (giftPanelItem != null && giftPanelItem.isShowGift)
                {
                    SwitchDefine.ShowGift(giftPanelItem.giftKey, null, false);
                }
            }
        }

        public override IEnumerator OnOpened()
        {
            ShowGift();
            return null;
        }
    }
}
