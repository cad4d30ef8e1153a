/*
 * Moves a pooled missile toward a target kart each frame, following the track's waypoint path
 * while far away and flying straight once within StraightDistance of the aim point. Execute must
 * be called first to set the start position, speeds, target and completion callback; Update then
 * accelerates the missile up to MaxSpeed and keeps its distance along the circuit in step. When
 * the target is reached or gone, Finished returns the object to the pool and invokes the callback
 * once with the launching kart, the target transform and a completion flag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Jalledex
{
    public class MissileTracking : MonoBehaviour
    {
        /// <summary>
        /// Added along the circuit's up vector while path following, lifting the flight direction
        /// above the track.
        /// </summary>
        public const float SuspendHeight = 4f;
        /// <summary>
        /// Within this straight-line distance of the aim point the missile stops following the path
        /// and homes directly.
        /// </summary>
        public const float StraightDistance = 20f;//直线追踪距离
        public const float MaxSpeed = 400f;

        private float currentSpeed;
        private float accelSpeed;
        private float circuitDistance;//当前赛道的行驶距离

        /// <summary>
        /// Aim point offset from the target's position, 1.5 units up unless SetTargetOffset
        /// replaces it.
        /// </summary>
        private Vector3 targetOffset = new Vector3(0, 1.5f, 0);
        private Transform targetTransform;
        private KartRole targetRole;
        private KartRole kartRole;
        private Text text;
        /// <summary>
        /// Cleared after its first call, so Finished reports to the callback at most once per
        /// Execute.
        /// </summary>
        private Action<KartRole, Transform, bool> completeCallback; 

        public void Execute(Text text, KartRole kartRole, Vector3 startPosition, float circuitDistance, float initSpeed, float accelSpeed, 
            KartRole target, Action<KartRole, Transform, bool> callback)
        {
            this.text = text;
            this.kartRole = kartRole;

            transform.position = startPosition;
            this.circuitDistance = circuitDistance;
            targetRole = target;
            // target must be non-null here, since its transform is read at once.
            targetTransform = target.transform;
            currentSpeed = initSpeed;
            this.accelSpeed = accelSpeed;
            this.completeCallback = callback;
        }

        public void SetTargetOffset(Vector3 offset)
        {
            targetOffset = offset;
        }

        public void Finished(bool complete)
        {
            BasePool<GameObjectPool,GameObject>.DestroyObject(gameObject);
            if (completeCallback != null)
            {
                completeCallback(kartRole, targetTransform, complete);
                completeCallback = null;
            }
        }

        void Update()
        {
            // Unity's overloaded null check also catches a destroyed target, which ends the
            // missile as complete.
            if (targetTransform == null)
            {
                Finished(true);
                return;
            }
            // Speed grows by accelSpeed per second and is capped at MaxSpeed; e.g. 100 + 50 * 0.02
            // gives 101 for a 20 ms frame.
            currentSpeed = Mathf.Min(MaxSpeed, currentSpeed + accelSpeed * Time.deltaTime);
            float moveDelta = currentSpeed * Time.deltaTime;
            Vector3 targetPosition = targetTransform.position + targetOffset;
            bool textCanUse = text != null;
            float distance = Vector3.Distance(transform.position, targetPosition);
            if (distance <= StraightDistance)
            {
                Vector3 direction = targetPosition - transform.position;
                float delta = direction.magnitude;
                // Adds the step taken, so the stored track distance keeps up with the missile.
                circuitDistance += moveDelta;
                transform.position += direction.normalized * moveDelta;
                transform.forward = direction;
                // Finishes once the remaining gap is shorter than this frame's step, e.g. 3 units
                // left with a 5-unit step.
                if (delta < moveDelta)
                {
                    Finished(true);
                }
            }
            else
            {
                // Re-syncs the stored track distance with the missile's actual position; only
                // positive corrections are applied, so circuitDistance never decreases here.
                float offset = WaypointPathFinding.Instance.CalculatePointOffsetDistance(circuitDistance, transform.position);//同步赛道距离
                if (offset > 0)
                    circuitDistance += offset;
                // Aims at a track point StraightDistance plus this frame's step ahead, e.g. 100 +
                // 5 + 20 = 125 along the circuit.
                float smoothDistance = circuitDistance + moveDelta + StraightDistance;//超前赛道距离
                Vector3 smoothPoint = WaypointPathFinding.Instance.GetSmoothPoint(smoothDistance);
                Vector3 direction = smoothPoint - transform.position;
                direction += WaypointPathFinding.Instance.GetCircuitUp(smoothDistance) * SuspendHeight;
                direction = direction.normalized;
                transform.position += direction * moveDelta;
                transform.forward = direction;
                if (textCanUse)
                {
                    // While path following, the number shown is the gap along the track to the
                    // target's racing distance rather than the straight-line distance.
                    distance = WaypointPathFinding.Instance.CalculateDistanceInterval(circuitDistance, targetRole.racingDistance);//计算赛道间距
                }
            }
            // Cast to int before display, so the fraction is dropped.
            if (textCanUse)
                text.text = ((int)distance).ToString();
        }

    }
}
