/*
 * AI steering for a kart following the waypoint circuit. Each timer update advances racingDistance
 * along the path and picks a look-ahead target whose distance grows with speed. The signed angle
 * to that target becomes a steer value, which is smoothed against the kart's current steer before
 * Move. During the first delayTime it moves without steering.
 */
using UnityEngine;
using Jalledex;

namespace Jalledex
{
	[RequireComponent(typeof(KartController))]
	[TimerPriority(5)]
	public class WaypointAIController : TimerBehaviour
	{
		public float racingDistance = 0f;
		public float delayTime = 0f;
		public float steer = 0f;
		public bool isBlocked = false;
		public float forwardFactor = 0.6f;
		public float forwardDistance = 8f;
		public float forwardMaxDistance = 100f;
		public float steerSensitivity = 30f;

		//当前路面方向
		public Vector3 roadDirection {
			// Path direction from the current track distance to 5 units ahead.
			get{ return GetRoadDirection(5f);}
		}
		//获取路面方向
		public Vector3 GetRoadDirection(float distance)
		{
			return (Singleton<WaypointPathFinding>.Instance.GetSmoothPoint(racingDistance + distance) - Singleton<WaypointPathFinding>.Instance.GetSmoothPoint(racingDistance)).normalized;
		}
		//目标方向
		public Vector3 targetDirection{ get; private set;}
		//目标位置
		public Vector3 targetPosition{get; private set;}


		public KartController kartController{ get; private set;}

		protected override void Start()
		{
			base.Start();
			kartController = GetComponent<KartController>();
		}
		//更新距离
		protected void UpdateDistance()
		{
			float pointOffsetDistance = Singleton<WaypointPathFinding>.Instance.CalculatePointOffsetDistance(racingDistance, this.kartController.transform.position);
			// Only positive offsets are added, so this method never moves racingDistance backward.
			if (pointOffsetDistance > 0f)
			{
				racingDistance += pointOffsetDistance;
			}
			// Look-ahead grows with speed and is capped: speed 20 gives 8 + 20 × 0.6 = 20 units,
			// while speed 200 gives 128, capped to 100.
			float targetDistance = racingDistance + Mathf.Min(forwardMaxDistance, forwardDistance + (kartController.CurrentSpeed * forwardFactor));
			Vector3 smoothPoint = Singleton<WaypointPathFinding>.Instance.GetSmoothPoint(targetDistance);
			targetDirection = smoothPoint - kartController.Motor.position;
			targetDirection = targetDirection.normalized;
			targetPosition = smoothPoint;
		}
		//在指定目标方向下，理想的移动角度
		protected float GetPerfectAngle(Vector3 targetDirection)
		{
			Vector3 forward = kartController.Motor.forward;
			Vector3 from = new Vector3(targetDirection.x, 0f, targetDirection.z);
			Vector3 to = new Vector3(forward.x, 0f, forward.z);
			float angle = Vector3.Angle(from, to);
			// Both vectors are flattened to XZ. The cross product's y is positive when the target
			// lies to the kart's right, so right turns come out positive, and Sign of 0 is 1.
			float sign = Mathf.Sign(Vector3.Cross(to, from).y);
			return angle * sign;
		}
		//当前目标方向下，理想的移动角度
		protected float GetPerfectAngle()
		{
			return GetPerfectAngle(targetDirection);
		}

		//获取方向盘
		protected float GetPerfectSteer(Vector3 targetDirection, float deltaTime)
		{
			float perfectAngle = GetPerfectAngle(targetDirection);
			float abs = Mathf.Abs(perfectAngle);
			float sign = Mathf.Sign(perfectAngle);
			float steer = 0f;
			// At or beyond steerSensitivity degrees the result is full lock, so -45° against 30
			// gives -1; smaller angles defer to KartController.GetSteer.
			if (Mathf.Abs(abs) >= steerSensitivity)
			{
				steer = sign;
			}
			else
			{
				steer = kartController.GetSteer(abs, deltaTime) * sign;
			}
			return steer;
		}
		//获取当前目标方向下，方向盘
		protected float GetPerfectSteer(float deltaTime)
		{
			return GetPerfectSteer(targetDirection, deltaTime);
		}
		//获取平滑方向盘
		protected float GetSmoothSteer(float steer, float deltaTime, float smooth = 60f)
		{
			// The blend factor scales with the gap. With deltaTime 0.02 and smooth 60, a gap of
			// 0.5 gives t = 0.6, while a gap of 1 gives 1.2, which Lerp clamps, so the target is
			// reached at once.
			return Mathf.Lerp(kartController.Steer, steer, deltaTime * Mathf.Abs(kartController.Steer - steer) * smooth);
		}

		protected virtual void UpdateController(float deltaTime)
		{
			steer = GetSmoothSteer(GetPerfectSteer(deltaTime), deltaTime, 60f);
			kartController.Move(steer, 1f, 0f);
		}
		protected bool OnTimerUpdate(float deltaTime)
		{
			if(!kartController.enabled||deltaTime<=0f)
				return true;
			if(UpdateTimer.PassedTime<delayTime)
			{
				//进入赛道的过程
				kartController.Move(0f, 1f, 0f);
				return true;
			}
			UpdateDistance();
			UpdateController(deltaTime);
			return true;
		}

		void OnDrawGizmosSelected ()
		{

		}
	}
}
