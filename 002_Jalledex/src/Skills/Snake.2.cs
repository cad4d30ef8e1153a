using System.Collections.Generic;
using UnityEngine;
using System.Collections;

namespace Jalledex.Skills
{
	public class Snake : Skill 
	{
		/// <summary>
		/// This path is relative to the rider's transform.
		/// </summary>
		public static readonly string BindPoint = "jian/jians";

		private GameObject firePrefab;

		private GameObject roundPrefab;

		private GameObject hitPrefab;

        private GameObject hit2Prefab;

        private Transform bindPoint;

		private GameObject fireEffect;

		private List<KartRole> kartRoleList = new List<KartRole>();

		private List<DecelerationEffect> targetEffectList = new List<DecelerationEffect>();

		private List<GameObject> effectList = new List<GameObject>();

		public override IEnumerator LoadResource()
		{
			LoadOperation fireOperation = AssetManager.LoadResourceAsync("Skill/Shejing/Shejing_jianguang.preab");
			yield return Scene.Instance.StartCoroutine(fireOperation);

			LoadOperation roundOperation = AssetManager.LoadResourceAsync("Skill/Shejing/shejinghudun.preab");
			yield return Scene.Instance.StartCoroutine (roundOperation);

            LoadOperation hitOperation = AssetManager.LoadResourceAsync("Skill/Shejing/Shejing_jian.preab");
            yield return Scene.Instance.StartCoroutine(hitOperation);

            LoadOperation hit2Operation = AssetManager.LoadResourceAsync("Skill/Shejing/Shejing_diqi.preab");
            yield return Scene.Instance.StartCoroutine(hit2Operation);

            firePrefab = fireOperation.Asset as GameObject;

			roundPrefab = roundOperation.Asset as GameObject;

            hitPrefab = hitOperation.Asset as GameObject;

            hit2Prefab = hit2Operation.Asset as GameObject;
        }

		public override void Begin ()
		{
			base.Begin();

			// Looked up on the first cast and cached after that.
			if (bindPoint == null)
				bindPoint = kartRole.rider.transform.Find(BindPoint);

			fireEffect = GameObjectPool.Instantiate(firePrefab, Vector3.zero, Quaternion.identity);

			fireEffect.transform.SetParent (bindPoint, false);

			CreateVertigoTrigger (roundPrefab);

			// Targets are chosen 1.1 seconds after the cast starts.
			Scene.Instance.StartCoroutine(PrepareFire (1.1f));
		}

		private IEnumerator PrepareFire(float prepareTime)
		{
			yield return new WaitForSeconds (prepareTime);

			kartRoleList.Clear ();
			for (int i = Scene.Instance.kartRoleList.Count - 1; i >= 0; i--)
			{
				var listRole = Scene.Instance.kartRoleList [i];

				if (listRole == kartRole)
					continue;

				//剔除已经通过终点的选手和有护盾的人
				if (listRole.finishedTime != 0f || listRole.shieldStatus > 0)
					continue;

				kartRoleList.Add (listRole);
			}

			if (kartRoleList.Count > 1)
				kartRoleList.Sort ((x, y) => { return (int)(MissileEffect.CircuitDistance (x.racingDistance, kartRole.racingDistance) - MissileEffect.CircuitDistance (y.racingDistance, kartRole.racingDistance)); });

			// At most the three nearest eligible rivals are slowed.
			for (int i = 0; i < 3 && i < kartRoleList.Count; i++)
			{
				DecelerationEffect targetEffect = kartRoleList[i].gameObject.AddComponent<DecelerationEffect>();
				// The duration is float.MaxValue, so the slowdown lasts until End destroys it.
				targetEffect.Execute(skillUserInfo.slowDown, 0,  float.MaxValue, hitPrefab);
				targetEffect.SetEffectPosition(new Vector3(0, 3f, 0));
				targetEffectList.Add(targetEffect);

                GameObject effect = GameObjectPool.Instantiate(hit2Prefab, Vector3.zero, Quaternion.identity);
                effect.transform.SetParent(kartRoleList[i].transform, false);
                effectList.Add(effect);

				// The hit sound plays only for the player's kart.
				if (kartRoleList [i].IsPlayer) 
					Utility.PlayAudioEffect (kartRoleList [i], "Audio/snakeSkillHit.ogg");
			}
		}

		public override void End ()
		{
			base.End();

			for (int i = 0; i < targetEffectList.Count; i++) 
			{
				Object.DestroyObject (targetEffectList [i]);
			}

			targetEffectList.Clear ();

			for (int i = 0; i < effectList.Count; i++)
            {
                // Ground effects fade out through AutoDestroyEffect rather than vanishing at once.
                effectList[i].AddComponent<AutoDestroyEffect>();
            }

			effectList.Clear ();

			fireEffect.AddComponent<AutoDestroyEffect>();
		}
	}
}
