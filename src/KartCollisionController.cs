/*
 * Responds to a kart's collisions with scenery. A contact counts only if it is not on layer 9, 10
 * or 15, its normal is more than 20 degrees from the kart's up, and it lies in front of the kart.
 * A head-on hit, whose normal is within startResetAngle of the kart's backward direction, runs
 * ApplyReset, a one-second slide and turn toward the waypoint path with control disabled; a
 * glancing hit that persists steers the motor toward the AI target direction and cuts its speed.
 * isHandling keeps one response running at a time.
 */
using System.Collections;
using UnityEngine;

namespace Jalledex
{
    [DisallowMultipleComponent]
    public class KartCollisionController : Behaviour
    {
        /// <summary>
        /// Degrees: a hit whose normal lies within this angle of the kart's backward direction
        /// counts as head-on and triggers a reset.
        /// </summary>
        public float startResetAngle = 50;

        /// <summary>
        /// Lerp factor from the motor's forward toward the waypoint target direction on a glancing
        /// hit; 0.3 moves 30% of the way.
        /// </summary>
        public float collideRotate = 0.3f;

        private KartRole kartRole;

        private KartController kart;

        private KartCamera kartCamera;

        private KartLimitController limit;

        private WaypointAIController waypointController;

        /// <summary>
        /// Set while a hit is handled; new collisions are ignored until it clears, which ApplyReset
        /// does only when it finishes.
        /// </summary>
        private bool isHandling = false;

        /// <summary>
        /// Gates the hit effect; ApplyReset clears it when the kart is airborne.
        /// </summary>
        private bool isHitEffect = false;

        private float lastAudioTime = 0.0f;

        private void Start()
        {
            Collider collider = GetComponent<Collider>();
            // The kart's components are found through this object's Collider, so one is expected
            // on the same object.
            this.kartRole = Utility.GetKartComponent<KartRole>(collider);
            this.kart = Utility.GetKartComponent<KartController>(collider);
            this.limit = Utility.GetKartComponent<KartLimitController>(collider);
            this.waypointController = Utility.GetKartComponent<WaypointAIController>(collider);
            // The main camera's KartCamera is later compared with the kart to tell whether this is
            // the player.
            this.kartCamera = Camera.main.GetComponent<KartCamera>();
        }

        private bool IsValidHit(ContactPoint hitContact)
        {
            if (hitContact.otherCollider.gameObject.layer == 9)
            {
                return false;
            }
            if (hitContact.otherCollider.gameObject.layer == 15)
            {
                return false;
            }
            if (hitContact.otherCollider.gameObject.layer == 10)
            {
                return false;
            }

            //ignore empty ground hit
            if (Mathf.Abs(Vector3.Angle(hitContact.normal, kart.transform.up)) <= 20)
            {
                return false;
            }

            //ignore behind ground hit
            if (kart.transform.InverseTransformPoint(hitContact.point).z < 0)
            {
                return false;
            }

            return true;
        }

        private void PlayAudio()
        {
            if (!kartRole.IsPlayer) return;

            // At most one sound every half second, and only for the player.
            if (Time.time - lastAudioTime > 0.5f)
            {
                lastAudioTime = Time.time;
                Utility.PlayAudioEffect(kartRole, "Audio/zhuangche.mp3");
            }
        }

        void ApplyRotateForce(Vector3 normal)
        {
            // Blends headings: with collideRotate 0.3 the new forward is 70% the current one and
            // 30% the target direction, then flattened to the horizontal.
            Vector3 forward = Vector3.Lerp(kart.Motor.forward, waypointController.targetDirection, collideRotate);
            forward.y = 0;
            kart.Motor.forward = forward;
            // Keeps 60% of the speed along the new heading: a speed of 20 becomes 12.
            kart.Motor.velocity = kart.Motor.velocity.magnitude *0.6f* forward.normalized;
            //send SendMessage to 'OnHitWall' to AI
            isHandling = false;
            kart.SendMessage("OnHitWall", SendMessageOptions.DontRequireReceiver);
        }

        private void ApplyEffect(Vector3 position)
        {
            // The effect is only spawned when the kart body is on screen.
            bool isVisible = kart.BodyRenderer!=null && kart.BodyRenderer.isVisible;
            if (!isHitEffect || !isVisible) return;

            GameObject effectPrefab = Singleton<GameAssetMgr>.Instance.gameConfig.collideEffect;
            GameObject effect = BasePool<GameObjectPool, GameObject>.Instantiate(effectPrefab, position, Quaternion.identity);
            effect.transform.forward = -kart.transform.forward;
            if (effect != null)
            {
                effect.AddComponent<AutoDestroyEffect>();
            }
            PlayAudio();
        }

        private IEnumerator ApplyReset(Vector3 normal)
        {
            // An airborne kart is not reset; both flags clear so later hits are handled again.
            if(!kart.IsGrounded)
            {
                isHitEffect = false;
                isHandling = false;
                yield break;
            }
            limit.enabled = false;
            kart.Enable = false;
            // The player's kart is the one the camera follows; its camera is disabled during the
            // reset.
            bool isPlayer = kartCamera.carObj == kart.gameObject;
            if (isPlayer)
            {
                kartCamera.Enable = false;
                PlayAudio();
            }
            
            float passedTime = 0.0f;
            float totalTime = 1.0f;
            float speed = 2.5f;

            Transform kartTransform = kart.transform;

            // Aims at a point 20 units further along the path than the kart's racing distance.
            Vector3 target = WaypointPathFinding.Instance.GetSmoothPoint(kartRole.racingDistance + 20);


            // The kart slides 2.5 units per second for one second along the flattened normal, so
            // it stops 2.5 units away.
            Vector3 stopPosition = kartTransform.position + normal * speed * totalTime;

            Vector3 dstForward = (target - stopPosition).normalized;

            Quaternion srcRotation = transform.rotation;
            Quaternion dstRotation = srcRotation * Quaternion.FromToRotation(kartTransform.forward, dstForward);

            float srcRotateY = srcRotation.eulerAngles.y;
            // Since eulerAngles.y lies in 0 to 360, 720 is added: going from 90 to a heading of
            // 180, the lerp runs from 90 to 900, spinning the kart 810 degrees before it settles
            // on the heading.
            float dstRotateY = dstRotation.eulerAngles.y + (dstRotation.eulerAngles.y < 0 ? 360 : 720);

            while (passedTime < totalTime)
            {
                float deltaTime = kart.RootTimer.deltaTime;
                passedTime += deltaTime;

                kartTransform.localPosition += normal * speed * deltaTime;

                Vector3 angles = kartTransform.eulerAngles;
                angles.y = Mathf.Lerp(srcRotateY, dstRotateY, passedTime / totalTime);
                kartTransform.eulerAngles = angles;

                yield return null;
            }

            // After the slide, the motor is synced from the transform and both get dstForward
            // exactly, before control and the limit controller are re-enabled.
            kart.Motor.SyncTransformFromKart();
            kart.Motor.forward = dstForward;
            kart.transform.forward = dstForward;
            
            kart.Enable = true;
            limit.enabled = true;
            isHandling = false;

            if (isPlayer)
            {
                kartCamera.Enable = true;
            }
        }

        /// <summary>
        /// On first contact only a head-on hit starts a reset; a glancing hit clears isHandling at
        /// once, gets the hit effect and is left to OnCollisionStay.
        /// </summary>
        private void OnCollisionEnter(Collision collision)
        {
            if (!this.enabled) return;
            if (isHandling) return;
            if (kart == null) return;

            foreach (ContactPoint hitContact in collision.contacts)
            { 
                if (IsValidHit(hitContact))
                {
                    isHandling = true;
                    isHitEffect = true;

                    bool isStartReset = Mathf.Abs(Vector3.Angle(hitContact.normal, -transform.forward)) <= startResetAngle;
                    Vector3 normal = hitContact.normal;
                    normal.y = 0;

                    if (isStartReset)
                    {
                        kartRole.StartCoroutine(ApplyReset(normal));
                    }
                    else
                    {
                        isHandling = false;
                    }
                    if (isHitEffect) ApplyEffect(hitContact.point);
                    // One contact of the collision is handled.
                    break;
                }
            }
        }
        
        /// <summary>
        /// While contact lasts, a glancing hit is steered away through ApplyRotateForce on each
        /// call, and a head-on one starts a reset as in OnCollisionEnter.
        /// </summary>
        private void OnCollisionStay(Collision collision)
        {
            if (!this.enabled) return;
            if (isHandling) return;
            if (kart == null) return;
            
            foreach (ContactPoint hitContact in collision.contacts)
            {
                if (IsValidHit(hitContact))
                {
                    isHandling = true;
                    isHitEffect = true;

                    bool isStartReset = Mathf.Abs(Vector3.Angle(hitContact.normal, -transform.forward)) <= startResetAngle;
                    Vector3 normal = hitContact.normal;
                    normal.y = 0;

                    if (!isStartReset)
                    {
                        ApplyRotateForce(normal);
                    }
                    else
                    {
                        kartRole.StartCoroutine(ApplyReset(normal));
                    }
                    if (isHitEffect) ApplyEffect(hitContact.point);
                    // One contact of the collision is handled.
                    break;
                }
            }
        }
    }
}
