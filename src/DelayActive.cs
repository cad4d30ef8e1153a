/*
 * Counts time down each LateUpdate, then activates the target and removes only this component,
 * leaving its GameObject in place.
 */
using UnityEngine;
namespace Jalledex {
    public class DelayActive : MonoBehaviour
    {
        public float time;
        public GameObject target;
        public bool unscaleTime;

        void LateUpdate()
        {
            // Unscaled time keeps counting while Time.timeScale is zero.
            time -= !unscaleTime ? Time.deltaTime : Time.unscaledDeltaTime;
            if (time <= 0f)
            {
                target.SetActive(true);
                Destroy(this);
            }
        }
    }
}
