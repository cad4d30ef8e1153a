/*
 * Makes a UI element ignore raycasts at screen points inside rect, so touches there pass through
 * to whatever lies beneath.
 */
using UnityEngine;

namespace Jalledex
{
    public class RectTouchIgnore : MonoBehaviour, ICanvasRaycastFilter
    {
        public Rect rect = new Rect();

        // Use this for initialization
        void Start()
        {
            
        }

        public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
        {
            return !rect.Contains(screenPoint);
        }
        
    }
}
