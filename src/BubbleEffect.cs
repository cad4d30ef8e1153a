/*
 * Freezes a kart inside a pooled bubble and floats it upward at UpSpeed until totalTime has
 * passed, then restores control and removes both the bubble and this component.
 */
using UnityEngine;

namespace Jalledex
{
	public class BubbleEffect : KartEffect
	{
		public const float UpSpeed = 0.8f;
		public float totalTime = 1.5f;
		float startTime;
		GameObject effect;

		public void Execute()
		{
			if (kartController == null)
			{
				kartController = GetComponent<KartController>();
			}
			kartController.Motor.velocity = Vector3.zero;
			startTime = Time.time;


			// Only the first Execute disables control and spawns the bubble; a repeated call just
			// zeroes the velocity again and restarts the timer.
			if (effect == null)
			{
				kartController.Enable = false;

				effect = BasePool<GameObjectPool, GameObject>.Instantiate(Singleton<GameAssetMgr>.Instance.gameConfig.bubblePrefab, Vector3.zero, Quaternion.identity);
				effect.transform.SetParent(transform, false);
			}
		}

		protected bool OnTimerUpdate(float deltaTime)
		{
			if (Time.time - startTime >= totalTime)
			{
				kartController.Enable = true;
				BasePool<GameObjectPool, GameObject>.DestroyObject(effect);
				DestroyObject(this);
				return false;
			}

			kartController.transform.Translate(new Vector3(0, deltaTime * UpSpeed, 0));

			return true;
		}
	}
}
