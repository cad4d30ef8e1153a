/*
 * Item table row. CheckForLoaded validates it and fills the enum fields and the icon from the raw
 * ids.
 */
namespace Jalledex
{
    public class ItemTemplate
    {
        public const int ITEM_NUM_FOR_EQUIP = 3;//位置数量

        public int templateId;

        public ItemType itemTypeEnum;

        public string name;

        public int moneyType;

        public int hpModify;

        public float durationTime;

        public CurrencyType moneyTypeEnum;

        public int price = 0;
 
        public string fireSound;

        public string desc;

        public UnityEngine.Sprite iconSprite;

        public void CheckForLoaded()
        {
            itemTypeEnum = ItemTypeTool.GetTypeEnum(templateId);
            // An enum value with no defined name prints as its number, so output equal to the bare
            // id text means there is no named ItemType member.
            if (itemTypeEnum.ToString() == templateId + "")
            {
                throw new System.Exception("道具类型不存在=" + templateId);
            }
            moneyTypeEnum = (CurrencyType)moneyType;
            if (moneyTypeEnum.ToString() == moneyType + "")
            {
                throw new System.Exception("货币类型不存在=" + moneyType);
            }
            if (price < 0)
            {
                throw new System.Exception("价格错误=" + price);
            }
            // The icon array is indexed by template id, so it must be longer than the largest id.
            iconSprite = GameAssetMgr.Instance.gameConfig.itemIcons[templateId];
        }
    }
}
