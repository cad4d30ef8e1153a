/*
 * Turns a packed adapter id into an icon, a label, a reward grant and the reward popup. Each
 * method splits the id into its type and template id, then switches on the scaled type constants
 * built from the small values here. Currency and item icons come from config arrays indexed by
 * template id. Car chips and roles load their image by path in a coroutine run on the Image.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Jalledex
{
    public partial class ItemAdapterManager
    {

        #region ASSETS
        /// <summary>
        /// 为了ItemAdapter编辑器的方便，这些字段都不能改，改了之后
        /// ItemAdapterManager内部涉及货币为[CurrencyAdapterValue*ItemAdapter+(int)货币枚举ID]的地方都必须修改
        /// 这些字段范围必须在(0,10)
        /// </summary>
        public const int CurrencyAdapterValue = 1;
        public const int ItemAdapterValue = 2;
        public const int CarChipsAdapterValue = 3;
        public const int RoleAdapterValue = 4;
        public const int CarAdapterValue = 5;

        #endregion
        #region 
        public static void SetItemAdapterIcon(Image icon, int adapterId)
        {
            var itemtemplateId = GetAdapterTemplateId(adapterId);
            switch (GetAdapterType(adapterId))
            {
                case CurrencyAdapter:
                    // The currency enum value indexes currencyIcons directly, so it must be a
                    // valid index into that array.
                    icon.sprite = GameAssetMgr.Instance.gameConfig.currencyIcons[itemtemplateId];
                    break;
                case ItemAdapter:
                    icon.sprite = GameAssetMgr.Instance.gameConfig.itemIcons[itemtemplateId];
                    break;
                case CarChipsAdapter:
                    var carTemplate = GameAssetMgr.Instance.carDB.GetRow<CarTemplate>(itemtemplateId);
                    // The coroutine runs on the Image component itself, so Unity stops it if that
                    // object is disabled or destroyed.
                    icon.StartCoroutine(Utility.SetImageSprite(icon, carTemplate.chipsIconPath));
                    break;
                case RoleAdapter:
                    var roleTemplate = GameAssetMgr.Instance.roleDB.GetRow<RoleTemplate>(itemtemplateId);
                    icon.StartCoroutine(Utility.SetImageSprite(icon, roleTemplate.headIconPath));
                    break;
                // Types without a case here, including CarAdapter, clear the sprite.
                default:
                    icon.sprite = null;
                    break;
            }
        }

        public static void SetItemAdapterText(Text text, int adapterId)
        {
            var itemtemplateId = GetAdapterTemplateId(adapterId);
            switch (GetAdapterType(adapterId))
            {
                case CurrencyAdapter:
                    text.text = CurrencyTool.getMoneyTypeNameCN((CurrencyType)itemtemplateId);
                    break;
                case ItemAdapter:
                    text.text = GameAssetMgr.Instance.itemDB.GetRow<ItemTemplate>(itemtemplateId).name;
                    break;
                case CarChipsAdapter:
                    var carTemplate = GameAssetMgr.Instance.carDB.GetRow<CarTemplate>(itemtemplateId);
                    text.text = carTemplate.name;
                    break;
                case RoleAdapter:
                    var roleTemplate = GameAssetMgr.Instance.roleDB.GetRow<RoleTemplate>(itemtemplateId);
                    text.text = roleTemplate.name;
                    break;
                // CarAdapter and unknown types leave the text unchanged.
                case CarAdapter:
                    break;
            }
        }

        public static void RewardItemAdapter(int adapterId, int number)
        {
            var itemtemplateId = GetAdapterTemplateId(adapterId);
            // Currency and items add number, and chips go to the car's chip count. A role is added
            // once and number is ignored; CarAdapter grants nothing.
            switch (GetAdapterType(adapterId))
            {
                case CurrencyAdapter:
                    Account.Instance.currency.AddMoney((CurrencyType)itemtemplateId, number);
                    break;
                case ItemAdapter:
                    Account.Instance.item.AddItem((ItemType)itemtemplateId, number);
                    break;
                case CarChipsAdapter:
                    Account.Instance.car.AddChips(itemtemplateId, number);
                    break;
                case RoleAdapter:
                    Account.Instance.role.AddRole(itemtemplateId);
                    break;
                case CarAdapter:
                    break;
            }
        }
        public static void ShowRewardItem(int adapterId, int number)
        {
            var itemtemplateId = GetAdapterTemplateId(adapterId);
            // Each type puts its [templateId, count] pair in a different argument position of
            // UIGetReward.Open. A role always shows a count of 1, and CarAdapter opens nothing.
            switch (GetAdapterType(adapterId))
            {
                case CurrencyAdapter:
                    UIGetReward.Open(new int[] { itemtemplateId, number });
                    break;
                case ItemAdapter:
                    UIGetReward.Open(itemtemplateId, number);
                    break;
                case CarChipsAdapter:
                    UIGetReward.Open(null, null, null, new int[] { itemtemplateId, number }, null);
                    break;

                case RoleAdapter:
                    UIGetReward.Open(null, null, new int[] { itemtemplateId, 1 }, null, null);
                    break;

                case CarAdapter:
                    break;
            }
            // The sound plays on every call, even when no popup opened.
            Utility.PlayAudioEffect(Singleton<Engine>.Instance.MainBehaviour, "Audio/UI/Magical.wav");
        }
        #endregion
    }
}
