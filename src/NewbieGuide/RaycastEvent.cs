/*
 * Fires a one-shot callback when a touch ray hits the target transform. Each frame it runs the
 * update listeners, then on touch down casts through every collider under the touch point; a hit
 * on target calls OnRaycast, which clears both listener sets, invokes the click handlers and
 * destroys this component at once. If it is disabled with click handlers still attached, they are
 * invoked then too.
 */
using System;
using UnityEngine;

namespace Jalledex.NewbieGuide
{
    public class RaycastEvent : MonoBehaviour
    {
        public Transform target;

        private Action raycastEvent;

        private Action updateEvent;

        public event Action clickedEvent
        {
            add
            {
                raycastEvent += value;
            }
            remove
            {
                raycastEvent -= value;
            }
        }
        public event Action onUpdateEvent
        {
            add
            {
                updateEvent += value;
            }
            remove
            {
                updateEvent -= value;
            }
        }
        
        // Update is called once per frame
        void Update()
        {
            if (updateEvent != null)
                updateEvent();
            if(Util.IsTouchDown())
            {
                Ray ray = Camera.main.ScreenPointToRay(Util.GetTouchPnt());
                // RaycastAll finds the target even behind other colliders.
                RaycastHit[] hitInfo = Physics.RaycastAll(ray);
                for (int i = 0; i < hitInfo.Length; i++)
                {
                    if (hitInfo[i].transform == target)
                    {
                        OnRaycast();
                        break;
                    }
                }
            }
        }

        void OnDisable()
        {
            // Update listeners are dropped only when click handlers were still present.
            if(raycastEvent != null)
            {
                raycastEvent();
                raycastEvent = null;
                updateEvent = null;
            }
        }

        public void OnRaycast()
        {
            if (raycastEvent != null)
            {
                // Cleared before invoking, so the OnDisable that DestroyImmediate triggers finds
                // nothing and the handlers run once.
                Action clicked = raycastEvent;
                raycastEvent = null;
                updateEvent = null;
                clicked();
            }
            DestroyImmediate(this);
        }
    }
}
