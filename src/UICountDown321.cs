/*
 * Shows a pre-race countdown panel and, when the scene has an object tagged CameraPoints, moves
 * the camera through a short fly-by before handing control back to the kart camera. LoadResource
 * loads and pushes the panel. OnOpened caches components, disables the kart camera and parents the
 * main camera under the camera points. Update then polls the scene's start time each frame and
 * acts only when the whole-second value changes: it switches camera anchors and drift, plays a
 * sound, shows 3 down to Go, and pops itself at -1.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Jalledex
{
    public class UICountDown321 : UIScriptBehaviour
    {
        private Text text;

        /// <summary>
        /// Whole-second value handled on the previous step; Update reacts only when the newly
        /// computed value differs from it.
        /// </summary>
        private int lastTime;

        private Animator animator;

        private Transform cameraPoints;

        private KartCamera kartCamera;

        private Image background;

        /// <summary>
        /// World-space velocity in units per second, applied to the camera each frame while the
        /// kart camera is disabled; the last two counts set it to zero.
        /// </summary>
        private Vector3 cameraDirection;

        public static IEnumerator LoadResource()
        {
            LoadOperation loadOperation = AssetManager.LoadResourceAsync("UI/CountDown321.prefab");
            // The load runs on the scene singleton's coroutine runner because this static method
            // has no MonoBehaviour of its own.
            yield return MonoSingleton<Scene>.Instance.StartCoroutine(loadOperation);
            GameObject panel = Instantiate(loadOperation.Asset as GameObject);
            UIPanelItem item = new UIPanelItem();
            item.hideBelowUI = false;
            Singleton<UIPanelManager>.Instance.PushUI<UICountDown321>(panel, item);
            yield return null;
        }

        public override IEnumerator OnOpened()
        {
            animator = GetComponent<Animator>();
            background = GetComponent<Image>();
            text = transform.Find("Text").GetComponent<Text>();
            text.text = null;
            GameObject cameraPointsObject = GameObject.FindWithTag("CameraPoints");
            if (cameraPointsObject != null)
            {
                cameraPoints = cameraPointsObject.transform;
                kartCamera = Camera.main.GetComponent<KartCamera>();
                kartCamera.Enable = false;
                // With local pose zeroed and worldPositionStays false, the camera sits exactly at
                // the camera points' origin and orientation.
                Camera.main.transform.position = Vector3.zero;
                Camera.main.transform.rotation = Quaternion.identity;
                Camera.main.transform.SetParent(cameraPoints, false);
                cameraDirection = new Vector3(-1f, 1f, 0f);
            }
            return null;
        }

        private void Update()
        {
            // Nothing happens until the scene is enabled and its start time is non-zero.
            if (!MonoSingleton<Scene>.Instance.enabled || MonoSingleton<Scene>.Instance.startTime == 0f)
            {
                return;
            }
            if (kartCamera != null && !kartCamera.Enable)
            {
                kartCamera.transform.Translate(cameraDirection * Time.deltaTime, Space.World);
            }
            // Rounds the remaining time up: 2.3 s left gives 3, 0.4 s gives 1, -0.6 s gives 0
            // (shown as Go), and -1.0 s gives -1.
            int secondsLeft = Mathf.CeilToInt(MonoSingleton<Scene>.Instance.startTime - Time.time);
            // Each count is handled once, and only from 3 downward.
            if (lastTime == secondsLeft || secondsLeft > 3)
            {
                return;
            }
            // Without camera points only the text changes; the animator trigger, sounds and camera
            // moves are all skipped.
            if (cameraPoints != null)
            {
                animator.SetTrigger("Trigger");
                switch (secondsLeft)
                {
                    case 3:
                        // The child count checks let a scene with fewer anchors keep the current
                        // camera parent.
                        if (cameraPoints.childCount > 0)
                        {
                            Camera.main.transform.SetParent(cameraPoints.GetChild(0), false);
                        }
                        cameraDirection = new Vector3(1f, -1f, 0f);
                        StartCoroutine(Utility.PlayAudioEffect("Audio/CountDown.ogg"));
                        break;
                    case 2:
                        if (cameraPoints.childCount > 1)
                        {
                            Camera.main.transform.SetParent(cameraPoints.GetChild(1), false);
                        }
                        cameraDirection = new Vector3(1f, 1f, 0f);
                        StartCoroutine(Utility.PlayAudioEffect("Audio/CountDown.ogg"));
                        break;
                    case 1:
                        cameraDirection = Vector3.zero;
                        kartCamera.Reset();
                        StartCoroutine(Utility.PlayAudioEffect("Audio/CountDown.ogg"));
                        break;
                    case 0:
                        cameraDirection = Vector3.zero;
                        background.enabled = false;
                        // Re-enables the kart camera that OnOpened disabled.
                        kartCamera.Enable = true;
                        StartCoroutine(Utility.PlayAudioEffect("Audio/ReadyGo.ogg"));
                        break;
                }
            }
            text.text = ((secondsLeft > 0) ? secondsLeft.ToString() : "Go");
            // Go stays on screen for about one second, from count 0 until count -1, before the
            // panel removes itself.
            if (secondsLeft <= -1)
            {
                Singleton<UIPanelManager>.Instance.PopUI(gameObject);
            }
            lastTime = secondsLeft;
        }
    }
}
