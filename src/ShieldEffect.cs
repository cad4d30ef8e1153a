/*
 * Shields a kart for a set time. The first Execute raises shieldStatus and attaches the pooled
 * shield prefab, while later calls only restart the timer with the new duration. When time runs
 * out, the count is lowered, the prefab is returned and the component is destroyed.
 */
using UnityEngine;

namespace Jalledex
{
	public class ShieldEffect : KartEffect
	{
		public float totalTime;
		float startTime;
		GameObject effect;
        KartRole kartRole;

		public void Execute(float time)
		{
			totalTime = time;
			startTime = Time.time;

			if (effect == null)
			{
                kartRole = GetComponent<KartRole>();
                kartRole.shieldStatus ++;
				effect = GameObjectPool.Instantiate(
                    Singleton<GameAssetMgr>.Instance.gameConfig.shieldPrefab, Vector3.zero, Quaternion.identity);
				effect.transform.SetParent(transform, false);
			}
		}

		protected bool OnTimerUpdate(float deltaTime)
		{
			if (Time.time - startTime >= totalTime)
			{
				totalTime = 0;
                kartRole.shieldStatus --;
                GameObjectPool.DestroyObject(effect);
				DestroyObject(this);
				return false;
			}
			return true;
		}
	}
}
