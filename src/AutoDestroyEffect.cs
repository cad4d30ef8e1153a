/*
 * Drives a fade-out for an effect object through EffectFadeOutMgr. Start sets the manager up with
 * fadeTime, and LateUpdate advances it each frame. Once its Update returns false, the component
 * destroys itself and hands the object to BasePool's DestroyObject.
 */
using UnityEngine;

using Jalledex.EffectFadeOut;

namespace Jalledex
{
    /// <summary>
    /// 自动销毁预制体(特效)
    /// </summary>
    public class AutoDestroyEffect : MonoBehaviour {
        /// <summary>
        /// 消失管理器
        /// </summary>
        private EffectFadeOutMgr fadeOutMgr;

        public float fadeTime;

        #region function

        void Start()
        {
            fadeOutMgr = new EffectFadeOutMgr();
            fadeOutMgr.Initialization(gameObject , fadeTime);
        }

        void OnDestroy()
        {
            // The manager is null when Start never ran, so a component destroyed before its first
            // frame skips Finalisation.
            if(fadeOutMgr != null)
            {
                fadeOutMgr.Finalisation(gameObject);
                fadeOutMgr = null;
            }
        }
        // Update is called once per frame
        void LateUpdate()
        {
            if(fadeOutMgr != null)
            {
                if (!fadeOutMgr.Update())
                {
                    Destroy(this);
                    BasePool<GameObjectPool, GameObject>.DestroyObject(this.gameObject);
                }
            }
        }
        #endregion
    }
}
