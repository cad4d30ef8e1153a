/*
 * Speed effect that passes its values on to SpeedEffect.Execute and shows an optional pooled
 * visual on the kart from Begin until End.
 */
using UnityEngine;

namespace Jalledex
{
	public class DecelerationEffect : SpeedEffect
	{
		
		GameObject effectPrefab;
		GameObject effect;

		public void Execute (float speed, float accelSpeed, float time, GameObject effectPrefab)
		{
			this.effectPrefab = effectPrefab;
			base.Execute (speed, accelSpeed, 0, time);
		}

		public void SetEffectPosition (Vector3 position)
		{
			effect.transform.localPosition = position;
		}

		public override void Begin()
		{
			if (effect == null && effectPrefab != null) {
				effect = BasePool<GameObjectPool, GameObject>.Instantiate (effectPrefab, Vector3.zero, Quaternion.identity);
				effect.transform.SetParent(transform, false);
			}
		}

		public override void End ()
		{
			if (effect != null) {
				Util.GetOrAddComponent<AutoDestroyEffect> (effect);
				// Clearing the reference lets the next Begin spawn a fresh visual;
				// SetEffectPosition needs Begin to have created one first.
				effect = null;
			}
		}

	}
}
