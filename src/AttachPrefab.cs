/*
 * Clones the child object on Awake and parents the clone under this object, then applies the
 * configured local position and rotation so the placement is relative to this object.
 */
using UnityEngine;

namespace Jalledex
{
    /// <summary>
    /// 挂载预制体
    /// </summary>
    public class AttachPrefab : MonoBehaviour {
        public Transform child; //子对象
        public Vector3 position; // 在子对象上的坐标
        public Vector3 eulerAngles; // 在子对象上的旋转

        void Awake()
        {
            //实例化一个临时对象，并让该对象挂载在指定父对象上
            GameObject go = Instantiate(child.gameObject, Vector3.zero, Quaternion.identity);
            Transform goTransform = go.transform;
            // Passing false keeps the clone's local values. The next two lines overwrite them
            // anyway.
            goTransform.SetParent(transform, false);

            goTransform.localPosition = position;
            goTransform.localEulerAngles = eulerAngles;
        }
    }
}
