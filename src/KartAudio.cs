/*
 * Drives a kart's engine and drift sounds from its timer update, reading the drift flag of the
 * required KartController. Each AudioSource is created once through SoundManager and afterwards
 * paused or resumed instead of recreated. Disabling hands both back to GameObjectPool.
 */
using UnityEngine;
using UnityEngine.Events;
using Jalledex;

namespace Jalledex
{
	[RequireComponent(typeof(KartController))]
	[DisallowMultipleComponent]
	public class KartAudio : TimerBehaviour
    {
		#region 属性
		public AudioClip driftClip = null;
		public AudioClip accelClip = null;

		AudioSource driftSource = null;
		AudioSource accelSource = null;

		KartController kartController = null;
		#endregion
		#region 生命周期方法
		protected override void Start()
		{
			base.Start();
			kartController = GetComponent<KartController>();
		}
		protected override void OnDisable()
		{
			base.OnDisable();
			if(accelSource!=null)
				GameObjectPool.DestroyObject(accelSource.gameObject);
			if(driftSource!=null)
				GameObjectPool.DestroyObject(driftSource.gameObject);
			// Clearing the references makes the next update create fresh sources rather than
			// resume pooled ones.
			accelSource = null;
			driftSource = null;
		}
		#endregion
		#region 逻辑方法
		void PlayAccelSound()
		{
			// The first call creates the source; later calls only resume it.
			if (accelSource == null)
			{
				accelSource = Singleton<SoundManager>.Instance.PlayEffect(accelClip, true);
				return;
			}
			Singleton<SoundManager>.Instance.ResumeEffect(accelSource);
		}

		void StopAccelSound()
		{
			if (accelSource != null)
			{
				Singleton<SoundManager>.Instance.PauseEffect(accelSource);
			}
		}

		void PlayDriftSound()
		{
			if (driftSource == null)
			{
				driftSource = Singleton<SoundManager>.Instance.PlayEffect(driftClip, true);
				return;
			}
			Singleton<SoundManager>.Instance.ResumeEffect(driftSource);
		}

		void StopDriftSound()
		{
			if (driftSource != null)
			{
				Singleton<SoundManager>.Instance.PauseEffect(driftSource);
			}
		}
		#endregion
		protected bool OnTimerUpdate(float deltaTime)
		{
			if (accelSource==null)
			{
				PlayAccelSound();
			}

			if (kartController.isDrift)
			{
				// A paused or not yet created drift source is resumed or created on each update
				// while the kart drifts.
				if (driftSource==null||!driftSource.isPlaying)
					PlayDriftSound();
			}
			else StopDriftSound();
			return true;
		}
	}
}
