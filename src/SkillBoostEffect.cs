/*
 * A speed boost that holds one ThrustEffect reference from Initialize until End, so the thrust
 * visuals last as long as the boost.
 */
using UnityEngine;

namespace Jalledex
{
	/// <summary>
	/// 接触加速
	/// </summary>
	public class SkillBoostEffect : SpeedEffect
	{
		ThrustEffect thrustEffect;

		protected override void Initialize()
		{
			thrustEffect = gameObject.GetOrAddComponent<ThrustEffect>();
			thrustEffect.Execute();
		}

		public override void Begin()
		{

		}

		public override void End()
		{
			thrustEffect.Destroy();
		}
	}
}
