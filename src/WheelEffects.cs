/*
 * Per-wheel visuals. Each timer update keeps a pooled ground-material effect at the wheel while
 * the kart moves over a material that has one, and starts a drift trail coroutine while the kart
 * drifts with this wheel grounded. The trail lays tire marks each frame and spawns a particle
 * effect if none exists; after the drift ends it waits, optionally fades, and returns the marks to
 * the pool. SetKartController must be called first, and until then updates do nothing.
 */
using UnityEngine;
using System.Collections;

namespace Jalledex
{
	[DisallowMultipleComponent()]
	public class WheelEffects: TimerBehaviour
	{
		public Transform TrailPrefab;
		public Transform ParticlePrefab;
		public float DriftTrailTime = 2f;
		public float TireWidth = 0.4f;
		public bool EnableTireEffect = true;
		public bool FadeTireEffect;
		KartController kartController;
		Wheel wheel;
		bool isTrailing;
		GameObject groundMatEffectPrefab;
		GameObject groundMatEffect;
		GameObject particleEffect;
		public void SetKartController (KartController kartController, Wheel wheel)
		{
			this.kartController = kartController;
			this.wheel = wheel;
		}

		protected bool OnTimerUpdate (float deltaTime)
		{
			if (kartController == null) {
				return true;
			}

			UpdateGroundMaterialEffect ();
			UpdateDriftEffect ();
			return true;
		}

		void CreateGroundMaterialEffect (GameObject effectPrefab)
		{
			// The live effect is reused when the prefab is unchanged, while a different prefab
			// sends the old effect back to the pool and spawns a new one; the effect has no
			// parent, so its position is copied on every update.
			bool needCreate = groundMatEffect == null;

			if (groundMatEffect != null) {
				if (groundMatEffectPrefab == effectPrefab) {
					needCreate = false;
					groundMatEffect.SetActive (true);		
				} else {
					needCreate = true;
					BasePool<GameObjectPool, GameObject>.DestroyObject (groundMatEffect);		
				}
			}

			if (needCreate) {
				groundMatEffect = BasePool<GameObjectPool, GameObject>.Instantiate (effectPrefab);
			}
			

			groundMatEffect.transform.position = transform.position;
			groundMatEffectPrefab = effectPrefab;
		}

		void UpdateGroundMaterialEffect ()
		{
			GameObject effectPrefab = wheel.groundMaterial == null ? null : wheel.groundMaterial.effectPrefab;
			// A speed of 1 or below counts as stopped and removes the effect.
			bool needCreateEffect = effectPrefab != null && kartController.CurrentSpeed > 1f;

			if (needCreateEffect) {
				CreateGroundMaterialEffect (effectPrefab);
			} else if (groundMatEffect != null) {
				BasePool<GameObjectPool, GameObject>.DestroyObject (groundMatEffect);
				groundMatEffect = null;
			}
		}

		void UpdateDriftEffect ()
		{			
			if (IsDriftable ()) {
				if (!isTrailing) {
					StartCoroutine (StartTrail ());
				}

			} else {
				if (isTrailing) {
					isTrailing = false;
				}
			}
		}

		bool IsDriftable ()
		{
			return kartController.isDrift && wheel.isGrounded;
		}

		Vector3 GetMarkPosition ()
		{
			// Lifts the mark 0.05 above the ground hit point beneath the wheel.
			return new Vector3 (
				transform.position.x,
				wheel.raycastHit.point.y + 0.05f,
				transform.position.z
			);
		}

		public IEnumerator StartTrail ()
		{
			// Set before the first yield so later updates during the same drift do not start a
			// second coroutine; UpdateDriftEffect clearing it ends the loop below.
			isTrailing = true;
			TireMarksRenderer tireRenderer = null;
			Vector3 markPos = GetMarkPosition ();

			if (EnableTireEffect) {
				tireRenderer = BasePool<GameObjectPool, GameObject>.Instantiate (TrailPrefab.gameObject, markPos, Quaternion.identity).GetComponent<TireMarksRenderer> ();
			}

			bool isNewParticleEffect = false;
			if (particleEffect == null && ParticlePrefab != null) {
				particleEffect = BasePool<GameObjectPool, GameObject>.Instantiate (ParticlePrefab.gameObject, markPos, this.kartController.transform.rotation);
				particleEffect.transform.SetParent (this.kartController.transform, true);				
				isNewParticleEffect = true;
			}

			int lastIndex = -1;
			while (isTrailing) {
				isTrailing = IsDriftable ();
				if (isTrailing && EnableTireEffect) {
					// Each index AddMark returns is passed into the next call, starting from -1.
					lastIndex = tireRenderer.AddMark (GetMarkPosition (), wheel.raycastHit.normal, 1, TireWidth, lastIndex);

				}
				yield return null;
			}

			// Only the coroutine that spawned the particle effect removes it, so a trail that
			// starts while one already exists leaves that effect alone.
			if (isNewParticleEffect && particleEffect != null) {
				BasePool<GameObjectPool, GameObject>.DestroyObject (particleEffect);
				particleEffect = null;
			}

			if (EnableTireEffect) {
				yield return new WaitForSeconds (DriftTrailTime);

				if (FadeTireEffect) {
					float alpha = 1f;
					while (alpha > 0) {
						// Alpha drops by the elapsed time, so the fade takes about one second.
						alpha -= Time.deltaTime;
						alpha = Mathf.Clamp01 (alpha);
						tireRenderer.SetAlpha (alpha);
						yield return null;
					}
				}


				BasePool<GameObjectPool, GameObject>.DestroyObject (tireRenderer.gameObject);
			}										
		}
	}
}
