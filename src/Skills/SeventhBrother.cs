/*
 * Carries out the SeventhBrother skill, and Begin needs LoadResource to have finished first
 * because it instantiates the prefabs that LoadResource fills in. Begin wraps the caster in smog,
 * adds one shield level and a vertigo trigger, attaches the equipment and the wing effect, and
 * launches a MissileTrailingWithTarget at the kart chosen by GetTargetEnemy. The missile's hit
 * callback slows an unshielded target named "Player" and locks its input. End takes back the
 * shield level and lets the equipment fade out. skillObject and missileObject are the state that
 * Begin, the hit callback and End share.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

namespace Jalledex.Skills
{
    /// <summary>
    /// Hides the caster in smog, shields it and launches one homing missile at the nearest racer;
    /// only the player is slowed and stunned on hit.
    /// </summary>
    public class SeventhBrother : Skill
    {
        /// <summary>
        /// These stay null until LoadResource has finished, and Begin uses them without checking.
        /// </summary>
        private GameObject skillPrefab, missilePrefab, missileHitPrefab, jinchanchanEffectPrefab;
        private GameObject roundPrefab, cloudHuntingPrefab;
        /// <summary>
        /// These are the instances of the current cast: End releases skillObject, and the hit
        /// callback hangs its explosion on missileObject.
        /// </summary>
        private GameObject skillObject, missileObject;

        /// <summary>
        /// Loads the six prefabs one at a time, and each load waits for the one before it. The
        /// fields are assigned only after every load has ended.
        /// </summary>
        public override System.Collections.IEnumerator LoadResource()
        {
            var skillHandler = AssetManager.LoadResourceAsync("Skill/jinchanchan/sevenBrotherEffect.preab");
            yield return Scene.Instance.StartCoroutine(skillHandler);
            var effectHandler = AssetManager.LoadResourceAsync("Skill/jinchanchan/Jinchanchan_ziyuan.preab");
            yield return Scene.Instance.StartCoroutine(effectHandler);
            var missileHandler = AssetManager.LoadResourceAsync("Skill/jinchanchan/Jinchanchan_daodan.preab");
            yield return Scene.Instance.StartCoroutine(missileHandler);
            var missileHitHandler = AssetManager.LoadResourceAsync("Skill/jinchanchan/Jinchanchan_zhadan.preab");
            yield return Scene.Instance.StartCoroutine(missileHitHandler);
            var roundHandler = AssetManager.LoadResourceAsync("Skill/jinchanchan/jinchanchanhudun.preab");
            yield return Scene.Instance.StartCoroutine(roundHandler);

            var cloudHuntingHandler = AssetManager.LoadResourceAsync("Skill/jinchanchan/jingchanchanyun.preab");
            yield return Scene.Instance.StartCoroutine(cloudHuntingHandler);


            // The as-cast leaves a field null when the loaded asset is not a GameObject.
            skillPrefab = skillHandler.Asset as GameObject;
            jinchanchanEffectPrefab = effectHandler.Asset as GameObject;
            missilePrefab = missileHandler.Asset as GameObject;
            missileHitPrefab = missileHitHandler.Asset as GameObject;

            roundPrefab = roundHandler.Asset as GameObject;

            cloudHuntingPrefab = cloudHuntingHandler.Asset as GameObject;
        }

        public override void Begin()
        {
            base.Begin();

            // 1. 雾气
            Utility.CreateSmogEffect(kartRole, cloudHuntingPrefab);

            // 2. 护盾
            kartRole.shieldStatus += 1;
            // End subtracts the shield level added above, so each Begin needs exactly one End, or
            // shieldStatus stays raised.
            CreateVertigoTrigger(roundPrefab);

            // 3. 装备
            skillObject = GameObjectPool.Instantiate(skillPrefab, Vector3.zero, Quaternion.identity);
            // With worldPositionStays false, the equipment sits at the kart's origin and moves
            // with it.
            skillObject.transform.SetParent(kartRole.transform, false);

            // 发射导弹
            missileObject = GameObjectPool.Instantiate(missilePrefab, kartRole.gameObject.transform.position + new Vector3(0, 4, 0), Quaternion.identity);
            // With worldPositionStays true, the missile keeps its launch point 4 units above the
            // kart while becoming the kart's child.
            missileObject.transform.SetParent(kartRole.gameObject.transform, true);

            // GetOrAddComponent reuses a tracker already on a pooled missile object instead of
            // adding a second one.
            var missileTracking = Util.GetOrAddComponent<MissileTrailingWithTarget>(missileObject);
            // The target is picked once, at launch, from the karts eligible at that moment. The
            // lambda runs when the missile hits.
            missileTracking.Execute(kartRole, skillUserInfo.missileAddiction.triggerDistance, missileTracking.gameObject.transform.position, GetTargetEnemy(kartRole), () =>
            {
                // The explosion is hung on the missile object, not on the target, and
                // AutoDestroyEffect makes it fade out.
                var hitEffect = GameObjectPool.Instantiate(missileHitPrefab, Vector3.zero, Quaternion.identity);
                hitEffect.AddComponent<AutoDestroyEffect>();
                hitEffect.transform.SetParent(this.missileObject.transform, false);

                // The tracker's targetKart is read at hit time. The check below skips a null
                // target, every kart not named "Player" and any shielded kart, so AI karts only
                // see the explosion.
                var targetObj = missileTracking.targetKart;
                // 只影响玩家
                if (targetObj != null && targetObj.gameObject.name == "Player" && targetObj.shieldStatus <= 0)
                {
                    // DecelerationEffect passes in the effect object. effectTime fills two of its
                    // time arguments.
                    Utility.DecelerationEffect(targetObj, (effectObject) =>
                    {
                        // 播放玩家碰撞音效
                        Utility.PlayAudioEffect(targetObj, "Audio/explode.ogg");
                        // Input stays locked until stunTime seconds from the hit.
                        targetObj.lockPlayerInputTime = Time.time + skillUserInfo.stunTime;
                        // Reuses the Scorpion fire prefab as the slowdown visual, so Scorpion's
                        // resources must be loaded first.
                        effectObject.Execute(skillUserInfo.slowDown, skillUserInfo.effectTime, skillUserInfo.effectTime, Scorpion.firePrefab);
                    });
                }
            });

            // 翅膀特效
            var jinchanchanEffectObj = GameObjectPool.Instantiate(jinchanchanEffectPrefab, Vector3.zero, Quaternion.identity);
            // The wing effect follows the kart and fades out on its own, so End does not need to
            // track it.
            jinchanchanEffectObj.transform.SetParent(kartRole.transform, false);
            jinchanchanEffectObj.AddComponent<AutoDestroyEffect>();

            Utility.PlayAudioEffect(kartRole, "Audio/jinchanbankSkill.ogg");
        }







        /// <summary>
        /// Leaves out the caster, karts with a nonzero finishedTime and shielded karts. For
        /// example, with A as the caster, B finished, C at shieldStatus 1 and D racing, only D is a
        /// candidate, so D is returned.
        /// </summary>
        private KartRole GetTargetEnemy(KartRole kartRole)
        {
            // This method builds a new list on each call.
            var positionNodeList = new List<PositionNode>();
            var list = Scene.Instance.kartRoleList;
            for (int i = list.Count - 1; i >= 0; i--)
            {
                var kart = list[i];
                if (kart == kartRole) { continue; }
                if (kart.finishedTime != 0 || kart.shieldStatus > 0) { continue; }
                positionNodeList.Add(new PositionNode(kart.gameObject));
            }
            // Targets the racer closest to the caster's position by circuit distance.
            return CircleRacingStrategy(positionNodeList, kartRole.gameObject.transform.position);
        }

        /// <summary>
        /// Sorts the list in place, nearest first, and returns the head. List.Sort is not stable,
        /// so karts at equal distance come back in no fixed order.
        /// </summary>
        private KartRole CircleRacingStrategy(List<PositionNode> kartRoleList, Vector3 missilePos)
        {
            kartRoleList.Sort((PositionNode kart1, PositionNode kart2) =>
            {
                // 这里没有判断谁在前瞻点之前,之后; 目前前瞻点在玩家前面500左右
                var xDis = MissileEffect.CircuitDistance(kart1.position, missilePos);
                var yDis = MissileEffect.CircuitDistance(kart2.position, missilePos);
                return xDis.CompareTo(yDis);
            });

            // No target when every other kart has finished or is shielded.
            return kartRoleList.Count > 0 ? kartRoleList[0].kartRole : null;
        }

        public override void End()
        {
            base.End();

            // Gives back the extra shield of Begin; the equipment fades out.
            kartRole.shieldStatus -= 1;
            if (skillObject != null)
            {
                // AutoDestroyEffect lets the equipment fade out instead of vanishing at once.
                // Clearing the field stops a second End from adding it again.
                skillObject.AddComponent<AutoDestroyEffect>();
                skillObject = null;
            }
        }
    }
}
