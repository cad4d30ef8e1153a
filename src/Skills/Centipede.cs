/*
 * Poison skill: Begin plays a charge effect at the rider's FirePoint and, 0.6 s later, spawns a
 * poison cloud on the track just ahead of the caster. Any other unshielded kart touching the cloud
 * gets one PoisonEffect that slows it and applies the skill's health change once per second until
 * effectTime runs out. End only marks the cloud for automatic removal. effectHitPrefab is static
 * so the nested PoisonEffect can reach it.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

namespace Jalledex.Skills
{
    // 五毒
    public class Centipede : Skill
    {
        // 毒雾
        private static GameObject effectHitPrefab;
        // 子弹
        private GameObject effectPrefab;
        // 准备动画
        private GameObject preparePrefab;
        // 五毒护盾
        private GameObject roundPrefab;

        public override IEnumerator LoadResource()
        {
            var loadHandler = AssetManager.LoadResourceAsync("Skill/wugongjing/wugongjing_duwu.preab");
            yield return Scene.Instance.StartCoroutine(loadHandler);
            var loadHandler2 = AssetManager.LoadResourceAsync("Skill/wugongjing/wugongpendu.preab");
            yield return Scene.Instance.StartCoroutine(loadHandler2);
            var loadHandler3 = AssetManager.LoadResourceAsync("Skill/wugongjing/Tongyong_shenshangduwu.preab");
            yield return Scene.Instance.StartCoroutine(loadHandler3);
            var loadHandler4 = AssetManager.LoadResourceAsync("Skill/wugongjing/wugongjingduwuhudun.preab");
            yield return Scene.Instance.StartCoroutine(loadHandler4);

            effectPrefab = loadHandler.Asset as GameObject;
            preparePrefab = loadHandler2.Asset as GameObject;
            effectHitPrefab = loadHandler3.Asset as GameObject;
            roundPrefab = loadHandler4.Asset as GameObject;
        }

        private Transform bindPoint;
        public override void Begin()
        {
            base.Begin();
            if (bindPoint == null)
            {
                bindPoint = Util.GetChildRecursion(kartRole.rider.transform, "FirePoint");
            }
            var prepareEffect = GameObjectPool.Instantiate(preparePrefab, Vector3.zero, Quaternion.identity);
            prepareEffect.AddComponent<AutoDestroyEffect>();
            prepareEffect.transform.SetParent(bindPoint, false);


            // The cloud appears 0.6 s after Begin, and effectObject is assigned only then.
            Scene.Instance.StartCoroutine(PrepareFire(0.6f));

            CreateVertigoTrigger(roundPrefab);
        }

        private IEnumerator PrepareFire(float prepareTime)
        {
            yield return new WaitForSeconds(prepareTime);

            // 发射子弹
            var wayPoint = Singleton<WaypointPathFinding>.Instance.GetSmoothPoint(kartRole.racingDistance + 10);
            this.effectObject = GameObjectPool.Instantiate(effectPrefab, wayPoint, kartRole.transform.rotation);
            // GetOrAdd covers pooled clouds that already carry a PoisonTrigger; source and skill
            // info are overwritten on every spawn, so data from an earlier cast does not linger.
            var poisonTrigger = Util.GetOrAddComponent<PoisonTrigger>(this.effectObject);
            poisonTrigger.sourceRole = kartRole;
            poisonTrigger.skillInfo = this.skillUserInfo;
        }


        private GameObject effectObject;
        public override void End()
        {
            base.End();

            effectObject.AddComponent<AutoDestroyEffect>();
        }

        class PoisonTrigger : MonoBehaviour
        {
            public KartRole sourceRole { get; set; }

            public SkillUserInfo skillInfo { get; set; }

            private void OnTriggerEnter(Collider collider)
            {
                var kartRole = Utility.GetKartComponent<KartRole>(collider);
                // Shields are checked only on entry, so a shield raised later does not cut short
                // poison already applied.
                if (kartRole == null || kartRole == sourceRole || kartRole.shieldStatus > 0) { return; }

                var effect = kartRole.gameObject.GetComponent<PoisonEffect>();
                // A kart already poisoned is left alone, so touching the cloud again neither
                // stacks the poison nor restarts its timer.
                if (effect == null)
                {
                    effect = kartRole.gameObject.AddComponent<PoisonEffect>();
                    effect.skillInfo = this.skillInfo;
                    effect.kartRole = kartRole;
                    effect.sourceRole = sourceRole;
                    effect.Execute();
                }
            }
        }

        class PoisonEffect : MonoBehaviour
        {
            public SkillUserInfo skillInfo { get; set; }

            public KartRole sourceRole { get; set; }

            public KartRole kartRole { get; set; }

            private DecelerationEffect decelerationEffect;
            private float startTime;
            private float delayTime;

            public void Execute()
            {
                delayTime = 0;
                startTime = Time.time;
                decelerationEffect = kartRole.gameObject.AddComponent<DecelerationEffect>();
                // The slow gets an unlimited duration and ends only when OnDestroy removes the
                // DecelerationEffect.
                decelerationEffect.Execute(skillInfo.slowDown, 0, float.MaxValue, effectHitPrefab);
            }

            private void OnDestroy()
            {
                if (decelerationEffect != null)
                {
                    DestroyObject(decelerationEffect);
                }

            }

            private void Update()
            {
                // DestroyObject is deferred to the end of the frame, so the tick below can still
                // apply in the frame the poison expires.
                if (Time.time - startTime > skillInfo.effectTime)
                {
                    DestroyObject(this);
                }

                // Subtracting 1 instead of zeroing keeps the remainder, so ticks stay one second
                // apart: frames of 0.4 s give 0.4, 0.8, 1.2 (a tick), then 0.2.
                delayTime += Time.deltaTime;
                if (delayTime >= 1)
                {
                    kartRole.ModifyHealth(sourceRole, skillInfo.hpModify);
                    delayTime--;
                }
            }


        }

    }
}
