/*
 * Sets the assigned canvas's overrideSorting in Start, once the object first becomes active.
 */
namespace Jalledex.NewbieGuide
{
    using UnityEngine;
    using UnityEngine.UI;

    internal class ActiveOverrideSortting : MonoBehaviour
    {
        public Canvas canvas;

        private void Start()
        {
            if (canvas != null)
            {
                canvas.overrideSorting = true;
            }
        }
    }
}
