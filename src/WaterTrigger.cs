/*
 * Water area that slows every kart inside it and loops a water sound for the player. On entry each
 * kart gets a DecelerationEffect tagged with this transform. On exit only effects with that tag
 * are removed, so overlapping water areas each keep their own slowdown. The sound source is
 * created on first entry, paused when the player leaves, resumed on re-entry, and released through
 * the pool when this component is disabled.
 */
using UnityEngine;
using System.Collections.Generic;


namespace Jalledex
{
    public class WaterTrigger : MonoBehaviour
    {
        public const string EffectName = "CrossWaterEffect";

        public GameObject crossWaterEffect;

        private AudioSource waterSource;

        public AudioClip waterClip;

        /// <summary>
        /// One buffer is shared by every instance for GetComponents and cleared after each exit, so
        /// stale entries never carry over.
        /// </summary>
        static List<DecelerationEffect> resultList = new List<DecelerationEffect>();

        [Tooltip("单位为米/秒，换算KMH公式为:v*1000/3600")]
        public float decelSpeed = -6;
        public float accelSpeed = -5;

        void OnTriggerEnter(Collider collider)
        {
            var kartRole = collider.GetKartComponent<KartRole>();
            if (kartRole == null) return;
            var effect = kartRole.gameObject.AddComponent<DecelerationEffect>();
            effect.speedTarget = this.transform;
            // A duration of float.MaxValue keeps the slowdown running until OnTriggerExit removes
            // it.
            effect.Execute(decelSpeed, accelSpeed, float.MaxValue, crossWaterEffect);

            //播放水泥音效。特效自己添加
            if (waterSource == null && kartRole.IsPlayer)
            {
                //驾驶音效
                waterSource = Singleton<SoundManager>.Instance.PlayEffect(waterClip, true);
            }
            else if (kartRole.IsPlayer)
            {
                // Paused on the way out, so it resumes on the way back in.
                Singleton<SoundManager>.Instance.ResumeEffect(waterSource);
            }
        }

        void OnTriggerExit(Collider collider)
        {
            var kartRole = collider.GetKartComponent<KartRole>();
            if (kartRole == null) return;
            kartRole.gameObject.GetComponents<DecelerationEffect>(resultList);
            for (int i = 0; i < resultList.Count; ++i)
            {
                // Matching on speedTarget leaves slowdowns from other water areas in place.
                if (resultList[i].speedTarget == this.transform)
                {
                    GameObject.DestroyObject(resultList[i]);
                }
            }
            resultList.Clear();

            //取消水泥音效。特效自己添加
            if (waterSource != null && kartRole.IsPlayer)
            {
                //驾驶音效
                Singleton<SoundManager>.Instance.PauseEffect(waterSource);
            }
        }

        void OnDisable()
        {
            if (waterSource != null)
                GameObjectPool.DestroyObject(waterSource.gameObject);
            // Clearing the field lets the next player entry create a fresh looping source.
            waterSource = null;
        }
    }
}
