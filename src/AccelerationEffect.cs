/*
 * Speed effect that starts kart thrust visuals and, for the player kart only, a looping boost
 * sound, the acceleration UI cue and a wider camera view; End reverses the view change and removes
 * the thrust and sound.
 */
using UnityEngine;
using System.Collections;

namespace Jalledex
{
	public class AccelerationEffect : SpeedEffect
	{
		ThrustEffect thrustEffect;
		AudioSource audioEffect;
		KartCamera cam;
		KartRole role;
		public float LastBoostTriggerTime;

		/// <summary>
		/// Static, so every instance shares it; Begin raises it only from 0 and End lowers it only
		/// above 0, so it stays 0 or 1 and overlapping boosts widen the view by 10 only once.
		/// </summary>
		static int fovChangeCnt;
		#region implemented abstract members of SpeedEffect
		protected override void Initialize ()
		{
			role = GetComponent<KartRole> ();
			thrustEffect = Util.GetOrAddComponent<ThrustEffect> (gameObject);
			thrustEffect.Execute ();
			if (role.IsPlayer) {
				cam = Camera.main.GetComponent<KartCamera> ();
				StartCoroutine (PlayAudioEffect ());

				if (UIMatch.Instance != null) {
					UIMatch.Instance.ShowAcceleration ();
				}
			}
		}

		public override void Begin ()
		{
			if (role.IsPlayer && fovChangeCnt <= 0) {
				fovChangeCnt++;
				cam.TargetFOV += 10;
			}
		}

		IEnumerator PlayAudioEffect ()
		{
			LoadOperation op = AssetManager.LoadResourceAsync ("Audio/boost.ogg");
			yield return Scene.Instance.StartCoroutine (op);
			audioEffect = SoundManager.Instance.PlayEffect (op.Asset as AudioClip, true);
		}

		public override void End ()
		{
			if (role.IsPlayer && fovChangeCnt > 0) {	// Remove Multi Fov.
				fovChangeCnt--;
				cam.TargetFOV -= 10;
			}

			thrustEffect.Destroy ();
			if (audioEffect != null) {
				GameObject.Destroy (audioEffect.gameObject);
			}
		}
		#endregion


	}
}
