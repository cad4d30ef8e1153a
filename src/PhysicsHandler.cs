/*
 * Forwards 3D trigger enter and exit to inspector UnityEvents, without passing which collider was
 * involved.
 */
using UnityEngine;
using UnityEngine.Events;
namespace Jalledex {
    public class PhysicsHandler : MonoBehaviour
    {
        public UnityEvent triggerEnter;
        public UnityEvent triggerExit;
        void OnTriggerEnter(Collider other)
        {
            triggerEnter.Invoke();
        }

        void OnTriggerExit(Collider other)
        {
            triggerExit.Invoke();
        }
    }
}
