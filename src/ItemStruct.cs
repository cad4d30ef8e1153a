/*
 * Pairs an item type with a count, and parses lists of such pairs from text, checking each one
 * against the account's item templates.
 */
using System.Collections.Generic;

namespace Jalledex
{
    public class ItemStruct
    {
        public ItemType typeEnum;
        public int count;


        public ItemTemplate GetTemplate()
        {
            return Account.Instance.item.AllTemplateMap[this.typeEnum];
        }

        internal static List<ItemStruct> DoParams(string script)
        {
            List<ItemStruct> list = new List<ItemStruct>();
            // Format is type*count pairs separated by commas: "3*2,5*1" gives type 3 twice and
            // type 5 once. Null or empty text gives an empty list; a part without '*', or text
            // int.Parse rejects, throws.
            if (script == null || script.Length < 1)
            {
                return list;
            }
            string[] itemStrs = script.Split(',');
            foreach (string itemStr in itemStrs)
            {
                string[] sublist = itemStr.Split('*');
                ItemStruct info = new ItemStruct();
                info.typeEnum = (ItemType)int.Parse(sublist[0]);
                info.count = int.Parse(sublist[1]);
                if (info.GetTemplate() == null)
                {
                    throw new System.Exception("道具不存在　templateId = " + info.typeEnum);
                }
                if (info.count < 1)
                {
                    throw new System.Exception("道具数量不能小于1　templateId = " + info.typeEnum);
                }
                list.Add(info);
            }
            return list;
        }
    }
}
