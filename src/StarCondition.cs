/*
 * Each StarCondition holds one star goal as a type plus a target number. Initiation zeroes the
 * event counter and, for the counting types, subscribes to the player kart's events, so it must
 * run after Scene has spawned the player. IsComplete tests the player's ranking, race time, gold
 * or counter against number. GetActualNumber reports the value that was measured.
 * SettlementManager reads both at settlement.
 */
using System;
using UnityEngine;

namespace Jalledex
{
    [Serializable]
    public class StarCondition
    {
        public static readonly string[] starConditionFormat = new string[] {
            "获得{0}排名",
            "在{0}秒内完成",
            "摧毁{0}辆车",
            "使用{0}次技能",
            "使用{0}次道具",
            "获得{0}金币"
        };

        public enum Type
        {
            Ranking,//排名
            Time,//通關時間以秒计
            DestroyCar,//摧毀汽車
            ExecuteSkill,//使用技能
            UseItem,//使用道具
            GotGold,//獲得金幣
        }
        public Type type;
        public int number;
        /// <summary>
        /// Counts player events since the last Initiation. Only the DestroyCar, ExecuteSkill and
        /// UseItem types read it.
        /// </summary>
        int eventCount;

        public StarCondition(Type type, int number)
        {
            this.type = type;
            this.number = number;
        }

        public void Initiation()
        {
            switch (type)
            {
                case Type.DestroyCar:
                    // The handlers subscribe on every Initiation call, and nothing here
                    // unsubscribes them.
                    Scene.Instance.player.killRoleChange += (kartRole) =>
                    {
                        OnDestroyCar();
                    };
                    break;
                case Type.ExecuteSkill:
                    Scene.Instance.player.skill.ExecuteSkillCallback += (startTime, cooldown) =>
                    {
                        OnExecuteSkill();
                    };
                    break;
                case Type.UseItem:
                    Scene.Instance.player.ShopItemUse += (item) =>
                    {
                        // A null item is not counted as a use.
                        if (null != item)
                            OnUseItem();
                    };
                    break;
                default:
                    break;

            }
            // Zeroed after subscribing, so each race counts from nothing.
            eventCount = 0;
        }

        void OnDestroyCar()
        {
            eventCount++;
        }

        void OnExecuteSkill()
        {
            eventCount++;
        }

        void OnUseItem()
        {
            eventCount++;
        }

        public bool IsComplete()
        {
            switch (type)
            {
                case Type.Ranking:
                    // A lower ranking is better. For example, a target of 3 passes with the player
                    // in 2nd place.
                    return Scene.Instance.player.ranking <= number;
                case Type.Time:
                    // Uses race time from the real start until settlement, in whole seconds as
                    // configured.
                    return Scene.Instance.endTime - Scene.Instance.startTime <= number;
                case Type.GotGold:
                    return Scene.Instance.player.gotGoldCount >= number;
                case Type.DestroyCar:
                case Type.ExecuteSkill:
                case Type.UseItem:
                    // Met once the count reaches number, so a target of 0 passes with no events at
                    // all.
                    return eventCount >= number;
                default:
                    return false;
            }
        }

        public int GetActualNumber()
        {
            switch (type)
            {
                case Type.Ranking:
                    return Scene.Instance.player.ranking;
                case Type.Time:
                    // The cast truncates, so 12.7 s is reported as 12 while IsComplete compares
                    // the untruncated 12.7.
                    return (int)(Scene.Instance.endTime - Scene.Instance.startTime);
                case Type.GotGold:
                    return Scene.Instance.player.gotGoldCount;
                case Type.DestroyCar:
                case Type.ExecuteSkill:
                case Type.UseItem:
                    return eventCount;
                default:
                    return 0;
            }
        }

        public override string ToString()
        {
            // The format list follows the order of Type, so adding a type needs a matching string
            // at the same index.
            return string.Format(starConditionFormat[(int)type], number);
        }
    }
}
