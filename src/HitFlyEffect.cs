/*
 * Plays the knocked-into-the-air reaction for a kart. Execute zeroes the kart's velocity and
 * disables it, and also the camera when it follows this car; it then stores the kart's pose and
 * lifts the body. The fixed timer callback spins the kart and moves it up and then down, and
 * finally restores that pose and removes the component. When enableTimeScale is set and the
 * player's car was the hitter, the game briefly runs at one third speed.
 */
using UnityEngine;
namespace Jalledex
{
	public class HitFlyEffect : KartEffect
	{
		float flyTime = 0.5f;
		float fallTime = 0.5f;
		public KartRole hitter;
		public bool enableTimeScale;
		KartCamera kartCamera;
		KartController kart;
		float passedTime = 0;
		Vector3 originAngles;
		Vector3 originPos;

		public void Execute()
		{
			kart = this.gameObject.GetComponent<KartController>();
			kartCamera = Camera.main.GetComponent<KartCamera>();
			if(kartCamera.carObj == this.transform.gameObject)
			{
				kartCamera.Enable = false;
			}

			kart.Motor.velocity = Vector3.zero;
			kart.Enable = false;
			originAngles = kart.bodyTransform.localEulerAngles;
			originPos = kart.transform.localPosition;
			kart.bodyTransform.localPosition += new Vector3(0,2f,0);

			bool hitByPlayer = ( hitter != null ) && kartCamera.carObj == hitter.gameObject;
			bool isPlayer = this.gameObject == kartCamera.carObj;
			if(enableTimeScale)
			{
				if(hitByPlayer)
				{
					// Slowing time to 1/3 also shortens both phases to 0.5/3 ≈ 0.167 s; normal
					// speed returns once passedTime passes 0.05 s.
					float scale = 3.0f;
					Time.timeScale = 1.0f / scale;
					flyTime /= scale;
					fallTime /= scale;
				}
			}

			// playAudioEffect 
			if(hitByPlayer || isPlayer)
				Utility.PlayAudioEffect(this, "Audio/zhuangche.mp3");
		}

		void ReScaleTime()
		{
			if( enableTimeScale 
				&& hitter != null 
				&& kartCamera.carObj == hitter.gameObject )
			{
				// 重置时间倍率
				Time.timeScale = 1.0f;
			}
		}
        /// <summary>
        /// Restores the time scale here too, so removing the effect early cannot leave the game
        /// slowed.
        /// </summary>
        protected override void OnDisable()
        {
			ReScaleTime();
            base.OnDisable();
        }
        protected bool OnTimerFixedUpdate(float deltaTime)
		{
			if(passedTime > 0.05f)
			{
				ReScaleTime();
			}
			// 先运动车体
			float backSpeed = 10.0f;
			// Spins three full turns over the whole flight: with 0.5 + 0.5 s that is 1080° per
			// second.
			kart.bodyTransform.Rotate(Vector3.right,deltaTime*360f*3f/(fallTime + flyTime));
			// 先上去, 再下来
			if(passedTime <= flyTime)
			{
				kart.transform.Translate(Vector3.up*deltaTime*backSpeed);
			}
			else if(passedTime <= flyTime + fallTime)
			{
				kart.transform.Translate(Vector3.down*deltaTime*backSpeed);
			}
			else
			{
				kart.Enable = true;
				kart.bodyTransform.localEulerAngles = originAngles;
				kart.transform.localPosition = originPos;
				kart.bodyTransform.localPosition += new Vector3(0,-2f,0);
				if(kartCamera.carObj == this.transform.gameObject)
				{
					kartCamera.Enable = true;
				}

				Object.Destroy(this);
				return false;
			}

			passedTime += deltaTime;
			return true;

		}

	}
}
