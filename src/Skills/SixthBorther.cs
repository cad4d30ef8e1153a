/*
 * Carries out the SixthBorther skill with the same flow as SeventhBrother: LoadResource fills the
 * prefab fields, and Begin adds smog, one shield level, a vertigo trigger, the equipment and the
 * wing effect. Begin then launches a homing missile at the nearest kart that has not finished and
 * has no shield. On the hit, an unshielded target named "Player" hears an explosion and its health
 * changes by the level's hpModify. End takes back the shield level and lets the equipment fade
 * out. Unlike SeventhBrother, it uses a different equipment prefab, its missile changes health
 * instead of slowing, and it reuses a field list across casts.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Jalledex.Skills
{
    // 炸弹
    public class SixthBorther : Skill
    {
        /// <summary>
        /// These stay null until LoadResource has finished, and Begin uses them without checking.
        /// </summary>
        private GameObject skillPrefab, missilePrefab, missileHitPrefab, jinchanchanEffectPrefab;
        private GameObject roundPrefab, cloudHuntingPrefab;
        private GameObject skillObject, missileObject;

        /// <summary>
        /// Loads the prefabs one at a time, and each load waits for the coroutine before it.
        /// </summary>
        public override System.Collections.IEnumerator LoadResource()
        {
            var skillHandler = AssetManager.LoadResourceAsync("Skill/jinchanchan/Jinchanchan_jiequan.preab");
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

            // The fields are assigned only after every load has ended, and a field is left null
            // when its asset is not a GameObject.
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
            // End subtracts the shield level added above, so each Begin must be matched by exactly
            // one End.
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

            var missileTracking = Util.GetOrAddComponent<MissileTrailingWithTarget>(missileObject);
            // The target is picked once, at launch. The lambda runs when the missile hits.
            missileTracking.Execute(kartRole, skillUserInfo.missileAddiction.triggerDistance, missileTracking.gameObject.transform.position, GetTargetEnemy(kartRole), () =>
            {
                var hitEffect = GameObjectPool.Instantiate(missileHitPrefab, Vector3.zero, Quaternion.identity);
                hitEffect.AddComponent<AutoDestroyEffect>();
                // The hit effect is parented to the target before the null check below, so a
                // missing target fails here.
                hitEffect.transform.SetParent(missileTracking.targetKart.transform, false);
                // Only the player kart takes damage or hears the sound, and only when it has no
                // shield.
                var targetObj = missileTracking.targetKart;
                // 只影响玩家
                if (targetObj != null && targetObj.gameObject.name == "Player" && targetObj.shieldStatus <= 0)
                {
                    // 播放玩家碰撞音效
                    Utility.PlayAudioEffect(targetObj, "Audio/explode.ogg");
                    // The caster is passed as the source of the health change.
                    targetObj.ModifyHealth(kartRole, skillUserInfo.hpModify);
                }
            });


            // 翅膀特效
            var jinchanchanEffectObj = GameObjectPool.Instantiate(jinchanchanEffectPrefab, Vector3.zero, Quaternion.identity);
            jinchanchanEffectObj.transform.SetParent(kartRole.transform, false);
            jinchanchanEffectObj.AddComponent<AutoDestroyEffect>();

            Utility.PlayAudioEffect(kartRole, "Audio/jinchanbankSkill.ogg");
        }

        /// <summary>
        /// Reused between casts and cleared at the start of each target search.
        /// </summary>
        List<PositionNode> kartRoleList = new List<PositionNode>();

        /// <summary>
        /// Leaves out the caster, karts with a nonzero finishedTime and shielded karts.
        /// </summary>
        private KartRole GetTargetEnemy(KartRole kartRole)
        {
            kartRoleList.Clear();
            var list = Scene.Instance.kartRoleList;
            // The list is walked from its end, and the order of collection does not matter because
            // the list is sorted afterwards.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                var kart = list[i];
                if (kart == kartRole) { continue; }
                if (kart.finishedTime != 0 || kart.shieldStatus > 0) { continue; }
                kartRoleList.Add(new PositionNode(kart.gameObject));
            }

            // Distance is measured from the caster's position at launch.
            return CircleRacingStrategy(kartRoleList, kartRole.gameObject.transform.position);
        }

        /// <summary>
        /// Sorts in place by circuit distance and returns the nearest kart. List.Sort is not
        /// stable, so equal distances have no fixed order.
        /// </summary>
        private KartRole CircleRacingStrategy(List<PositionNode> kartRoleList, Vector3 missilePos)
        {
            kartRoleList.Sort((kart1, kart2) =>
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
                // AutoDestroyEffect lets the equipment fade out. Clearing the field stops a later
                // End from adding the component again.
                skillObject.AddComponent<AutoDestroyEffect>();
                skillObject = null;
            }
        }

    }
}
