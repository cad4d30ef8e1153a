/*
 * Drives an arcade kart whose motion lives on a separate Rigidbody owned by KartMotor, while
 * KartController turns input into velocity changes on that body. Move stores clamped steer and
 * thrust. In each fixed step the controller applies thrust, then subtracts traction, then steers,
 * then clamps speed. In each update it refreshes wheel ground contact on every other frame and
 * spins the wheel meshes. KartMotor is added in Awake; it moves the Rigidbody's object out of the
 * kart, copies the kart's sphere colliders onto it and adds gravity. It then eases the visible
 * kart transform toward the body. The wheels array only exists after Start, so the wheel methods
 * depend on Start having run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Jalledex
{
    /// <summary>
    /// State for one wheel. Only transform is set in the inspector; the other fields are filled at
    /// runtime. rotateAngles holds the spin on x and the steer yaw on y, and both are written to
    /// the mesh together.
    /// </summary>
    [Serializable]
    public class Wheel
    {
        [SerializeField]
        public Transform transform;
        [NonSerialized]
        public GroundMaterial groundMaterial;
        [NonSerialized]
        public bool isGrounded;
        [NonSerialized]
        public SphereCollider collider;
        [NonSerialized]
        public RaycastHit raycastHit;
        [NonSerialized]
        public bool isLeft;
        [HideInInspector]
        public Vector3 rotateAngles = new Vector3();
        [HideInInspector]
        public float originRotateY = 0;
    }

    [DisallowMultipleComponent]
    [TimerPriority(2)]
    public class KartController : TimerBehaviour
    {
        /// <summary>
        /// A layer index, turned into a raycast mask with 1 &lt;&lt; groundLayer.
        /// </summary>
        public int groundLayer = 10;
        public float gravity = 5;
        public float airForce = 20;

        public float maxSpeed = 30;
        public float accelSpeed = 1;
        public float accelDotScale = 3;
        [Range(0, 1)]
        public float accelDotHold = 0.9f;
        public float maxSteerAngle = 30;
        public float steerSpeed = 0.9f;
        [Range(0, 1)]
        public float rotateSpeed = 1;
        [Range(0, 1)]
        public float decelerationSpeed = 0.5f;
        public float traction = 2;
        [Range(0, 1)]
        public float groundTractionFactor = 1f;
        /// <summary>
        /// Multiplies the target top speed while drifting. It fades in over the first second of
        /// drift through driftTime.
        /// </summary>
        [Range(0, 1)]
        public float driftDeceleration = 0.9f;
        public float driftSlope = 1;

        /// <summary>
        /// A drift starts only when speed is at least startDriftSpeed and the angle between facing
        /// and velocity is at least startDriftAngle degrees.
        /// </summary>
        public float startDriftAngle = 25;
        public float startDriftSpeed = 30;

        public Transform bodyTransform;
        public Wheel wheelFL;
        public Wheel wheelFR;
        public Wheel wheelBL;
        public Wheel wheelBR;

        /// <summary>
        /// Its local position becomes the Rigidbody's centerOfMass when the motor is linked to this
        /// kart.
        /// </summary>
        public Transform centerOfMess;

        public event Action<float> OnDriftCallback;

        /// <summary>
        /// Always in the order FL, FR, BL, BR, and built in Start.
        /// </summary>
        internal Wheel[] wheels;

        private KartMotor motor;

        /// <summary>
        /// The goal that maxSpeed eases toward; maxSpeed itself is rewritten on every grounded
        /// step.
        /// </summary>
        private float targetMaxSpeed;

        private float thrust = 0;
        private float steer = 0;

        internal bool isDrift = false;
        /// <summary>
        /// Seconds of continuous drift. As a Lerp parameter it is clamped to 1, so the full drift
        /// slowdown applies after one second.
        /// </summary>
        private float driftTime = 0f;
        /// <summary>
        /// Seconds spent on ground that has some deceleration. Like driftTime, it reaches full
        /// effect after one second.
        /// </summary>
        private float groundDecelerationTime;

        public float MaxSpeed
        {
            get
            {
                return maxSpeed;
            }
        }
        public float TargetMaxSpeed
        {
            get
            {
                return targetMaxSpeed;
            }
            set
            {
                targetMaxSpeed = value;
            }
        }
        public float CurrentSpeed
        {
            get;
            set;
        }

        public float MaxSteerAngle
        {
            get
            {
                return maxSteerAngle;
            }
        }
        public float Thrust
        {
            get
            {
                return thrust;
            }
        }
        public float Steer
        {
            get
            {
                return steer;
            }
        }
        public KartMotor Motor
        {
            get
            {
                return motor;
            }
        }

        public bool IsGrounded
        { 
            get
            {
                return isGrounded;
            }
        }

        public bool IsDrift
        {
            get
            {
                return isDrift;
            }
        }

        /// <summary>
        /// Raised from Move, and only when the clamped steer or thrust actually changes.
        /// </summary>
        public System.Action<float, float> OnMoveChanged;

        bool isGrounded = true;

        public Renderer BodyRenderer
        {
            get;
            private set;
        }

        public bool UseVisualVelForward
        {
            get;
            set;
        }

        /// <summary>
        /// The setter for motor.kart looks up a child Rigidbody and BoxCollider, so the kart needs
        /// both before Awake runs.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            this.TargetMaxSpeed = this.MaxSpeed;

            this.motor = this.gameObject.AddComponent<KartMotor>();
            this.motor.kart = this;
        }

        /// <summary>
        /// Clears speed, drift timers and input so that enabling again starts from rest. Disabling
        /// the motor hides the physics object.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();

            this.CurrentSpeed = 0;
            this.isGrounded = false;

            this.isDrift = false;
            this.driftTime = 0;
            this.groundDecelerationTime = 0;

            this.steer = 0;
            this.thrust = 0;
            this.motor.enabled = false;
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            this.motor.enabled = true;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // The physics object is no longer a child of the kart, so it has to be destroyed
            // separately.
            if (this.motor != null) {
                GameObject.Destroy(this.motor.PhysicsGameObject);
                this.motor = null;
            }
        }

        protected override void Start()
        {
            base.Start();

            this.wheels = new Wheel[4];
            this.wheels [0] = this.wheelFL;
            this.wheels [1] = this.wheelFR;
            this.wheels [2] = this.wheelBL;
            this.wheels [3] = this.wheelBR;

            // Only the left wheels are marked; ApplyWheelRotation uses the mark to mirror the spin
            // direction.
            if (this.wheelFL != null) {
                this.wheelFL.isLeft = true;
            }
            if (this.wheelBL != null) {
                this.wheelBL.isLeft = true;
            }

            this.BodyRenderer = this.bodyTransform.GetComponentInChildren<Renderer>();
            for(int i = 0; i < this.wheels.Length; i++) {
                var wh = this.wheels [i];
                // The collider is looked up before the wheel is re-parented, so it is the one
                // under the wheel's own transform.
                wh.collider = wh.transform == null ? null : wh.transform.GetComponentInChildren<SphereCollider>();

                if (wh.transform != null) {
                    // The authored yaw is kept as the base that steering angles are added to.
                    wh.originRotateY = wh.transform.localEulerAngles.y;
                    var ef = wh.transform.GetComponent<WheelEffects>();
                    if (ef != null) {
                        ef.SetKartController(this, wh);
                    }
                    // Re-parenting under the body keeps the world pose and makes the wheels follow
                    // the drift lean.
                    wh.transform.SetParent(bodyTransform, true);
                }
            }
        }
        /// <summary>
        /// A linear search over the four wheels that returns null when no wheel uses the given
        /// transform.
        /// </summary>
        public Wheel GetWheel(Transform transform)
        {
            for(int i = 0; i < this.wheels.Length; i++)
            {
                var wh = this.wheels[i];
                if(wh.transform == transform)
                {
                    return wh;
                }
            }
            return null;
        }

        /// <summary>
        /// Casts a ray from each wheel collider's center along the kart's down direction, with a
        /// length of the scaled radius plus 0.1. For example, radius 0.3 at scale 1 gives 0.4. The
        /// ground material is fetched again only when the surface changes, and it is kept as it was
        /// if no manager exists. Returns true when at least one wheel touches ground.
        /// </summary>
        private bool UpdateWheel()
        {
            int groundCnt = 0;
            for(int i = 0; i < this.wheels.Length; i++) {
                var wh = this.wheels[i];

                if (wh.collider == null) {
                    continue;
                }

                Vector3 pos = wh.collider.transform.position + wh.collider.center;
                float dis = (wh.collider.radius * wh.collider.transform.lossyScale.y) + 0.1f;
                wh.isGrounded = Physics.Raycast(pos, -this.transform.up, out wh.raycastHit, dis, 1 << this.groundLayer);

                var mat = wh.isGrounded ? wh.raycastHit.collider.sharedMaterial : null;
                if (wh.isGrounded) {
                    groundCnt++;
                    if (wh.groundMaterial == null || mat != wh.groundMaterial.physicMaterial) {
                        if (GroundMaterialManager.Instance != null) {
                            wh.groundMaterial = GroundMaterialManager.Instance.GetGroundMaterial(mat);
                        }
                    }
                } else {
                    wh.groundMaterial = null;
                }
            }
            return groundCnt > 0;
        }
        /// <summary>
        /// Casts one ray of length 0.3 from the kart's origin and copies that hit, and its
        /// material, to every wheel that has a collider. It does not set the wheels' isGrounded
        /// flags.
        /// </summary>
        private bool UpdateBodyWheel()
        {
            float dis = 0.3f;
            RaycastHit hit;
            bool isGrounded = Physics.Raycast(this.transform.position, -this.transform.up, out hit, dis, 1 << this.groundLayer);

            var mat = isGrounded ? hit.collider.sharedMaterial : null;
            for(int i = 0; i < this.wheels.Length; i++) {
                var wh = this.wheels[i];

                if (wh.collider == null) {
                    continue;
                }
                wh.raycastHit = hit;

                if (isGrounded) {
                    if (wh.groundMaterial == null || mat != wh.groundMaterial.physicMaterial) {
                        if (GroundMaterialManager.Instance != null) {
                            wh.groundMaterial = GroundMaterialManager.Instance.GetGroundMaterial(mat);
                        }
                    }
                } else {
                    wh.groundMaterial = null;
                }
            }
            return isGrounded;
        }

        private bool UpdateWheels()
        {
            return UpdateWheel();
        }

        /// <summary>
        /// Steps with zero or negative length are ignored. Ground contact is refreshed only on even
        /// frame counts, so IsGrounded can be one frame old, but the wheels spin on every call.
        /// </summary>
        protected bool OnTimerUpdate(float deltaTime)
        {
            if(deltaTime <= 0) {
                return true;
            }
            if ((Time.frameCount % 2) == 0) {
                this.isGrounded = this.UpdateWheels();
            }

            this.ApplyWheelRotation(deltaTime);

            return true;
        }
        /// <summary>
        /// Thrust comes before traction so that the drag works on the new velocity. Steering comes
        /// next, and the speed clamp comes last.
        /// </summary>
        protected bool OnTimerFixedUpdate(float deltaTime)
        {
            if(deltaTime <= 0) {
                return true;
            }
            this.ApplyThrust(deltaTime);

            this.motor.velocity -= this.GetTractionVelocity(this.traction, deltaTime);

            this.ApplySteering(deltaTime);

            // CurrentSpeed was last set in ApplyThrust, before traction. When the kart is airborne
            // ApplyThrust returns early, so this check uses the last grounded speed.
            if(this.CurrentSpeed >= this.maxSpeed) {
                this.CurrentSpeed = this.maxSpeed;
                this.motor.velocity = this.motor.velocity.normalized * this.maxSpeed;
            }
            return true;
        }

        private void ApplyWheelRotation(float deltaTime)
        {
            // Degrees per call are the sign of the local forward velocity × 45 × step × speed. At
            // speed 10 and a step of 0.02 that is 9 degrees, and the sign makes the wheels spin
            // backwards when reversing.
            float angle = Mathf.Sign(this.transform.InverseTransformDirection(this.motor.velocity).z) * (deltaTime * 45.0f) * this.CurrentSpeed;
            for(int i = 0; i < this.wheels.Length; i++) {
                var wheel = this.wheels [i];
                if (wheel.transform == null) {
                    continue;
                }
                var rot = (wheel.isLeft ? 1 : -1) * angle;
                // The remainder keeps the angle within ±360 so it does not grow without bound.
                wheel.rotateAngles.x = ((wheel.rotateAngles.x + rot) % 360);
                
                // Writes both the spin and the steer yaw that SteerWheelVisual stored.
                wheel.transform.localEulerAngles = wheel.rotateAngles;
            }
        }

        private void SteerWheelVisual(Wheel wheel, float steerAngle)
        {
            if(wheel.transform == null || float.IsNaN(steerAngle)) {
                return;
            }
            // Only stores the yaw; the next ApplyWheelRotation writes it to the mesh.
            wheel.rotateAngles.y = wheel.originRotateY + steerAngle;

        }

        /// <summary>
        /// Returns the velocity to subtract: the local forward part scaled by tractionForward and
        /// the sideways part by driftTraction, turned back to world space and multiplied by the
        /// step length. Vertical velocity is left alone. With traction 2 and decelerationSpeed 0.5,
        /// grounded is 0.15, idle is 1 and drift is 1.5. With no thrust the forward rate is then
        /// 1.15 per second, and at full thrust it is 0.15.
        /// </summary>
        private Vector3 GetTractionVelocity(float totalTraction, float deltaTime)
        {
            float groundedTraction = Mathf.Lerp(0.1f, totalTraction * 0.1f, this.decelerationSpeed);
            float idleTraction = Mathf.Lerp(0, totalTraction, this.decelerationSpeed);

            float driftTraction = Mathf.Lerp(1, totalTraction, this.decelerationSpeed);
            float tractionForward = groundedTraction + (1 - Mathf.Abs(this.thrust)) * idleTraction;


            var localVelocity = this.transform.InverseTransformDirection(this.motor.velocity);
            Vector3 tractionVel = Vector3.zero;
            tractionVel.z = localVelocity.z * tractionForward;
            tractionVel.x = localVelocity.x * driftTraction;

            tractionVel = this.transform.TransformDirection(tractionVel);

            return tractionVel * deltaTime;
        }

        private void ApplyThrust(float deltaTime)
        {
            if (!this.isGrounded) {
                return;
            }
            float accel = this.accelSpeed * deltaTime;

            // Lerp clamps driftTime to 1, so after one second of drift the target is
            // targetMaxSpeed × driftDeceleration.
            float targetMaxSpeed = Mathf.Lerp(this.targetMaxSpeed, this.targetMaxSpeed * (this.IsDrift ? this.driftDeceleration : 1f), this.driftTime);

            // CalcGroundDeceleration also advances groundDecelerationTime, so it should run only
            // once per step.
            float groundDec = 1 - this.CalcGroundDeceleration(deltaTime);
            targetMaxSpeed = Mathf.Lerp(targetMaxSpeed, targetMaxSpeed * groundDec, this.groundDecelerationTime);//平面によって減速する
            accel = Mathf.Lerp(accel, accel * groundDec, this.groundDecelerationTime);
            
            // Eases the top speed by the acceleration fraction; with accelSpeed 1 and a step of
            // 0.02, 2% of the gap closes each step.
            this.maxSpeed = Mathf.Lerp(this.maxSpeed, targetMaxSpeed, accel);


            float dot;
            Vector3 force;
            {
                Vector3 vel = this.motor.velocity;
                dot = Vector3.Dot(vel.normalized, this.transform.forward);
                // Added straight to velocity, so thrust × accel is a velocity change along either
                // the kart's facing or the Rigidbody's facing.
                force
                    = (this.UseVisualVelForward ? this.transform.forward : this.motor.forward)
                        * (this.thrust * accel);
            }

            this.motor.velocity += force;

            // This is the full 3D magnitude, so falling or climbing counts as speed too.
            this.CurrentSpeed = this.motor.velocity.magnitude;

        }

        /// <summary>
        /// Averages deceleration over the wheels that have a ground material and leaves the others
        /// out. For example, 0.2 and 0.4 give 0.3 × groundTractionFactor. When the sum is 0 the
        /// timer resets and 0 is returned, which also covers the case where no wheel has a material
        /// and cnt is 0.
        /// </summary>
        public float CalcGroundDeceleration(float deltaTime)
        {
            float groundDec = 0;
            int cnt = 0;
            for(int i = 0; i < this.wheels.Length; i++) {
                var mt = this.wheels [i].groundMaterial;
                if (mt != null) {
                    groundDec += mt.deceleration;
                    cnt++;
                }
            }
            if(groundDec > 0) {
                this.groundDecelerationTime += deltaTime;

                groundDec = (groundDec / cnt) * this.groundTractionFactor;
            } else {
                this.groundDecelerationTime = 0;
            }
            return groundDec;
        }

        /// <summary>
        /// Steer input that would turn by wantedAngle this step; the inverse of GetSteerRotate.
        /// </summary>
        public float GetSteer(float wantedAngle, float deltaTime)
        {
            return wantedAngle / this.GetSteerRotate(deltaTime);
        }

        /// <summary>
        /// Degrees turned in one step at full steer. With the defaults and a step of 0.02, that is
        /// 30 × 0.02 × 2.8 = 1.68. The sign of the local forward velocity mirrors steering in
        /// reverse; Mathf.Sign gives 1 for a speed of 0.
        /// </summary>
        public float GetSteerRotate(float deltaTime)
        {
            return this.maxSteerAngle * deltaTime * (1 + (2 * this.steerSpeed)) *
                Mathf.Sign(this.transform.InverseTransformDirection(this.motor.velocity).z);
        }

        /// <summary>
        /// A counter like the camera's: true adds one, false takes one away, and the component runs
        /// only while the count is at least 1.
        /// </summary>
        public bool Enable
        {
            get
            {
                return enableCnt >= 1;
            }
            set
            {
                if (value) {
                    enableCnt++;
                }
                else {
                    enableCnt--;
                }
                if (enableCnt < 1) {
                    this.enabled = false;
                }
                else {
                    this.enabled = true;
                }
            }
        }

        private int enableCnt = 1;

        /// <summary>
        /// Turns an angle into its size of at most 180 degrees; for example, 270 becomes 90.
        /// </summary>
        private float GetMinAngle(float angle)
        {
            angle = Mathf.Abs(angle);
            if (angle > 180) {
                return 360.0f - angle;
            }
            return angle;
        }
        private void ApplySteering(float deltaTime)
        {
            float steerAngle = this.steer * this.maxSteerAngle;
            float driftLeanAngle = 20;
            var bodyRot = this.bodyTransform.localEulerAngles;
            // The slip angle in degrees between where the kart faces and where it moves, which the
            // drift check uses.
            float slipAngle = GetMinAngle(System.Math.Abs(Vector3.Angle(this.transform.forward, this.motor.velocity)));


            bool inDrift = false;
            // The Rigidbody turns only when the kart is grounded, moving faster than 1 and being
            // steered. It turns about its local y by steer × GetSteerRotate.
            if (Mathf.Abs(steerAngle) > 0 && this.CurrentSpeed > 1 && this.IsGrounded) {
                float rot = this.steer * this.GetSteerRotate(deltaTime);
                Quaternion qua = Quaternion.Euler(0, rot, 0);
                this.motor.rotation = this.motor.rotation * qua;
            }

            // Worked out again on every step. With the defaults, speed 32 and slip 30 start a
            // drift, but slip 20 does not.
            this.isDrift = this.CurrentSpeed >= startDriftSpeed && slipAngle >= startDriftAngle && this.IsGrounded;
            if (isDrift) {
                // The body leans toward ±20 degrees by the sign of the steer, and Mathf.Sign of 0
                // gives +20. Outside a drift it returns to 0 at twice the rate.
                bodyRot.y = Mathf.LerpAngle(bodyRot.y, Mathf.Sign(this.steer) * driftLeanAngle, driftSlope * deltaTime);
                inDrift = true;
                driftTime += deltaTime;
            } else {
                driftTime = 0;
            }

            if (!inDrift) {
                bodyRot.y = Mathf.LerpAngle(bodyRot.y, 0, 2 * driftSlope * deltaTime);
            }
            // The front wheels show steer plus body lean, and the rear wheels show only their
            // authored yaw.
            steerAngle += bodyRot.y;
            this.SteerWheelVisual(this.wheelFL, steerAngle);
            this.SteerWheelVisual(this.wheelFR, steerAngle);
            this.SteerWheelVisual(this.wheelBL, 0);
            this.SteerWheelVisual(this.wheelBR, 0);

            this.bodyTransform.localEulerAngles = bodyRot;

            // Listeners receive the step length once for each step spent drifting.
            if(isDrift && OnDriftCallback != null) {
                OnDriftCallback.Invoke(deltaTime);
            }

            Vector3 pos = this.transform.position + Vector3.up;
        }

        /// <summary>
        /// Steer and thrust are both clamped to ±1, and thrust is accel minus brake. For example,
        /// accel 1 and brake 0.5 give 0.5, while brake alone gives -1, which is reverse.
        /// </summary>
        public void Move(float steering, float accel, float brake)
        {
            float st = Mathf.Clamp(steering, -1, 1);
            float th = Mathf.Clamp(accel - brake, -1, 1);

            if(st != this.steer || th != this.thrust) {
                this.steer = st;
                this.thrust = th;
                if(this.OnMoveChanged != null) {
                    this.OnMoveChanged(this.steer, this.thrust);
                }
            }
        }
    }


    /// <summary>
    /// Owns the Rigidbody that actually simulates the kart. The kart's visible transform is eased
    /// toward that body on each fixed step.
    /// </summary>
    public class KartMotor : TimerBehaviour
    {
        protected KartController kart_;
        private Rigidbody body;
        private GameObject physicsGameObject;//物理演算用オブジェクト

        private Collider bodyCollider;
        private Collider[] wheelColliders;

        public int WheelLayer = 18;

        /// <summary>
        /// Static and shared by all motors: it maps each body's box collider to its motor. Get
        /// returns null for a collider that is not registered.
        /// </summary>
        private static Dictionary<Collider, KartMotor> motors = new Dictionary<Collider, KartMotor>();
        public static KartMotor Get(Collider c)
        {
            KartMotor ctrl = null;
            motors.TryGetValue(c, out ctrl);
            return ctrl;
        }

        public Vector3 centerOfMess
        {
            get
            {
                return this.kart_.centerOfMess != null ? this.kart_.centerOfMess.localPosition : Vector3.zero;
            }
        }

        /// <summary>
        /// Scaling by mass makes the force act as an acceleration, whatever the body's mass.
        /// </summary>
        public void AddForce(Vector3 force)
        {
            body.AddForce(force * this.body.mass);
        }

        public KartController kart
        {
            get
            {
                return kart_;
            }
            // Renames the body, moves its object to the kart's parent with its world pose kept,
            // and registers its box collider. The sphere search runs after this move, so it finds
            // only spheres still under the kart. Each one is copied onto the body on WheelLayer,
            // with the same pose, radius and center and the body collider's material.
            set
            {
                kart_ = value;

                body = kart_.gameObject.GetComponentInChildren<Rigidbody>();
                body.interpolation = RigidbodyInterpolation.None;
                bodyCollider = kart_.gameObject.GetComponentInChildren<BoxCollider>();
                body.centerOfMass = centerOfMess;

                body.name = kart_.transform.name + "_" + body.name;
                physicsGameObject = body.gameObject;
                physicsGameObject.transform.SetParent(kart_.transform.parent, true);

                motors[bodyCollider] = this;

                var cols = this.kart_.gameObject.GetComponentsInChildren<SphereCollider>();
                this.wheelColliders = new Collider[cols.Length];
                for(var i = 0; i < cols.Length; i++) {
                    var sp = cols [i];
                    
                    GameObject obj = new GameObject(sp.name);
                    var collider = obj.AddComponent<SphereCollider>();
                    obj.layer = this.WheelLayer;

                    obj.transform.SetParent(this.physicsGameObject.transform, false);
                    obj.transform.position = sp.transform.position;
                    obj.transform.rotation = sp.transform.rotation;
                    obj.transform.localScale = sp.transform.localScale;
                    collider.radius = sp.radius;
                    collider.center = sp.center;
                    collider.material = bodyCollider.material;

                    this.wheelColliders [i] = collider;
                }
            }
        }

        public GameObject PhysicsGameObject
        {
            get
            {
                return this.physicsGameObject;
            }
        }

        /// <summary>
        /// Brings the physics object back, clears its velocity and spin, and snaps the body to the
        /// kart's current pose.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();

            if (this.physicsGameObject != null) {
                this.physicsGameObject.SetActive(true);
            }
            this.velocity = Vector2.zero;
            if(this.body != null) {
                this.body.angularVelocity = Vector3.zero;
            }

            this.SyncTransformFromKart();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (this.physicsGameObject != null) {
                this.physicsGameObject.SetActive(false);
            }
        }

        protected override void OnDestroy()
        {
            motors.Remove(bodyCollider);
            base.OnDestroy();
        }

        public Vector3 position
        {
            get
            {
                return this.body.transform.position;
            }
        }
        public Vector3 forward
        {
            get
            {
                return this.body != null ? this.body.transform.forward : Vector3.zero;
            }
            set
            {
                if (this.body != null) {
                    this.body.transform.forward = value.normalized;
                }
            }
        }

        /// <summary>
        /// A local rotation; because the body's parent is the kart's parent, it is relative to that
        /// shared parent.
        /// </summary>
        public Quaternion rotation
        {
            get
            {
                return this.body.transform.localRotation;
            }
            set
            {
                this.body.transform.localRotation = value;
            }
        }

        public Vector3 velocity
        {
            get
            {
                return this.body != null ? this.body.velocity : Vector3.zero;
            }
            set
            {
                if (this.body != null) {
                    this.body.velocity = value;
                }
            }
        }

        /// <summary>
        /// Sets both the Transform and the Rigidbody pose, and copies the kart's local scale onto
        /// the physics object.
        /// </summary>
        public void SyncTransformFromKart()
        {
            if (this.kart == null) {
                return;
            }
            if (this.body != null) {
                var rb = this.body;
                var pos = this.kart.transform.position;
                this.physicsGameObject.transform.position = pos;
                rb.position = pos;
                var rot = this.kart.transform.rotation;
                this.physicsGameObject.transform.rotation = rot;
                rb.rotation = rot;
                this.physicsGameObject.transform.localScale = this.kart.transform.localScale;
            }
            this.forward = this.kart.transform.forward;
        }

        /// <summary>
        /// The reverse of SyncTransformFromKart, done at once without the easing of the fixed step.
        /// </summary>
        public void SyncTransformToKart()
        {
            this.kart.transform.position = this.body.position;
            this.kart.transform.rotation = this.body.rotation;
        }

        public void Move(Vector3 delta)
        {
            this.body.transform.localPosition += delta;
        }

        protected bool OnTimerFixedUpdate(float deltaTime)
        {
            //重力
            Vector3 down = this.kart.IsGrounded ? -this.body.transform.up : Vector3.down;
            // When grounded, gravity follows the body's down so the kart sticks to slopes. When
            // airborne it points world down with airForce added; the defaults give 25 units/s² in
            // the air.
            this.body.AddForce(down * this.kart.gravity * this.body.mass);
            if(!this.kart.IsGrounded) {
                this.body.AddForce(down * this.kart.airForce * this.body.mass);
            }


            {
                // With a blend of 0.1 + 0.05 × speed, speed 10 gives 0.6. Slerp clamps t to 1, so
                // at speed 18 or more the kart snaps to the body.
                var lerp = 0.1f + (kart.CurrentSpeed * 0.05f);
                this.kart.transform.position = Vector3.Slerp(
                    this.kart.transform.position,
                    this.position,
                    lerp);
            }

            {
                // The blend is 0.05 + 0.03 × speed, scaled by rotateSpeed; speed 10 with
                // rotateSpeed 1 gives 0.35, and Slerp clamps it at 1.
                var lerp = 0.05f + (kart.CurrentSpeed * 0.03f);

                lerp *= this.kart.rotateSpeed;
                this.kart.transform.rotation = Quaternion.Slerp(
                    this.kart.transform.rotation,
                    this.rotation,
                    lerp);
            }

            return true;
        }
    }

    /// <summary>
    /// A plain data holder with public fields whose vectors start at zero.
    /// </summary>
    public class MarkPoint
    {

        public float intensity;
        public int lastIndex;

        public Vector3 pos = Vector3.zero;
        public Vector3 normal = Vector3.zero;
        public Vector4 tangent = Vector4.zero;

        public Vector3 posl = Vector3.zero;
        public Vector3 posr = Vector3.zero;
    }

    public class BiasLerpContext
    {
        /// <summary>
        /// lastBias starts at -1 and lastExponent at 0.
        /// </summary>
        public float lastBias = -1.0f;
        public float lastExponent = 0.0f;
    }
}
