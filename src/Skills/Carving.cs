/*
 * Lightning skill: Begin shows a charge effect at the rider's FirePoint and attaches a large
 * trigger sphere to the kart. Each other kart entering the sphere gets a warning effect, then one
 * second later a hit effect and, unless shielded, a spin and a health change. End removes the
 * charge effect and the trigger object, which also stops any attack still in its warning wait. The
 * prefabs are static, so the nested ThunderArea can reach them and every instance shares one
 * loaded copy; LoadResource must finish before Begin runs.
 */
using UnityEngine;

namespace Jalledex.Skills
{
    public class Carving : Skill
    {
        // 雷电蓄气,雷电预警,雷电命中,金翅雕护盾
        private static GameObject preparePrefab, warningPrefab, hitPrefab, roundPrefab;

        public override System.Collections.IEnumerator LoadResource()
        {
            var loadHandler = AssetManager.LoadResourceAsync("Skill/Jincidiao/Jincidiao_leidian.preab");
            // Each load is awaited in turn through the scene's coroutine runner, and the prefab
            // fields are assigned only after all four have finished.
            yield return Scene.Instance.StartCoroutine(loadHandler);
            var loadHandler2 = AssetManager.LoadResourceAsync("Skill/Jincidiao/Jincidiao_yujing.preab");
            yield return Scene.Instance.StartCoroutine(loadHandler2);
            var loadHandler3 = AssetManager.LoadResourceAsync("Skill/Jincidiao/Jincidiao_leidianxuqi.preab");
            yield return Scene.Instance.StartCoroutine(loadHandler3);
            var loadHandler4 = AssetManager.LoadResourceAsync("Skill/Jincidiao/jincidiaohudun.preab");
            yield return Scene.Instance.StartCoroutine(loadHandler4);

            hitPrefab = loadHandler.Asset as GameObject;
            warningPrefab = loadHandler2.Asset as GameObject;
            preparePrefab = loadHandler3.Asset as GameObject;
            roundPrefab = loadHandler4.Asset as GameObject;
        }

        private GameObject prepareEffect;
        private Transform bindPoint;

        public override void Begin()
        {
            base.Begin();
            if (bindPoint == null)
            {
                // Looked up once and cached for later casts by this instance.
                bindPoint = Util.GetChildRecursion(kartRole.rider.transform, "FirePoint");
            }
            prepareEffect = GameObjectPool.Instantiate(preparePrefab, Vector3.zero, Quaternion.identity);
            // Passing false keeps the zero position as a local offset, so the effect sits exactly
            // on the FirePoint.
            prepareEffect.transform.SetParent(bindPoint, false);
            // Forces the effect upright in world space whatever the FirePoint's rotation.
            prepareEffect.transform.up = Vector3.up;

            var go = new GameObject("ThunderArea");
            go.transform.SetParent(kartRole.transform, false);
            go.layer = Layer.Weapon;
            thunderArea = go.AddComponent<ThunderArea>();
            thunderArea.sourceRole = kartRole;
            thunderArea.skillInfo = skillUserInfo;

            CreateVertigoTrigger(roundPrefab);
        }

        private ThunderArea thunderArea;

        public override void End()
        {
            base.End();
            GameObjectPool.DestroyObject(prepareEffect);
            // Destroying the object also stops the Attack coroutines running on ThunderArea, so a
            // target still in its one-second warning is never hit.
            Object.DestroyObject(thunderArea.gameObject);
        }

        private class ThunderArea : MonoBehaviour
        {
            private SphereCollider sphereCollider;

            private void Awake()
            {
                sphereCollider = gameObject.AddComponent<SphereCollider>();
                sphereCollider.isTrigger = true;
                // A trigger of radius 400 around the caster; OnTriggerEnter below fires for each
                // kart that enters it.
                sphereCollider.radius = 400;
            }

            private void OnDisable()
            {
                DestroyObject(sphereCollider);
            }


            public KartRole sourceRole { get; set; }

            public SkillUserInfo skillInfo { get; set; }

            private void OnTriggerEnter(Collider collider)
            {
                var kartRole = Utility.GetKartComponent<KartRole>(collider);
                if (kartRole == null || kartRole == sourceRole) { return; }

                // Each entry starts its own attack, so a kart that leaves and re-enters the sphere
                // is struck again.
                StartCoroutine(Attack(kartRole));
            }

            private System.Collections.IEnumerator Attack(KartRole kartRole)
            {
                var warningEffect = GameObjectPool.Instantiate(warningPrefab, Vector3.zero, Quaternion.identity);
                warningEffect.AddComponent<AutoDestroyEffect>();
                warningEffect.transform.SetParent(kartRole.transform, false);

                yield return new WaitForSeconds(1f);

                var hitEffect = GameObjectPool.Instantiate(hitPrefab, Vector3.zero, Quaternion.identity);
                hitEffect.AddComponent<AutoDestroyEffect>();
                hitEffect.transform.SetParent(kartRole.transform, false);


                // The shield is read at hit time, after the one-second wait, so a shield raised
                // during the warning still blocks the spin and health change; shieldStatus is a
                // counter raised by skills such as EldestBrother.
                if (kartRole.shieldStatus <= 0)
                {
                    var circling = kartRole.gameObject.AddComponent<CirclingEffect>();
                    circling.RotateTime = skillInfo.effectTime;
                    kartRole.ModifyHealth(sourceRole, skillInfo.hpModify);
                }

                // 音效
                if (kartRole.IsPlayer)
                {
                    Utility.PlayAudioEffect(kartRole, "Audio/carvingSkillHit.ogg");
                }

            }
        }

    }
}
