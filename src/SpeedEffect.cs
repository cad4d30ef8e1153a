/*
 * Base for timed speed boosts: the first Execute adds the bonuses to the parent KartController and
 * remembers them, so OnDisable can subtract exactly those amounts before calling End.
 */
using UnityEngine;

namespace Jalledex
{
	/// <summary>
	/// 速度提升效果
	/// </summary>
	public abstract class SpeedEffect : TimerBehaviour
	{
		float boostSpeed;
		float accelSpeed;
		float steerAngle;

        public Transform speedTarget { get; set; }

		public float remainTime
		{
			get	{ return boostTime - passedTime; }
		}

		public abstract void Begin();
		public abstract void End();

		protected KartController kartController;
		float boostTime;
		protected float passedTime;

		public void Execute(float boostSpeed, float accelSpeed, float steerAngle, float time)
		{
			if (kartController == null)
			{
				kartController = GetComponentInParent<KartController>();
				kartController.TargetMaxSpeed += boostSpeed;
				kartController.accelSpeed += accelSpeed;
				kartController.maxSteerAngle += steerAngle;

				this.boostSpeed = boostSpeed;
				this.accelSpeed = accelSpeed;
				this.steerAngle = steerAngle;
				this.boostTime = time;

				passedTime = 0;
				Initialize();
			}
			else
			{
				// A repeat call only extends the duration and ignores the new bonus values; e.g. 3
				// s plus a second call with 2 s lasts 5 s in total.
				boostTime += time;
			}

			// Begin runs on every call, first or repeat.
			Begin();
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			kartController.TargetMaxSpeed -= boostSpeed;
			kartController.accelSpeed -= accelSpeed;
			kartController.maxSteerAngle -= steerAngle;

		    End();
		}

		protected bool OnTimerUpdate(float deltaTime)
		{
			passedTime += deltaTime;

			if (passedTime >= boostTime)
			{
				Destroy(this);
				return false;
			}

			return true;
		}

		protected virtual void Initialize()
		{

		}
	}
}
