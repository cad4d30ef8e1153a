/*
 * Carries out the Snake skill. Begin collects the other karts that have not finished and have no
 * shield, sorts them by circuit distance from the caster's racingDistance, and after one second
 * fires a SnakeMissile at the nearest. Each hit calls OnMissileCallback, which fires at the next
 * kart in the sorted list with no delay, as long as another listed kart is level with or ahead of
 * the hit one within triggerDistance. kartRoleList and processIndex are the state that Begin and
 * these callbacks share. Begin also places warning effects on both of the rider's hands and
 * creates a vertigo trigger.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

namespace Jalledex.Skills
{
    /// <summary>
    /// Fires one missile at the nearest racer, then chains to the next one in the sorted list after
    /// each hit.
    /// </summary>
    public class Snake : Skill
    {
        /// <summary>
        /// Because these are static, prefabs loaded by one Snake instance are shared by every
        /// instance.
        /// </summary>
        private static GameObject firePrefab, hitPrefab, warningPrefab;
        private GameObject roundPrefab;

        /// <summary>
        /// Loads the four prefabs one at a time, and only assigns them once all have loaded.
        /// </summary>
        public override System.Collections.IEnumerator LoadResource()
        {
            var fireHandler = AssetManager.LoadResourceAsync("Skill/dashejing/Dashejing_duanbei.preab");
            yield return Scene.Instance.StartCoroutine(fireHandler);
            var hitHandler = AssetManager.LoadResourceAsync("Skill/dashejing/Dashejing_zhadan.preab");
            yield return Scene.Instance.StartCoroutine(hitHandler);
            var warningHandler = AssetManager.LoadResourceAsync("Skill/dashejing/Dashejing_shangdan.preab");
            yield return Scene.Instance.StartCoroutine(warningHandler);

            var roundHandler = AssetManager.LoadResourceAsync("Skill/dashejing/dashejinghudun.preab");
            yield return Scene.Instance.StartCoroutine(roundHandler);

            firePrefab = fireHandler.Asset as GameObject;
            hitPrefab = hitHandler.Asset as GameObject;
            warningPrefab = warningHandler.Asset as GameObject;

            roundPrefab = roundHandler.Asset as GameObject;
        }

        /// <summary>
        /// Begin clears and refills this list, nearest kart first. OnMissileCallback reads it to
        /// pick each next target.
        /// </summary>
        List<KartRole> kartRoleList = new List<KartRole>();
        public override void Begin()
        {
            base.Begin();

            kartRoleList.Clear();
            // Index 0 is the first kart fired at.
            processIndex = 0;
            // 1. 收集玩家前方的玩家
            for (int i = Scene.Instance.kartRoleList.Count - 1; i >= 0; i--)
            {
                var kart = Scene.Instance.kartRoleList[i];
                if (kart == kartRole) { continue; }
                if (kart.finishedTime != 0 || kart.shieldStatus > 0) { continue; }
                kartRoleList.Add(kart);
            }

            // Sorted nearest first.
            kartRoleList.Sort((x, y) =>
            {
                // 这里没有判断谁在前瞻点之前,之后; 目前前瞻点在玩家前面500左右
                var xDis = MissileEffect.CircuitDistance(x.racingDistance, this.kartRole.racingDistance);
                // Distance is measured between racingDistance values, not between world positions
                // as in SeventhBrother.
                var yDis = MissileEffect.CircuitDistance(y.racingDistance, this.kartRole.racingDistance);
                // The sort is ascending, so the kart with the smallest circuit distance comes
                // first.
                return xDis.CompareTo(yDis);
            });

            // 2. 发射炮弹
            if (kartRoleList.Count > 0)
                Scene.Instance.StartCoroutine(PrepareEmission(kartRoleList[0], 1f));

            // 3. 双手护盾
            var fingers = new Transform[] {
                Util.GetChildRecursion( kartRole.rider.transform, "Bip01 L Finger1"),
                Util.GetChildRecursion( kartRole.rider.transform, "Bip01 R Finger1"),
            };
            // Each finger bone of the rider gets a warning effect, which fades out through
            // AutoDestroyEffect.
            for (int i = 0; i < fingers.Length; i++)
            {
                GameObject warningEffect = GameObject.Instantiate(warningPrefab, Vector3.zero, Quaternion.identity);
                warningEffect.transform.SetParent(fingers[i], false);
                warningEffect.AddComponent<AutoDestroyEffect>();
            }

            // Unlike SeventhBrother and SixthBorther, this skill adds no shield level before
            // creating the trigger.
            CreateVertigoTrigger(roundPrefab);
        }

        /// <summary>
        /// Begin waits 1 second before the first shot, and chained shots pass 0.
        /// </summary>
        private IEnumerator PrepareEmission(KartRole target, float prepareTime)
        {
            yield return new WaitForSeconds(prepareTime);
            // The target is not checked again here. SnakeMissile ends with no hit when the target
            // is gone or out of the race.
            EmissionMissile(target);
        }

        private void EmissionMissile(KartRole target)
        {
            var obj = GameObject.Instantiate(firePrefab, Vector3.zero, Quaternion.identity);
            // The missile is placed 2 units above the caster.
            obj.transform.position = kartRole.gameObject.transform.position + new Vector3(0, 2, 0);
            var missile = Util.GetOrAddComponent<SnakeMissile>(obj);
            // sourceRole lets SnakeMissile read the caster's hpModify at the moment of the hit.
            missile.sourceRole = kartRole;

            Vector3 dir;
            // 朝向目标
            dir = target.transform.position - this.kartRole.transform.position;
            // Horizontal direction only, scaled to length 200.
            dir.y = 0;
            // For example, a target 30 ahead and 40 to the side gives (30,0,40), which normalizes
            // to (0.6,0,0.8) and scales to (120,0,160), a speed of 200.
            dir = dir.normalized;
            dir *= 200;

            // OnMissileCallback receives the kart that was hit.
            missile.Execute(target, dir, OnMissileCallback);
        }

        /// <summary>
        /// The parameter hides the kartRole field, so inside this method kartRole is the kart just
        /// hit, not the caster. For example, with a hit at racingDistance 100 and triggerDistance
        /// 30, a listed kart at 120 continues the chain, but one at 140 or at 90 does not.
        /// </summary>
        private void OnMissileCallback(KartRole kartRole)
        {
            var lastMissile = true;
            foreach (var kart in this.kartRoleList)
            {
                // Another racer level with or ahead of the one just hit, within triggerDistance,
                // keeps the chain going.
                if (kart != kartRole && kart.racingDistance >= kartRole.racingDistance && kartRole.racingDistance + skillUserInfo.missileAddiction.triggerDistance >= kart.racingDistance)
                {
                    lastMissile = false;
                    break;
                }
            }

            // The next shot goes to the next index in sorted order, which need not be the kart
            // that passed the check above. The chain stops at the end of the list.
            if (lastMissile == false && processIndex + 1 < kartRoleList.Count)
            {
                Scene.Instance.StartCoroutine(PrepareEmission(kartRoleList[++processIndex], 0));
            }
        }

        /// <summary>
        /// This is the index in kartRoleList of the kart most recently fired at.
        /// </summary>
        int processIndex = 0;
    }
}
