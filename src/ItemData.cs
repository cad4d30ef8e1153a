/*
 * Keeps the player's item stock and the item templates it is checked against. On load, every row
 * of the item table is validated and indexed by item type, and the load fails if any core item
 * type has no row. The saved stock list is then reconciled with the templates, and a default set
 * of items in use is filled in. Stock is keyed by templateId, and the code treats that id and the
 * item's ItemType value as the same number: AddItem and DeleteItem store and look up (int)type,
 * and InitData casts templateId back to ItemType.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalledex
{
    /// <summary>
    /// 道具基础数据
    /// </summary>
    public class ItemData : LoadfinishedCall
    {
        public List<ItemTemplate> AllTemplateList = new List<ItemTemplate>();
        /// <summary>
        /// Filled only by CheckForLoaded; Dictionary.Add throws if two rows share an item type, so
        /// each type maps to one template.
        /// </summary>
        public Dictionary<ItemType, ItemTemplate> AllTemplateMap = new Dictionary<ItemType, ItemTemplate>();

        /// <summary>
        /// Subset of the templates whose type is in ItemTypeTool.warBuyTypeEnums, in item-table
        /// order.
        /// </summary>
        public List<ItemTemplate> WarBuyTemplateList = new List<ItemTemplate>();

        [Serialize()]
        public List<Item_userInfo> items = new List<Item_userInfo>();

        /// <summary>
        /// Template ids of the items in use; InitData fills in three defaults when it is empty.
        /// </summary>
        [Serialize()]
        public List<int> useItems = new List<int>();

        public ItemData()
        {

        }

        /// <summary>
        /// CheckForLoaded must run first, since InitData reads the template list and map it builds.
        /// </summary>
        public void OnLoaded()
        {
            CheckForLoaded();
            InitData();
        }

        /// <summary>
        /// Linear scan of the list; returns null when no template has that type.
        /// </summary>
        public ItemTemplate GetItemTemplate(ItemType type)
        {
            for (int i = 0; i < AllTemplateList.Count; i++)
            {
                ItemTemplate template = AllTemplateList[i];
                if(template.itemTypeEnum == type)
                {
                    return template;
                }
            }
            return null;
        }

        void InitData()
        {
            // Adds a zero-count entry for each template the saved stock lacks, so every template
            // has a stock entry.
            foreach(ItemTemplate template in AllTemplateList)
            {
                Item_userInfo itemInfo = items.Find(data => data.templateId == template.templateId);
                if (itemInfo == null)
                {
                    itemInfo = new Item_userInfo();
                    itemInfo.templateId = template.templateId;
                    items.Add(itemInfo);
                }
            }
            // Walks backwards so RemoveAt does not shift entries still to be checked; drops saved
            // entries whose id is not a loaded item type.
            for (int i = (items.Count - 1); i >= 0; i--)
            {
                Item_userInfo itemInfo = items[i];
                if (!AllTemplateMap.ContainsKey((ItemType)itemInfo.templateId) || AllTemplateMap[(ItemType)itemInfo.templateId] == null)
                {
                    items.RemoveAt(i);
                }
            }

            // These three types are in realItemTypeEnums, which CheckForLoaded requires, so the
            // lookups cannot return null here.
            if(useItems.Count < 1)
            {
                useItems.Add(GetItemTemplate(ItemType.DaoDan).templateId);
                useItems.Add(GetItemTemplate(ItemType.HuZhao).templateId);
                useItems.Add(GetItemTemplate(ItemType.DanQi).templateId);
            }
        }

        void CheckForLoaded()
        {
            foreach (int id in Singleton<GameAssetMgr>.Instance.itemDB.GetKeys())
            {
                ItemTemplate template = Singleton<GameAssetMgr>.Instance.itemDB.GetRow<ItemTemplate>(id);
                template.CheckForLoaded();
                AllTemplateList.Add(template);
                AllTemplateMap.Add(template.itemTypeEnum, template);

                if(ItemTypeTool.warBuyTypeEnums.Contains(template.itemTypeEnum))
                {
                    WarBuyTemplateList.Add(template);
                }
            }

            // Fails the whole load with an exception naming the first core type that has no
            // template.
            foreach(ItemType type in ItemTypeTool.realItemTypeEnums)
            {
                if(!AllTemplateMap.ContainsKey(type))
                {
                    throw new System.Exception("道具 种类缺少　" + type);
                }
            }
        }

        /// <summary>
        /// Deducts only when the stock covers the full amount. With 3 in stock, removing 2 leaves 1
        /// and returns true, while removing 5 returns false and leaves 3.
        /// </summary>
        public bool DeleteItem(ItemType type, int value)
        {
            Item_userInfo itemInfo = items.Find(data => data.templateId == (int)type);
            if(itemInfo == null || itemInfo.number < value)
            {
                return false;
            }
            itemInfo.number -= value;
            return true;
        }

        /// <summary>
        /// Creates the entry on first add, so adding works even for a type that InitData did not
        /// create.
        /// </summary>
        public void AddItem(ItemType type, int value)
        {
            Item_userInfo itemInfo = items.Find(data => data.templateId == (int)type);
            if (itemInfo == null) 
            {
                itemInfo = new Item_userInfo();
                itemInfo.templateId = (int)type;
                items.Add(itemInfo);
            }
            itemInfo.number += value;
        }

        /// <summary>
        /// Returns null when no entry has that id.
        /// </summary>
        public Item_userInfo FindUserItem(int templateId)
        {
            return items.Find(data => data.templateId == templateId);
        }
    }
}
