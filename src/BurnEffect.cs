/*
 * Applies damage over time: Execute sets the duration, the tick interval and the health change and
 * attaches one pooled burn visual, and each timer update accumulates time and applies hpModify
 * once per interval until the duration is used up.
 */
using UnityEngine;
using System.Collections;

namespace Jalledex
{
	public class BurnEffect : KartEffect
	{
		float totalTime;
		float intervalTime;
		float elapsedSinceTick;

		int hpModify;
		GameObject effect;
		KartRole kartRole;
		AudioSource audioSource;

		public void Execute(float totalTime, float intervalTime, int hpModify)
		{
			this.totalTime = totalTime;
			this.intervalTime = intervalTime;
			this.hpModify = hpModify;
			// elapsedSinceTick is time accumulated since the last damage tick, not a timestamp.
			this.elapsedSinceTick = 0;

			if (effect == null)
			{
				kartRole = GetComponent<KartRole>();
				effect = BasePool<GameObjectPool, GameObject>.Instantiate(Singleton<GameAssetMgr>.Instance.gameConfig.burnPrefab, Vector3.zero, Quaternion.identity);
				effect.transform.SetParent(transform, false);
			}
		}

		IEnumerator PlayAudioEffect(string path)
		{
			LoadOperation op = AssetManager.LoadResourceAsync(path);
			yield return StartCoroutine(op);
			audioSource = SoundManager.Instance.PlayEffect(op.Asset as AudioClip, true);
		}

		protected bool OnTimerUpdate(float deltaTime)
		{
			elapsedSinceTick += deltaTime;
			if (elapsedSinceTick >= intervalTime)
			{
				kartRole.ModifyHealth(null, hpModify);

				totalTime -= intervalTime;
				// Subtracting keeps the leftover: with interval 0.5, two 0.3 updates give 0.6, one
				// tick, and 0.1 carried forward; at most one tick happens per update.
				elapsedSinceTick -= intervalTime;

				if (totalTime <= 0)
				{
					if (audioSource != null)
					{
						SoundManager.Instance.StopEffect(audioSource);
					}
					audioSource = null;
					// The visual is handed to AutoDestroyEffect instead of going straight back to
					// the pool.
					effect.AddComponent<AutoDestroyEffect>();
					effect = null;
					DestroyObject(this);

					return false;
				}


			}

			return true;
		}
	}
}
