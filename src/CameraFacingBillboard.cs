/*
 * Turns this object each frame so it faces the reference camera, taken from Camera.main. The look
 * target is a point one unit from this object along the camera's back axis, or its forward axis
 * when reverseFace is set. The up hint is the chosen Axis rotated by the camera's rotation.
 * ExecuteInEditMode makes this also run in the editor.
 */
using UnityEngine;

/// <summary>
/// 面向相机
/// 
/// 面向相机，若指定相机不存在，以mainCamera为准
/// </summary>
[ExecuteInEditMode]
public class CameraFacingBillboard : MonoBehaviour {
    //通过面向相机功能该脚本会保证UI始终面向相机
    private Camera referenceCamera; // 参考摄像机

    public bool reverseFace; //相反

    public Axis axis; //记录向上方向


    public Vector3 GetAxis(Axis refAxis) {
        switch(refAxis) {
            case Axis.down:
                return Vector3.down;
            case Axis.forward:
                return Vector3.forward;
            case Axis.back:
                return Vector3.back;
            case Axis.left:
                return Vector3.left;
            case Axis.right:
                return Vector3.right;
        }
        // Axis.up and any value outside the listed cases fall through to up.
        return Vector3.up;
    }

    // Use this for initialization
    void Awake() {
        if(!referenceCamera) {
            referenceCamera = Camera.main;
        }
    }

    void Update() {
        // A main camera that comes up after Awake is taken when it is there.
        if(!referenceCamera) {
            referenceCamera = Camera.main;
            if(!referenceCamera) return;
        }
        Vector3 targetPos = transform.position + referenceCamera.transform.rotation * (reverseFace ? Vector3.forward : Vector3.back);

        Vector3 targetOrientation = referenceCamera.transform.rotation * GetAxis(axis);

        transform.LookAt(targetPos, targetOrientation);
    }

    //指定相机坐标系的轴
    public enum Axis {
        up = 0,
        down = 1,
        left = 2,
        right = 3,
        forward = 4,
        back = 5
    }
}
