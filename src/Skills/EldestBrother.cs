/*
 * Shield-then-heal skill: Begin raises the kart's shieldStatus counter and creates the vertigo
 * trigger; End lowers it, applies hpModify to the kart with itself as source, and plays a healing
 * effect plus, for the player, a sound.
 */
using UnityEngine;

namespace Jalledex.Skills
{
    public class EldestBrother : Skill
    {
        // 治疗,大娃护盾
        private GameObject curePrefab, roundPrefab;

        public override System.Collections.IEnumerator LoadResource()
        {
            var loadHandler1 = AssetManager.LoadResourceAsync("Skill/Dawa1/Dawa_zhiliao.preab");
            yield return Scene.Instance.StartCoroutine(loadHandler1);
            var loadHandler2 = AssetManager.LoadResourceAsync("Skill/Dawa1/dawahudun.preab");
            yield return Scene.Instance.StartCoroutine(loadHandler2);

            curePrefab = loadHandler1.Asset as GameObject;
            roundPrefab = loadHandler2.Asset as GameObject;
        }


        private GameObject cureObject;


        public override void Begin()
        {
            base.Begin();

            // It is a counter, not a flag, so shields from overlapping skills stay up until each
            // one ends; Carving and Centipede skip targets while it is above zero.
            kartRole.shieldStatus += 1;

            CreateVertigoTrigger(roundPrefab);
        }

        public override void End()
        {
            base.End();

            kartRole.shieldStatus -= 1;
            kartRole.ModifyHealth(kartRole, skillUserInfo.hpModify);


            // Only the latest cure effect is kept here; AutoDestroyEffect removes it.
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
