using System;
using UnityEngine;

namespace Jalledex
{
	/// <summary>
	/// The Snake skill's projectile: launched with a velocity, it turns toward its target kart and
	/// flies straight at it once near. On reaching it, an unshielded target takes the caster's skill
	/// damage, onHit gets the kart hit, and the projectile fades out through AutoDestroyEffect. A
	/// target that is gone or out of the race ends the flight with no hit.
	/// </summary>
	public class SnakeMissile : MonoBehaviour
	{
		/// <summary>
		/// Share of the angle to the target turned per second while far away.
		/// </summary>
		public const float TurnRate = 5f;
		public const float StraightDistance = 20f;
		public const float HitDistance = 2f;

		private static readonly Vector3 targetOffset = new Vector3(0f, 1.5f, 0f);

		private KartRole target;
		private Vector3 velocity;
		private Action<KartRole> onHit;
		private bool flying;

		public KartRole sourceRole { get; set; }

		public void Execute(KartRole target, Vector3 velocity, Action<KartRole> onHit)
		{
			this.target = target;
			this.velocity = velocity;
			this.onHit = onHit;
			flying = true;
		}

		void Update()
		{
			if (!flying)
			{
				return;
			}
			if (target == null || !target.gameObject.activeInHierarchy || target.deathType != DeathType.None)
			{
				Finish();
				return;
			}
			float speed = velocity.magnitude;
			float step = speed * Time.deltaTime;
			Vector3 toTarget = target.transform.position + targetOffset - transform.position;
			float distance = toTarget.magnitude;
			if (distance <= Mathf.Max(HitDistance, step))
			{
				Hit();
				return;
			}
			Vector3 direction = distance <= StraightDistance
				? toTarget.normalized
				: Vector3.Slerp(velocity.normalized, toTarget.normalized, Mathf.Clamp01(TurnRate * Time.deltaTime)).normalized;
			velocity = direction * speed;
			transform.position += direction * step;
			if (direction != Vector3.zero)
			{
				transform.forward = direction;
			}
		}

		private void Hit()
		{
			if (target.shieldStatus <= 0 && sourceRole != null && sourceRole.skill != null)
			{
				if (target.IsPlayer)
				{
					Utility.PlayAudioEffect(target, "Audio/explode.ogg");
				}
				target.ModifyHealth(sourceRole, sourceRole.skill.skillUserInfo.hpModify);
			}
			Action<KartRole> callback = onHit;
			KartRole hitKart = target;
			Finish();
			if (callback != null)
			{
				callback(hitKart);
			}
		}

		private void Finish()
		{
			flying = false;
			onHit = null;
			target = null;
			Util.GetOrAddComponent<AutoDestroyEffect>(gameObject);
		}
	}
}
