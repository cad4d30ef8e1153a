/*
 * Chase camera that, on each physics step, works out a goal position and a look-at point from
 * carObj's transform and eases the camera toward them. It also eases the main camera's field of
 * view toward TargetFOV. UpdatePosition has to run before the easing, because goalPos and
 * finalLookPos only hold values that UpdatePosition writes. Reset uses the same targets but jumps
 * there at once. Enable is a counter, so several callers can each switch the camera off.
 */
using UnityEngine;

//simple chase camera 
public class KartCamera : MonoBehaviour {

    public GameObject carObj;
    /// <summary>
    /// When useCarRotation is true, both offsets are measured along the car's own right, up and
    /// forward axes; otherwise they are plain world-space offsets.
    /// </summary>
    public Vector3 lookAtOffset = new Vector3(0.0f, 2.5f, 0.0f);
    public Vector3 followPosition = new Vector3(0.0f, 5.0f, -8.2f);
    public bool useCarRotation = true;
    public bool tiltWithSlopes = true;
    public float slopesSpeed = 8.0f;
    public float followSpeed = 8.0f;
    private Vector3 goalPos;
    private Vector3 finalLookPos;
    private Quaternion goalRot;

    /// <summary>
    /// Setting a target zeroes the SmoothDamp velocity, so each new field of view starts easing
    /// from rest.
    /// </summary>
    public float TargetFOV
    {
        set
        {
            targetFOV = value;
            fovCurrentVelocity = 0.0f;
        }
        get
        {
            return targetFOV;
        }
    }
    private float targetFOV;
    private float fovCurrentVelocity;

    private Camera cam;
    void Start()
    {
        cam = Camera.main;
        // Starting from the camera's current field of view means nothing changes until another
        // script sets TargetFOV.
        TargetFOV = cam.fieldOfView;
    }

    private int enableCnt = 1;
    /// <summary>
    /// Each true adds one and each false takes one away, and the component stays enabled only while
    /// the count is at least 1. For example, from the starting 1, two falls and one true leave 0,
    /// so it stays disabled.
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

    void FixedUpdate() {
        if (carObj == null) {
            return;
        }
        UpdatePosition();

        // The blend factor is followSpeed times the step length: 8 × 0.02 = 0.16, so each step
        // covers 16% of the remaining gap. A factor of 1 or more snaps the camera into place.
        this.transform.position = Vector3.Lerp(this.transform.position, goalPos, followSpeed * Time.deltaTime);

        if (tiltWithSlopes) {
            // Using the car's up vector lets the camera roll with the slope under the car.
            goalRot = Quaternion.LookRotation(finalLookPos - this.transform.position, carObj.transform.up);

            this.transform.rotation = Quaternion.Lerp(this.transform.rotation, goalRot, slopesSpeed * Time.deltaTime);
        } else{
            this.transform.LookAt(finalLookPos);
        }

        // The 0.3 second smoothing time keeps changes of field of view gradual.
        cam.fieldOfView = Mathf.SmoothDamp(cam.fieldOfView, TargetFOV, ref fovCurrentVelocity, .3f);
    }

    void UpdatePosition() {
        if (useCarRotation) {
            // With the default followPosition (0, 5, -8.2), the goal is 8.2 units behind the car
            // and 5 units above it in the car's own frame.
            goalPos = (carObj.transform.position) + carObj.transform.forward * followPosition.z + carObj.transform.up * followPosition.y + carObj.transform.right * followPosition.x;
            finalLookPos = (carObj.transform.position) + carObj.transform.forward * lookAtOffset.z + carObj.transform.up * lookAtOffset.y + carObj.transform.right * lookAtOffset.x;
        } else {
            goalPos = (carObj.transform.position) + followPosition;
            finalLookPos = (carObj.transform.position) + lookAtOffset;
        }
    }

    /// <summary>
    /// Places the camera at once, with no easing. The field of view is left unchanged.
    /// </summary>
    public void Reset()
    {
        if (carObj == null) {
            return;
        }
        UpdatePosition();

        this.transform.position = goalPos;

        if (tiltWithSlopes) {
            goalRot = Quaternion.LookRotation(finalLookPos - this.transform.position, carObj.transform.up);

            this.transform.rotation = goalRot;
        }
        else {
            this.transform.LookAt(finalLookPos);
        }
    }
}
