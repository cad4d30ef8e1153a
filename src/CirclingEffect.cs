/*
 * Spins a kart to face the road direction plus extra full turns over RotateTime seconds, showing a
 * pooled circling effect above it. OnInit computes the start and end yaw and disables kart
 * control, the limit controller and, for the followed kart, the camera. Each timer update lerps
 * the yaw, and once the time has run out control is restored and the component destroys itself.
 */
using UnityEngine;

namespace Jalledex
{
	public class CirclingEffect : KartEffect
	{
		KartCamera kartCamera;
		WaypointAIController controller;
		KartLimitController limit;
		float rotateTime = 1;
		float passedTime;
		float srcRotateY;
		float dstRotateY;
		Vector3 dstForward;
		GameObject effectObject;

		public float RotateTime {
			get {
				return rotateTime;
			}
			set {
				rotateTime = value;
			}
		}

		protected override void OnInit ()
		{
			kartCamera = Camera.main.GetComponent<KartCamera> ();
			if (kartCamera.carObj == transform.gameObject) {
				kartCamera.Enable = false;
			}
			effectObject = BasePool<GameObjectPool, GameObject>.Instantiate (Singleton<GameAssetMgr>.Instance.gameConfig.circlingPrefab, new Vector3 (0, 2.5f, 0), Quaternion.identity);
			effectObject.transform.SetParent (transform, false);

			Transform srcTransform = kartController.transform;

			controller = GetComponent<WaypointAIController> ();
			limit = GetComponent<KartLimitController> ();
			dstForward = controller.roadDirection;
			Quaternion srcRotate = kartController.transform.rotation;

			Quaternion dstRotate = srcRotate * Quaternion.FromToRotation (srcTransform.forward, dstForward);
			srcRotateY = srcRotate.eulerAngles.y;
			// Unity reports eulerAngles from 0 to 360, so 720 is added: a start yaw of 30 and a
			// road yaw of 90 give an end of 810, a 780 degree spin.
			dstRotateY = dstRotate.eulerAngles.y + (dstRotate.eulerAngles.y < 0 ? 360 : 720);

			kartController.Motor.velocity = Vector3.zero;
			kartController.Enable = false;
			limit.enabled = false;
			if (this.GetComponent<KartRole> () == Scene.Instance.player) {
				SoundManager.Instance.PlayEffect (Singleton<GameAssetMgr>.Instance.gameConfig.circlingAudio, false);
			}

		}

		protected override void OnDisable ()
		{
			if (effectObject != null)
			{
				BasePool<GameObjectPool, GameObject>.DestroyObject(effectObject);
			}	
		}

		protected bool OnTimerUpdate (float deltaTime)
		{
			if (passedTime <= rotateTime) {
				Vector3 eulerAngles = this.transform.eulerAngles;
				eulerAngles.y = Mathf.Lerp (srcRotateY, dstRotateY, passedTime / rotateTime);
				this.transform.eulerAngles =  eulerAngles;
			}
			else {
				// The motor's direction is matched to the new facing before control is handed
				// back.
				kartController.Motor.forward = kartController.transform.forward;
				kartController.Enable = true;
				limit.enabled = true;

				if (kartCamera.carObj == transform.gameObject) {
					kartCamera.Enable = true;
				}
				Destroy(this);
				return false;
			}

			passedTime += deltaTime;
			return true;
		}
	}
}
