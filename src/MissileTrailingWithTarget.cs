using System;
using UnityEngine;

namespace Jalledex
{
	/// <summary>
	/// Flies a skill missile from its caster to one target kart: along the track while far away,
	/// straight at the kart once near. Within triggerDistance of the target it calls onHit once,
	/// then fades out through AutoDestroyEffect, which gives it back to the pool. Without a target,
	/// or once the target is gone or out of the race, it fades out with no hit.
	/// </summary>
	public class MissileTrailingWithTarget : MonoBehaviour
	{
		public const float InitSpeed = 60f;
		public const float AccelSpeed = 40f;
		public const float MaxSpeed = 400f;
		/// <summary>
		/// Inside this range the missile flies straight at the target.
		/// </summary>
		public const float StraightDistance = 20f;
		/// <summary>
		/// Height above the road while following the track.
		/// </summary>
		public const float SuspendHeight = 4f;

		private static readonly Vector3 targetOffset = new Vector3(0f, 1.5f, 0f);

		private float triggerDistance;
		private float speed;
		private float circuitDistance;
		private Action onHit;

		public KartRole targetKart { get; private set; }

		public void Execute(KartRole source, float triggerDistance, Vector3 startPosition, KartRole target, Action onHit)
		{
			this.triggerDistance = triggerDistance;
			this.targetKart = target;
			this.onHit = onHit;
			speed = InitSpeed;
			// The missile leaves the caster and flies on its own.
			transform.SetParent(null, true);
			transform.position = startPosition;
			circuitDistance = source != null ? source.racingDistance : Singleton<WaypointPathFinding>.Instance.CalculateCircuitDistance(startPosition);
			if (target == null)
			{
				Release();
			}
		}

		void Update()
		{
			if (onHit == null)
			{
				return;
			}
			if (targetKart == null || !targetKart.gameObject.activeInHierarchy || targetKart.deathType != DeathType.None)
			{
				Release();
				return;
			}
			speed = Mathf.Min(MaxSpeed, speed + AccelSpeed * Time.deltaTime);
			float step = speed * Time.deltaTime;
			Vector3 toTarget = targetKart.transform.position + targetOffset - transform.position;
			float distance = toTarget.magnitude;
			if (distance <= Mathf.Max(triggerDistance, step))
			{
				Action callback = onHit;
				onHit = null;
				callback();
				Release();
				return;
			}

			Vector3 direction = toTarget;
			WaypointPathFinding pathFinding = Singleton<WaypointPathFinding>.Instance;
			if (distance > StraightDistance && pathFinding.circuit != null)
			{
				// Only forward progress is taken, so the track distance never goes back.
				float offset = pathFinding.CalculatePointOffsetDistance(circuitDistance, transform.position);
				if (offset > 0f)
				{
					circuitDistance += offset;
				}
				float ahead = circuitDistance + step + StraightDistance;
				direction = pathFinding.GetSmoothPoint(ahead) + pathFinding.GetCircuitUp(ahead) * SuspendHeight - transform.position;
			}
			direction = direction.normalized;
			transform.position += direction * step;
			if (direction != Vector3.zero)
			{
				transform.forward = direction;
			}
		}

		private void Release()
		{
			onHit = null;
			Util.GetOrAddComponent<AutoDestroyEffect>(gameObject);
		}
	}
}
