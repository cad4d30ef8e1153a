/*
 * Scorpion's cast picks its targets once, in Begin. It collects every other kart whose
 * finishedTime is zero and sorts them by circuit distance from the caster. It then starts three
 * delayed launch coroutines on Scene.Instance that cycle through that list, and puts a warning
 * effect on each of the rider's hands. Each missile reports back through OnMissileCallback, which
 * damages an unshielded target and attaches the hit effect. LoadResource must complete before
 * Begin, because the prefab fields are only assigned after all four loads finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

namespace Jalledex.Skills
{
    /// <summary>
    /// Fires three missiles at the nearest racers still running, spaced 0.4 seconds apart.
    /// </summary>
    public class Scorpion : Skill
    {
        /// <summary>
        /// Static, so one loaded prefab is shared by every Scorpion instance; it is visible outside
        /// the class because it is internal.
        /// </summary>
        internal static GameObject firePrefab;
        private static GameObject hitPrefab, warningPrefab;
        private GameObject roundPrefab;

        public override System.Collections.IEnumerator LoadResource()
        {
            var fireLoadHandler = AssetManager.LoadResourceAsync("Skill/xiezijing/Xiezijing_gongjihuoqiu.preab");
            yield return Scene.Instance.StartCoroutine(fireLoadHandler);
            var hitLoadHandler = AssetManager.LoadResourceAsync("Skill/xiezijing/xiezijing_baozha.preab");
            yield return Scene.Instance.StartCoroutine(hitLoadHandler);
            var warningLoadHandler = AssetManager.LoadResourceAsync("Skill/xiezijing/Xiezijing_shenshangjuhuo.preab");
            yield return Scene.Instance.StartCoroutine(warningLoadHandler);

            var roundLoadHandler = AssetManager.LoadResourceAsync("Skill/xiezijing/xiezijinghudun.preab");
            yield return Scene.Instance.StartCoroutine(roundLoadHandler);

            // Each loaded asset is cast with as, so a load that is not a GameObject leaves the
            // field null.
            firePrefab = fireLoadHandler.Asset as GameObject;
            hitPrefab = hitLoadHandler.Asset as GameObject;
            warningPrefab = warningLoadHandler.Asset as GameObject;

            roundPrefab = roundLoadHandler.Asset as GameObject;
        }

        /// <summary>
        /// Reused across casts; Begin clears it first so targets from an earlier cast never leak
        /// into this one.
        /// </summary>
        List<KartRole> kartRoleList = new List<KartRole>();
        public override void Begin()
        {
            base.Begin();

            kartRoleList.Clear();

            // 1. 寻找前方的玩家
            for (int i = Scene.Instance.kartRoleList.Count - 1; i >= 0; i--)
            {
                var kart = Scene.Instance.kartRoleList[i];
                if (kart == kartRole) { continue; }
                // Racers who have finished are not targeted.
                if (kart.finishedTime != 0) { continue; }
                kartRoleList.Add(kart);
            }
            // With zero or one entry the order cannot change, so the sort is skipped.
            if (kartRoleList.Count > 1)
            {
                kartRoleList.Sort((x, y) =>
                {
                    // 这里没有判断谁在前瞻点之前,之后; 目前前瞻点在玩家前面500左右
                    var xDis = MissileEffect.CircuitDistance(x.racingDistance, this.kartRole.racingDistance);
                    var yDis = MissileEffect.CircuitDistance(y.racingDistance, this.kartRole.racingDistance);
                    return xDis.CompareTo(yDis);
                });
            }

            // 2. 逐个发射导弹
            if (kartRoleList.Count > 0)
            {
                // Always three missiles; with fewer targets the index wraps, e.g. two targets get
                // hit as A, B, A.
                for (int index = 0; index < 3; index++)
                {
                    var target = kartRoleList[index % kartRoleList.Count];
                    // Delays are 0.9, 1.3 and 1.7 seconds.
                    Scene.Instance.StartCoroutine(PrepareEmission(target, (index + 1) * 0.4f + 0.5f));
                }
            }

            // 3. 双手护盾
            var fingers = new Transform[] {
                Util.GetChildRecursion( kartRole.rider.transform, "Bip01 L Finger1"),
                Util.GetChildRecursion( kartRole.rider.transform, "Bip01 R Finger1"),
            };
            // One effect per hand bone, parented without keeping world position so it sits on the
            // finger and follows it.
            for (int i = 0; i < fingers.Length; i++)
            {
                GameObject warningEffect = GameObject.Instantiate(warningPrefab, Vector3.zero, Quaternion.identity);
                warningEffect.transform.SetParent(fingers[i], false);
                warningEffect.AddComponent<AutoDestroyEffect>();
            }

            CreateVertigoTrigger(roundPrefab);
        }

        /// <summary>
        /// The target was fixed at Begin, so nothing here re-checks whether it has finished the
        /// race during the delay.
        /// </summary>
        private IEnumerator PrepareEmission(KartRole target, float prepareTime)
        {
            yield return new WaitForSeconds(prepareTime);
            EmissionMissile(target);
        }




        private void EmissionMissile(KartRole target)
        {
            if (this.kartRole.IsPlayer)
            {
                Utility.PlayAudioEffect(this.kartRole, "Audio/scorpionSkillFire.ogg");
            }

            var fireObject = GameObjectPool.Instantiate(firePrefab, Vector3.zero, Quaternion.identity);
            // Reuses a MissileTracking already on a pooled object instead of stacking a second
            // one.
            var missileTracking = Util.GetOrAddComponent<MissileTracking>(fireObject);

            // Launched 2.5 units above the caster.
            missileTracking.Execute(null, kartRole, kartRole.gameObject.transform.position + new Vector3(0, 2.5f, 0), kartRole.racingDistance, 60, 20, target, OnMissileCallback);
        }

        /// <summary>
        /// The kartRole parameter hides the skill's own field, so the ModifyHealth source below is
        /// whatever the missile passes back.
        /// </summary>
        private void OnMissileCallback(KartRole kartRole, Transform transform, bool complete)
        {
            // Damage only applies when the missile reached its target.
            if (complete == false || transform == null) { return; }
            // The target is read from the reported transform, not from the kart chosen at launch.
            var target = transform.GetComponent<KartRole>();
            // Shielded targets take no damage and get no hit effect.
            if (transform != null && target.shieldStatus <= 0)
            {
                if (target == Scene.Instance.player)
                {
                    Utility.PlayAudioEffect(target, "Audio/explode.ogg");
                }

                // hpModify is applied once per missile that lands, so a target picked twice by the
                // wrap-around is hit twice.
                target.ModifyHealth(kartRole, this.skillUserInfo.hpModify);

                // Parented to the struck transform so the explosion follows the kart and removes
                // itself via AutoDestroyEffect.
                var effect = GameObjectPool.Instantiate(hitPrefab, Vector3.zero, Quaternion.identity);
                effect.AddComponent<AutoDestroyEffect>();
                effect.transform.SetParent(transform, false);
            }
        }
    }
}
