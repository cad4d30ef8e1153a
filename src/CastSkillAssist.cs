/*
 * Drives automatic skill use for a kart: every frame it checks that the KartRole's skill is ready
 * and not running and that the kart is not spinning from a CirclingEffect, then applies a
 * per-skill range test against the scene's player before calling ExecuteSkill. Distances come from
 * WaypointPathFinding's interval between two racing distances, so the tests follow the track
 * rather than straight-line space.
 */
using Jalledex.Skills;
using UnityEngine;

namespace Jalledex
{
    public class CastSkillAssist : MonoBehaviour
    {
        private KartRole kartRole;

        private void Awake()
        {
            // Cached once; Update dereferences it and its skill without null checks, so a KartRole
            // with a skill must be on the same GameObject.
            kartRole = GetComponent<KartRole>();
        }

        private void Update()
        {
            if (!kartRole.skill.isCooldown || kartRole.skill.isExecuting)
            {
                return;
            }
            // CirclingEffect is what a Carving hit adds to its target, so a kart spun by lightning
            // waits until that component is gone.
            if (GetComponent<CirclingEffect>() != null)
            {
                // 旋转中不能使用技能
                return;
            }

            var condition = SelectionStrategy(this.kartRole, kartRole.skill);
            if (!condition) { return; }
            kartRole.ExecuteSkill();
        }

        /// <summary>
        /// Any skill not listed below returns true, so it fires as soon as Update's checks pass.
        /// </summary>
        private bool SelectionStrategy(KartRole kartRole, Skill skill)
        {
            // 散弹:  距离太近会打中自己的弹道导弹
            if (skill is Scorpion || skill is Snake || skill is GreatGrandfather || skill is SixthBorther || skill is SeventhBrother)
            {
                var player = MonoSingleton<Scene>.Instance.player;
                var dist = Singleton<WaypointPathFinding>.Instance.CalculateDistanceInterval(kartRole.racingDistance, player.racingDistance);
                return dist <= 200;
            }
            // 雷电:  优先在玩家附近使用
            else if (skill is Carving)
            {
                var player = MonoSingleton<Scene>.Instance.player;
                var dist = Singleton<WaypointPathFinding>.Instance.CalculateDistanceInterval(kartRole.racingDistance, player.racingDistance);
                var dist2 = Singleton<WaypointPathFinding>.Instance.CalculateDistanceInterval(player.racingDistance, kartRole.racingDistance);
                // Both orderings are measured, so the kart fires within 100 on either side of the
                // player; intervals of 150 and 80 give true.
                return dist <= 100 || dist2 <= 100;
            }
            // 降速:  玩家往后跑，且离玩家距离较远
            else if (skill is Centipede)
            {
                var player = MonoSingleton<Scene>.Instance.player;
                var dist2 = Singleton<WaypointPathFinding>.Instance.CalculateDistanceInterval(player.racingDistance, kartRole.racingDistance);
                return dist2 >= 200;
            }


            return true;
        }

    }
}
