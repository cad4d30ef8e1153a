/*
 * Counts time down each LateUpdate, then removes this component and adds an AutoDestroyEffect to
 * the same object.
 */
using UnityEngine;
namespace Jalledex {
    public class DelayDestroyEffect : MonoBehaviour
    {
        public float time;
        public bool unscaleTime;

        void LateUpdate()
        {
            time -= !unscaleTime ? Time.deltaTime : Time.unscaledDeltaTime;
            if (time <= 0f)
            {
                // Only this component is destroyed here, not its GameObject.
                DestroyObject(this);
                gameObject.AddComponent<AutoDestroyEffect>();
            }
        }
    }
}
