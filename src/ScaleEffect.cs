/*
 * Grows an object's scale by scaleSize over useTime seconds, on top of its current scale, then
 * removes itself.
 */
using UnityEngine;

namespace Jalledex
{
    public class ScaleEffect : TimerBehaviour
    {
        float scaleSize;
        float useTime;
        float lastScale;
        float startTime;

        public void Execute(float scaleSize, float useTime = 1)
        {
            this.scaleSize = scaleSize;
            this.useTime = useTime;
            this.startTime = Time.time;
            this.lastScale = 0;
        }

        bool OnTimerUpdate(float deltaTime)
        {
            float factor = (Time.time - startTime) / useTime;
            // Adds only the change since the last tick; Lerp clamps factor at 1, so the total
            // added is exactly scaleSize.
            float scale = Mathf.Lerp(0, scaleSize, factor);
            float deltaScale = scale - lastScale;
            lastScale = scale;
            transform.localScale += new Vector3(deltaScale, deltaScale, deltaScale);

            if (factor >= 1)
            {
                Destroy(this);
            }

            return true;
        }
    }
}
