/*
 * Base class for kart skills. SetData must first bind the owning KartRole and its SkillUserInfo.
 * Execute then raises the role's shieldStatus, turns on the Skill animator flag, restarts the
 * cooldown, runs the overridable Begin and notifies listeners. A coroutine on the KartRole calls
 * Finish after skillUserInfo.duration; Finish runs End and undoes the flag and the shield count.
 * Finalization ends a running skill early.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.CompilerServices;

namespace Jalledex.Skills
{
	public abstract class Skill
	{
		public event System.Action<float, float> ExecuteSkillCallback;

		public abstract IEnumerator LoadResource();

		public KartRole kartRole { get; private set; }

		public SkillUserInfo skillUserInfo { get; private set; }

		/// <summary>
		/// True once the time since startTime reaches cooldown. After ClearCooldown the elapsed
		/// time is huge, so it is true at once.
		/// </summary>
		public bool isCooldown { get { return Time.time - startTime >= cooldown; } }

		/// <summary>
		/// This is the fraction of the cooldown that has elapsed, and it is not clamped. With
		/// cooldown 10, start 5 and now 8 it gives 0.3, and it goes above 1 once the cooldown has
		/// passed.
		/// </summary>
		public float cooldownRate { get { return (Time.time - startTime) / cooldown; } }

		public float startTime { get; private set; }

		public bool isExecuting { get; private set; }

        public float scaleOffset = 0.4f;

		public float cooldown { get { return kartRole.roleUserInfo.cooldown; } }

		internal void SetData(KartRole kartRole, SkillUserInfo skillUserInfo) 
		{
			this.kartRole = kartRole;
			this.skillUserInfo = skillUserInfo;
		}

		public void Initiation()
		{

		}

		public void Finalization()
		{
			if (isExecuting)
				Finish();
		}

		public IEnumerator WaitForFinish(float seconds)
		{
			yield return new WaitForSeconds (seconds);

			// Finalization may have ended the skill already.
			if (isExecuting)
				Finish ();
		}

		public void StartCooldown()
		{
			startTime = Time.time;
		}

        public void ClearCooldown()
        {
            startTime = float.MinValue;
        }

        public void Execute()
		{
			isExecuting = true;
			// This is a counter rather than a flag, so the decrement in Finish balances exactly
			// this one increment.
			kartRole.shieldStatus += 1;
			kartRole.SetAnimatorBool ("Skill", true);
			kartRole.PlayAudioEffect (6, 0f);
			StartCooldown();

			Begin();

			if (ExecuteSkillCallback != null) {
				ExecuteSkillCallback (this.startTime, this.cooldown);
			}

			kartRole.StartCoroutine(WaitForFinish(skillUserInfo.duration));
		}

		public void Finish()
		{
			End ();

			kartRole.SetAnimatorBool ("Skill", false);
			kartRole.shieldStatus -= 1;

			isExecuting = false;
		}

		public virtual void Begin()
		{
			SkillBoostEffect effect = kartRole.carController.gameObject.AddComponent<SkillBoostEffect>();
			effect.Execute (this.skillUserInfo.boostSpeed, this.skillUserInfo.accelSpeed, this.skillUserInfo.steerAngle, this.skillUserInfo.duration);

            ScaleEffect scaleEffect = kartRole.gameObject.AddComponent<ScaleEffect>();
            scaleEffect.Execute(scaleOffset, 1f);
        }

		public virtual void End()
		{
            // Adds a fresh ScaleEffect with the negated offset, which reverses the growth applied
            // in Begin.
            ScaleEffect scaleEffect = kartRole.gameObject.AddComponent<ScaleEffect>();
            scaleEffect.Execute(-scaleOffset, 1f);
        }

		public void CreateVertigoTrigger(GameObject prefab)
		{
			// create a shield object
			GameObject roundObject = GameObject.Instantiate (prefab, Vector3.zero, Quaternion.identity);
			// The object is parented without keeping its world position, so it sits at the physics
			// object's local origin.
			roundObject.transform.SetParent (kartRole.carController.Motor.PhysicsGameObject.transform, false);

			VertigoTrigger vertigoTrigger = roundObject.GetComponentInChildren<VertigoTrigger> (true);
			vertigoTrigger.triggerNotify = VertigoTrigger.HitFlyTrigger;
			vertigoTrigger.hpModify = skillUserInfo.hpModify;
			vertigoTrigger.sourceRole = this.kartRole;

			DelayDestroyEffect destroyComponent = Util.GetOrAddComponent<DelayDestroyEffect> (roundObject);
			destroyComponent.time = skillUserInfo.duration;
		}
	}
}
