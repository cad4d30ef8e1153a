/*
 * Watches an enabled kart on each timer update and adds a ResetEffect when it is stuck or facing
 * the wrong way. A kart at speed 5 or less for over 3 seconds in a row is reset, and so is a
 * grounded kart moving above speed 1 whose forward is more than 160 degrees from the road
 * direction. While kart.Enable is false the stuck timer is held at zero.
 */
using UnityEngine;

namespace Jalledex
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(KartController))]
    public class KartLimitController : TimerBehaviour
    {
        private KartController kart;

        private WaypointAIController controller;

        private float stuckTime = 0.0f;

        // Use this for initialization
        protected override void Start()
        {
            base.Start();
            kart = GetComponent<KartController>();
            controller = GetComponent<WaypointAIController>();
        }

        protected void Reset()
        {
            Util.GetOrAddComponent<ResetEffect>(kart.gameObject);
        }

        void CheckStuck(float deltaTime)
        {
			// At speed 3 with 0.02 s steps, about 151 steps push stuckTime past 3 and trigger a
			// reset; any step above speed 5 starts the count over.
			if (kart.CurrentSpeed <= 5)
            {
                stuckTime += deltaTime;
            }
            else
            {
                stuckTime = 0;
            }
            //kart stuck over 3 seconds
            if (stuckTime > 3)
            {
                stuckTime = 0;
                Reset();
            }
        }

        void CheckDirection(float deltaTime)
        {
            // The direction check runs only on every third frame.
            if (Time.frameCount % 3 != 0) return;

            Vector3 roadForward = controller.roadDirection;
            Vector3 kartPos = transform.position + Vector3.up;

            if (kart.CurrentSpeed > 1 && kart.IsGrounded && Mathf.Abs(Vector3.Angle(roadForward, transform.forward)) > 160)
            {
                Reset();
            }
        }

        bool OnTimerUpdate(float deltaTime)
        {
            if (!kart.Enable)
            {
                stuckTime = 0;
                return true;
            }
            CheckStuck(deltaTime);
            CheckDirection(deltaTime);

            return true;
        }
    }
}
