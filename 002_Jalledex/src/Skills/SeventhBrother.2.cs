using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Jalledex.Skills
{
	public class SeventhBrother : Skill 
	{
		/// <summary>
		/// Static so the nested DecelerationHpModifyEffect can reach it. LoadResource must have
		/// finished before any rival is hit, or the slowdown gets a null effect prefab.
		/// </summary>
		private static GameObject targetEffectPrefab;

		private GameObject firePrefab;

		private GameObject roundPrefab;

		private GoldMagnetEffect goldMagnetEffect;

		/// <summary>
		/// Slows one rival for skillInfo.effectTime seconds and applies hpModify once per elapsed
		/// second. Destroying the component also removes the slowdown through OnDestroy.
		/// </summary>
		private class DecelerationHpModifyEffect : MonoBehaviour
		{
			private DecelerationEffect effectObject;

			private float startTime;

			private float delayTime;

			public SkillUserInfo skillInfo
			{
				get;
				set;
			}

			public KartRole sourceRole
			{
				get;
				set;
			}

			public KartRole kartRole 
			{
				get;
				set;
			}

			public void Execute()
			{
				startTime = Time.time;

				effectObject = kartRole.gameObject.AddComponent<DecelerationEffect>();
				// The duration is float.MaxValue, so this component's lifetime, not the
				// deceleration's own timer, decides when the slowdown ends.
				effectObject.Execute(skillInfo.slowDown, 0,  float.MaxValue, targetEffectPrefab);
				effectObject.SetEffectPosition(new Vector3(0, 3f, 0));
			}

			void OnDestroy()
			{
				if (effectObject != null)
					DestroyObject(effectObject);
			}

			void Update()
			{
				if (Time.time - startTime > skillInfo.effectTime)
					DestroyObject(this);

				delayTime += Time.deltaTime;

				// Subtracting 1 keeps the remainder: 1.03 becomes 0.03, so the ticks stay on whole
				// seconds. With an effectTime of 3.5 there are about three ticks.
				if (delayTime >= 1f)
				{
					kartRole.ModifyHealth(sourceRole, skillInfo.hpModify);

					delayTime -= 1f;
				}
			}
		}

		private List<DecelerationHpModifyEffect> effectList = new List<DecelerationHpModifyEffect>();

		public override IEnumerator LoadResource()
		{
			LoadOperation fireOperation = AssetManager.LoadResourceAsync("Skill/Qiwa/Qiwa_huluxishoutexiao.preab");
			yield return Scene.Instance.StartCoroutine(fireOperation);

			LoadOperation prepareOperation = AssetManager.LoadResourceAsync("Skill/Qiwa/Qiwa_hulushifa.preab");
			yield return Scene.Instance.StartCoroutine (prepareOperation);

			LoadOperation roundOperation = AssetManager.LoadResourceAsync("Skill/Qiwa/qiwahudun.preab");
			yield return Scene.Instance.StartCoroutine (roundOperation);

			targetEffectPrefab = fireOperation.Asset as GameObject;

			this.firePrefab = prepareOperation.Asset as GameObject;

			this.roundPrefab = roundOperation.Asset as GameObject;
		}

		public override void Begin ()
		{
			base.Begin ();

			GameObject fireEffect = GameObjectPool.Instantiate(this.firePrefab, new Vector3 (0f, 3f, 0f), Quaternion.identity);

			fireEffect.AddComponent<AutoDestroyEffect>();

			fireEffect.transform.SetParent (kartRole.transform, false);

			// Rivals are hit one second after Begin, once the cast effect has started.
			Scene.Instance.StartCoroutine(PrepareFire (1.0f));

			CreateVertigoTrigger(this.roundPrefab);
		}

		private IEnumerator PrepareFire(float prepareTime)
		{
			yield return new WaitForSeconds (prepareTime);

			for (int i = 0; i < Scene.Instance.kartRoleList.Count; i++) 
			{
				var otherRole = Scene.Instance.kartRoleList [i];

				// Skips the caster, inactive or destroyed karts, and any kart whose shieldStatus
				// is raised.
				if (otherRole == this.kartRole || !otherRole.gameObject.activeSelf || otherRole.deathType == DeathType.Destroy || otherRole.shieldStatus > 0)
					continue;

				DecelerationHpModifyEffect hpModifyEffect = otherRole.gameObject.AddComponent<DecelerationHpModifyEffect> ();

				hpModifyEffect.skillInfo = this.skillUserInfo;
				hpModifyEffect.kartRole = otherRole;
				hpModifyEffect.sourceRole = this.kartRole;
				hpModifyEffect.Execute ();

				effectList.Add (hpModifyEffect);
			}

			// The magnet only exists after the one-second delay, while End calls Finished on it.
			goldMagnetEffect = Utility.CreateGoldMagnetEffect(this.kartRole);
		}

		public override void End ()
		{
			base.End ();

			goldMagnetEffect.Finished();

			for (int i = 0; i < effectList.Count; i++) 
			{
				// Destroying these components lifts each rival's slowdown through their OnDestroy.
				Object.DestroyObject (effectList[i]);
			}

			effectList.Clear ();
		}
	}
}
