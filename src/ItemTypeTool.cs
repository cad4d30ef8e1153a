/*
 * Fixed item-type groups used for spawning, random rewards, validation and in-battle purchase,
 * plus helpers that pick a random type or convert a number or name to ItemType. The groups differ
 * only slightly: the scene list adds Random to the five real types, and the war-buy set leaves out
 * TuoLuo.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalledex
{
    public class ItemTypeTool
    {
        public readonly static ItemType[] SceneItemTypes = new ItemType[]
        {
            ItemType.Random,
            ItemType.DaoDan,
            ItemType.ShuiDan,
            ItemType.DanQi,
            ItemType.HuZhao,
            ItemType.TuoLuo,
        };

        public readonly static ItemType[] RandomItemTypes = new ItemType[]
        {
            ItemType.DaoDan,
            ItemType.ShuiDan,
            ItemType.DanQi,
            ItemType.HuZhao,
            ItemType.TuoLuo,
        };

        public readonly static HashSet<ItemType> realItemTypeEnums = new HashSet<ItemType>
        {
            ItemType.DaoDan,
            ItemType.ShuiDan,
            ItemType.DanQi,
            ItemType.HuZhao,
            ItemType.TuoLuo,
        };

        public readonly static HashSet<ItemType> warBuyTypeEnums = new HashSet<ItemType>
        {
            ItemType.DaoDan,
            ItemType.ShuiDan,
            ItemType.DanQi,
            ItemType.HuZhao,
        };
        
        /// <summary>
        /// Unity's integer Random.Range excludes the upper bound, so each of the six entries,
        /// Random included, has a 1 in 6 chance.
        /// </summary>
        public static ItemType GenerateSceneItemType()
        {
            return SceneItemTypes[Random.Range(0, SceneItemTypes.Length)];
        }

        /// <summary>
        /// Picks one of the five real types, each with a 1 in 5 chance.
        /// </summary>
        public static ItemType GenerateRandomItemType()
        {
            return RandomItemTypes[Random.Range(0, RandomItemTypes.Length)];
        }

        /// <summary>
        /// Plain cast, so a number with no named member still yields an ItemType value.
        /// </summary>
        public static ItemType GetTypeEnum(int type)
        {
            return (ItemType)type;
        }

        /// <summary>
        /// Case-insensitive; Enum.Parse throws on a name that matches no member.
        /// </summary>
        public static ItemType GetTypeEnum(string type)
        {
            return (ItemType)System.Enum.Parse(typeof(ItemType), type, true);
        }
    }
}
