/*
 * Shield skill with the same healing ending as EldestBrother, reusing that skill's healing prefab
 * path, plus a gold magnet for its duration. Begin raises the shieldStatus counter, starts the
 * magnet and creates the vertigo trigger; End lowers the counter, heals the kart by hpModify with
 * itself as source, finishes the magnet and shows the cure effect, with a sound for the player.
 */
using UnityEngine;
using DG.Tweening;

namespace Jalledex.Skills
{
    public class Pangolins : Skill
    {


        // 治疗,穿山甲护盾
        private GameObject curePrefab, roundPrefab;

        // 金牦牛磁力范围
        private GoldMagnetEffect goldMagnetEffect;

        public override System.Collections.IEnumerator LoadResource()
        {
            var loadHandler1 = AssetManager.LoadResourceAsync("Skill/Dawa1/Dawa_zhiliao.preab");
            yield return Scene.Instance.StartCoroutine(loadHandler1);
            var loadHandler2 = AssetManager.LoadResourceAsync("Skill/Chuanshanjia/chuanshanjiahudun.preab");
            yield return Scene.Instance.StartCoroutine(loadHandler2);

            curePrefab = loadHandler1.Asset as GameObject;
            roundPrefab = loadHandler2.Asset as GameObject;
        }

        public override void Begin()
        {
            base.Begin();

            kartRole.shieldStatus += 1;

            goldMagnetEffect = Utility.CreateGoldMagnetEffect(kartRole);

            CreateVertigoTrigger(roundPrefab);

        }

        private GameObject cureObject;

        public override void End()
        {
            base.End();


            kartRole.shieldStatus -= 1;
            kartRole.ModifyHealth(kartRole, skillUserInfo.hpModify);

            // The magnet is the one created in Begin, so End must follow a matching Begin on this
            // instance.
            goldMagnetEffect.Finished();

            cureObject = GameObjectPool.Instantiate(curePrefab, Vector3.zero, Quaternion.identity);
            cureObject.transform.SetParent(kartRole.transform, false);
            cureObject.AddComponent<AutoDestroyEffect>();

            // 音效
            if (kartRole.IsPlayer)
            {
                Utility.PlayAudioEffect(kartRole, "Audio/cure.ogg");
            }


        }
    }
}
