/*
 * Describes one row of the lucky table: a prize with its reward payload, its icon and two weights,
 * plus constants for the box size and prices. CheckForLoaded validates the weights, splits the
 * script text on '*' into an id and a count, and fills the item, currency or car-chip payload
 * according to the row's type. Any bad value throws, so loading stops. GetCount reads back the
 * count from whichever payload was filled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Jalledex
{
    public class LuckyTemplate
    {
        /// <summary>
        /// Prizes in one box; also the number of single draws that PAY_ALL_MONEY is based on.
        /// </summary>
        public const int LUCKY_NUM = 10;
        // 价格
        public const CurrencyType PAY_ONE_TYPE = CurrencyType.Diamond;
        public const int PAY_ONE_MONEY = 10;
        public const CurrencyType PAY_ALL_TYPE = CurrencyType.Diamond;
        /// <summary>
        /// Ten single draws cost 10 × 10 = 100, while opening all costs 90.
        /// </summary>
        public const int PAY_ALL_MONEY = LUCKY_NUM * PAY_ONE_MONEY - 10;
        // 稀有库中有几个车模
        public const int RARE_NUM = 1;

        public int templateId;
        public string type;
        public string script;
        public CurrencyStruct currencyData;
        public ItemStruct itemData;
        public IdCountStruct chipsData;
        public Sprite icon;
        /// <summary>
        /// selectWeight decides which rows go into a box and must be at least 1; weight decides
        /// single draws from a box and may be 0.
        /// </summary>
        public int selectWeight;
        public int weight;
        public bool isRare;

        public void CheckForLoaded()
        {
            if (selectWeight < 1 || weight < 0)
            {
                throw new System.Exception("权重配置错误　templateId = " + templateId);
            }

            if (type == "道具")
            {
                // The script holds id*count, so 3*5 reads as item type 3 with count 5. int.Parse
                // throws on text that is not a number, and a script without '*' fails on strs[1].
                string[] strs = script.Split('*');
                itemData = new ItemStruct();
                itemData.typeEnum = (ItemType)int.Parse(strs[0]);
                itemData.count = int.Parse(strs[1]);

                if (itemData.GetTemplate() == null)
                {
                    throw new System.Exception("道具不存在　templateId = " + templateId);
                }

                if (itemData.count < 1)
                {
                    throw new System.Exception("道具数量不能小于1　templateId = " + templateId);
                }

                // The icon is taken from the game config by item type number, so that array must
                // have an entry at that index.
                icon = Singleton<GameAssetMgr>.Instance.gameConfig.itemIcons[(int)itemData.typeEnum];
            }
            else if (type == "货币")
            {
                string[] strs = script.Split('*');
                currencyData = new CurrencyStruct();
                int currencyId = int.Parse(strs[0]);
                currencyData.typeEnum = (CurrencyType)currencyId;
                currencyData.count = int.Parse(strs[1]);

                // Enum.ToString gives the bare number when no member has that value, so an id that
                // prints back as itself is not a defined currency type.
                if (currencyData.typeEnum.ToString() == currencyId + string.Empty)
                {
                    throw new System.Exception("货币类型不存在　templateId = " + templateId);
                }

                if (currencyData.count < 1)
                {
                    throw new System.Exception("货币数量不能小于1　templateId = " + templateId);
                }

                icon = CurrencyTool.getMoneyIconSprite(currencyData.typeEnum);
            }
            else if (type == "碎片")
            {
                string[] strs = script.Split('*');
                chipsData = new IdCountStruct();
                chipsData.templateId = int.Parse(strs[0]);
                chipsData.number = int.Parse(strs[1]);

                var carTemp = Singleton<GameAssetMgr>.Instance.carDB.GetRow<CarTemplate>(chipsData.templateId);
                if (carTemp == null)
                {
                    throw new System.Exception("汽车类型不存在　templateId = " + templateId);
                }

                if (chipsData.number < 1)
                {
                    throw new System.Exception("碎片数量不能小于1　templateId = " + templateId);
                }

                // The chip icon loads asynchronously, so icon stays unset until the coroutine
                // finishes.
                Singleton<Engine>.Instance.StartCoroutine(LoadSprite(carTemp.chipsIconPath));
            }
        }

        IEnumerator LoadSprite(string path)
        {
            var op = AssetManager.LoadResourceAsync(path, typeof(Sprite));
            yield return Singleton<Engine>.Instance.StartCoroutine(op);
            icon = op.Asset as Sprite;
        }

        /// <summary>
        /// Returns the count of the first payload that is set, checking item, currency and chips in
        /// that order, or 0 when none is set.
        /// </summary>
        public int GetCount()
        {
            if (itemData != null)
            {
                return itemData.count;
            }
            else if (currencyData != null)
            {
                return currencyData.count;
            }
            else if (chipsData != null) 
            {
                return chipsData.number;
            }
            return 0;
        }
    }
}
