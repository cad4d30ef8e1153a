/*
 * Transformation skill: Begin hides the kart body's children and shows an effect model in their
 * place, shields the kart, adds the static drift, acceleration and air-force boosts to the car
 * controller, forces AI steering on a kart with a PlayerController, and starts a gold magnet. End
 * reverses each of these, leaves the skill effect in the world to finish on its own, and plays
 * smoke at the body.
 */
using UnityEngine;
using DG.Tweening;

namespace Jalledex.Skills
{
    public class GreatGrandfather : Skill
    {
        private GameObject bodyEffectPrefab, skillPrefab, smogPrefab, roundPrefab;
        private GameObject bodyEffect, skillEffect;

        // 金牦牛磁力范围
        private GoldMagnetEffect goldMagnetEffect;

        private PlayerController playerController;

        /// <summary>
        /// End subtracts whatever these hold at that moment, so changing them while the skill runs
        /// leaves the controller off by the difference.
        /// </summary>
        public static float DriftAngle = 99999f;
        public static float AirForce = 500f;
        public static float AccelSpeed = 100f;

        public override System.Collections.IEnumerator LoadResource()
        {
            var loadHandler = AssetManager.LoadResourceAsync("Skill/Laoyeye/yeye_skill.preab");
            yield return Scene.Instance.StartCoroutine(loadHandler);
            var loadHandler2 = AssetManager.LoadResourceAsync("Skill/Laoyeye/Laoyeye_fenghuan.preab");
            yield return Scene.Instance.StartCoroutine(loadHandler2);
            var loadHandler3 = AssetManager.LoadResourceAsync("Skill/Laoyeye/yanwu.preab");
            yield return Scene.Instance.StartCoroutine(loadHandler3);
            var loadHandler4 = AssetManager.LoadResourceAsync("Skill/Laoyeye/jinyeyehudun.preab");
            yield return Scene.Instance.StartCoroutine(loadHandler4);

            bodyEffectPrefab = loadHandler.Asset as GameObject;
            skillPrefab = loadHandler2.Asset as GameObject;
            smogPrefab = loadHandler3.Asset as GameObject;
            roundPrefab = loadHandler4.Asset as GameObject;
        }

        public override void Begin()
        {
            base.Begin();

            // bodyEffect is the root: the smog and skill effects are parented under it and move
            // with it.
            bodyEffect = GameObjectPool.Instantiate(bodyEffectPrefab, Vector3.zero, Quaternion.identity);
            var smogEffect = GameObjectPool.Instantiate(smogPrefab, Vector3.zero, Quaternion.identity);
            smogEffect.AddComponent<AutoDestroyEffect>();
            smogEffect.transform.SetParent(bodyEffect.transform, false);

            skillEffect = GameObjectPool.Instantiate(skillPrefab, Vector3.zero, Quaternion.identity);
            skillEffect.transform.SetParent(bodyEffect.transform, false);

            kartRole.shieldStatus += 1;
            kartRole.carController.startDriftAngle += DriftAngle;
            kartRole.carController.accelSpeed += AccelSpeed;
            kartRole.carController.airForce += AirForce;
            kartRole.carController.UseVisualVelForward = true;


            var body = kartRole.carController.bodyTransform;
            // The body's children are hidden before bodyEffect is attached, so this loop does not
            // deactivate the new effect too.
            ActiveBodyChilds(body, false);


            bodyEffect.transform.SetParent(body, false);

            playerController = kartRole.GetComponent<PlayerController>();
            if (playerController != null)
            {
                // Set for the skill's duration so the kart steers itself while transformed; End
                // clears it.
                playerController.forceAIControl = true;
            }

            goldMagnetEffect = Utility.CreateGoldMagnetEffect(kartRole);
            CreateVertigoTrigger(roundPrefab);
        }

        public override void End()
        {
            base.End();

            kartRole.shieldStatus -= 1;
            kartRole.carController.startDriftAngle -= DriftAngle;
            kartRole.carController.accelSpeed -= AccelSpeed;
            kartRole.carController.airForce -= AirForce;
            kartRole.carController.UseVisualVelForward = false;
            // Detached before bodyEffect goes back to the pool, so it outlives that object and
            // ends through AutoDestroyEffect.
            skillEffect.transform.SetParent(null, false);
            skillEffect.AddComponent<AutoDestroyEffect>();

            GameObjectPool.DestroyObject(bodyEffect);
            ActiveBodyChilds(kartRole.carController.bodyTransform, true);
            goldMagnetEffect.Finished();

            if (playerController != null)
            {
                playerController.forceAIControl = false;
            }



            var smogEffect = GameObjectPool.Instantiate(smogPrefab, Vector3.zero, Quaternion.identity);
            smogEffect.AddComponent<AutoDestroyEffect>();
            // Created after the children are re-enabled and parented to the body, so it plays over
            // the restored kart.
            smogEffect.transform.SetParent(kartRole.carController.bodyTransform, false);

        }

        void ActiveBodyChilds(Transform body, bool active)
        {
            for (int i = 0; i < body.childCount; i++)
            {
                var child = body.GetChild(i);
                child.gameObject.SetActive(active);
            }
        }
    }
}
