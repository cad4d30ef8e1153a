/*
 * Turns player steering into kart movement on each timer tick, always at full throttle. Steering
 * sums the input axis and UIMatch's on-screen axis, and is zeroed while the role's input lock
 * lasts. Until the start delay passes, a player who is not steering drives straight ahead, and
 * forceAIControl hands driving to the waypoint AI instead. Without steering input, auto-drive
 * casts rays forward from both front wheels to detect walls, which the editor gizmo draws, and the
 * role's TryTiaoXin runs every 15 to 20 seconds of driving.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using Str = System.String;

namespace Jalledex
{
	[TimerPriority(5)]
	[RequireComponent(typeof(KartController))]
	public class PlayerController : WaypointAIController
	{
		private KartRole role;
		private KartController kart;
		private float tiaoXinTime;
		private float noInputTime;

		private bool isWallDetected;
		private bool isAutoCorrectDir;
		private Vector3 autoCorrectDir;
		private bool isAutoDrive;
		public float aiDetectLength = 100.0f;
		public bool forceAIControl;

		protected override void Start()
		{
			base.Start();
			role = GetComponent<KartRole>();
			kart = GetComponent<KartController>();
		}

		protected virtual void OnHitWall()
		{
			isAutoCorrectDir = true;
		}

		protected bool OnTimerUpdate(float deltaTime)
		{
			if (!kartController.enabled || deltaTime <= 0.0f)
			{
				return true;
			}
			UpdateDistance();
			var horizontalAxis = Input.GetAxis("Horizontal") + UIMatch.Horizontal;
			if (Time.time < role.lockPlayerInputTime)
				horizontalAxis = 0.0f;
			var inputing = false;
			// When isUseAccel is set, values under 0.1 in magnitude count as no input; otherwise
			// any non-zero value counts.
			if (Account.Instance.setting.isUseAccel)
			{
				inputing = Mathf.Abs(horizontalAxis) >= 0.1f;
			}
			else
			{
				inputing = horizontalAxis != 0.0f;
			}
			if (inputing)
			{
				noInputTime = 0.0f;
				isAutoDrive = false;
			}
			else
			{
				noInputTime += deltaTime;
				isAutoDrive = true;
				isAutoCorrectDir = true;
			}
			// The start delay only holds while the player is not steering; steering before it
			// ends, or any tick after it ends, sets delayTime to zero for good.
			if (noInputTime > 0.0f && delayTime > 0.0f && UpdateTimer.PassedTime < delayTime)
			{
				kartController.Move(0.0f, 1.0f, 0.0f);
				return true;
			}
			delayTime = 0.0f;
			// 遥控车控制
			if (forceAIControl)
			{
				base.UpdateController(deltaTime);
				return true;
			}
			var angle = 0.0f;
			if (isAutoDrive)
			{
			    if (kart.wheelFL.transform != null)
			    {
			        // The rays use the given layer mask, and the right wheel is checked only when
			        // the left found nothing.
			        isWallDetected = Physics.Raycast(kart.wheelFL.transform.position, kart.Motor.forward,
			            aiDetectLength, 4096);
			    }
			    if (!isWallDetected && kart.wheelFR.transform != null)
			    {
			        isWallDetected = Physics.Raycast(kart.wheelFR.transform.position, kart.Motor.forward,
			            aiDetectLength, 4096);
			    }

			    if (isWallDetected)
				{
					isAutoCorrectDir = true;
				}
			}
			horizontalAxis += angle;
			kartController.Move(horizontalAxis, 1.0f, 0.0f);

			tiaoXinTime += deltaTime;
			// Draws a new random whole-number threshold from 15 to 19 on each tick.
			if (tiaoXinTime > UnityEngine.Random.Range(15, 20))
			{
				tiaoXinTime = 0.0f;
				role.TryTiaoXin();
			}

			return true;
		}

		void OnDrawGizmosSelected()
		{
			if (Application.isPlaying && this.enabled)
			{
				Gizmos.color = isWallDetected ? Color.red : Color.black;
			    if (kart.wheelFL.transform != null)
			    {
                    var target = kart.wheelFL.transform.position + kart.Motor.forward* aiDetectLength + Vector3.up;
                    Gizmos.DrawLine(kart.wheelFL.transform.position + Vector3.up, target);
			    }
			    if (kart.wheelFR.transform != null)
			    {
                    var target = kart.wheelFR.transform.position + kart.Motor.forward* aiDetectLength + Vector3.up;
				    Gizmos.DrawLine(kart.wheelFR.transform.position + Vector3.up, target);
                }
			    if (isAutoCorrectDir)
				{
					Gizmos.color = Color.yellow;
					var target = transform.position + autoCorrectDir * 50.0f + Vector3.up;
					Gizmos.DrawLine(transform.position + Vector3.up, target);
				}
			}
		}
	}
}
