/*
 * Packs a reward kind and a template id into one integer, kind × 100000 + id, and splits it again.
 * GetItemArray filters a flat reward array down to the ids and counts of one kind.
 */
using System.Collections.Generic;

namespace Jalledex
{
    public partial class ItemAdapterManager
    {
        public const int AdapterValue = 100000;
        public const int CurrencyAdapter = CurrencyAdapterValue * AdapterValue;
        public const int ItemAdapter = ItemAdapterValue * AdapterValue;
        public const int CarChipsAdapter = CarChipsAdapterValue * AdapterValue;
        public const int RoleAdapter = RoleAdapterValue * AdapterValue;
        public const int CarAdapter = CarAdapterValue * AdapterValue;

        //TemplateId
        public static int GetAdapterTemplateId(int adapterId)
        {
            return adapterId % AdapterValue;
        }

        public static int GetAdapterType(int adapterId)
        {
            // Example: 300012 gives template id 12 and type 300000, which is CarChipsAdapter. The
            // type comes back scaled, so compare it with the *Adapter constants.
            return (adapterId  / AdapterValue) * AdapterValue;
        }

        public static int[] GetItemArray(int[] rewards, int type, int itemLenPerReward = 3)
        {
            List<int> items = new List<int>();
            // Reads in strides of itemLenPerReward, with the adapter id first and the count
            // second. The result is a flat [id, count, …] array, or null when nothing matched.
            for (int i = 0; i < rewards.Length; i += itemLenPerReward)
            {
                int adapterId = rewards[i];
                int adaptType = GetAdapterType(adapterId);
                int itemTemplateId = GetAdapterTemplateId(adapterId);
                int count = rewards[i + 1];
                if (adaptType == type)
                {
                    items.Add(itemTemplateId); items.Add(count);
                }
            }
            return (items.Count > 0) ? items.ToArray() : null;
        }

    }
}
