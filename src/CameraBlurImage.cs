/*
 * Captures a downscaled picture of the main camera, and optionally of the UI render camera, as a
 * sprite for the attached Image. It then keeps that Image stretched to cover the screen. OnEnable
 * builds the sprite once through Blur and records the lossy scale at that moment, and LateUpdate
 * rescales against that recorded scale. Blur only reads back a low-resolution capture; any
 * blurring comes from the optional material.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalledex
{
    /// <summary>
    /// 用于只要模糊效果图
    /// 挂载到image上，并指定一个模糊的Material
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class CameraBlurImage : MonoBehaviour {


        Image image;

        public int scaleSize = 32;

        public bool fixScale = true;
        public Vector3 screenScale = Vector3.one;
        private Vector3 scale;

        public Material material;

        public bool blurUI;

        void OnEnable() {
            // Once an image is cached, the capture is not repeated, so re-enabling keeps the first
            // sprite.
            if(image != null)
            {
                return;
            }

            if(image == null)
            {
                scale = transform.lossyScale;
                // This is the ratio of the screen to a 960x540 reference. For example, 1920x1080
                // gives (2, 2, 1).
                screenScale = new Vector3(Screen.width/960f,Screen.height/540f , 1);
                image = GetComponent<Image>();
                if(image != null)
                {
                    Sprite sprite = Blur(scaleSize);
                    if(sprite == null)
                    {
                        // Without a usable main camera, the Image is made fully transparent
                        // instead of showing a sprite.
                        image.color = new Color(0, 0, 0, 0);
                        return;
                    }
                    image.sprite = sprite;
                    if(material != null)
                    {
                        image.material = material;
                    }
                }
            }
        }

        //让该Image始终填充整体屏幕
        void LateUpdate() {
            if(fixScale)
            {
                Vector3 localScale = transform.localScale;
                Vector3 lossyScale = transform.lossyScale;

                // Multiplying by the recorded scale over the current lossy scale cancels parent
                // scaling that changed since OnEnable. The extra 1.20 oversizes x and y by 20
                // percent.
                localScale.x = localScale.x * (scale.x / lossyScale.x) * screenScale.x * 1.20f;
                localScale.y = localScale.y * (scale.y / lossyScale.y) * screenScale.y * 1.20f;
                localScale.z = localScale.z * (scale.z / lossyScale.z);
                transform.localScale = localScale;
            }
        }

        public Sprite Blur(int scaleSize)
        {
            if (Camera.main == null || !Camera.main.enabled)
                return null;

            // This is integer division, so a 1920x1080 screen with scaleSize 32 gives a 60x33
            // texture.
            int width = Screen.width / scaleSize;
            int height = Screen.height / scaleSize;

            if (SystemInfo.npotSupport == NPOTSupport.None)
            {
                // Util.NextPowerOfTwo is applied only when the hardware reports no
                // non-power-of-two texture support.
                width = Util.NextPowerOfTwo(width);
                height = Util.NextPowerOfTwo(height);
            }

            RenderTexture temp = new RenderTexture(width, height, 16, RenderTextureFormat.ARGB32,RenderTextureReadWrite.Linear);
            temp.generateMips = false;
            temp.useMipMap = false;

            // The active render texture is saved so it can be restored after ReadPixels.
            var curRT = RenderTexture.active;

            //输出该相机看到的结果
            Camera tempCamera = Camera.main;

            if(tempCamera != null) { 
                RenderTexture oldTargetTexture = tempCamera.targetTexture;
                tempCamera.targetTexture = temp;
                tempCamera.Render();
                tempCamera.targetTexture = oldTargetTexture;
            }

            RenderTexture oldTargetTexture_ui;
            // With blurUI set, the UI render camera draws into the same target after the scene
            // camera. Its own target texture is restored afterwards.
            if(blurUI) {
                tempCamera = Singleton<UIPanelManager>.Instance.RenderCamera;
                if(tempCamera != null) {
                    oldTargetTexture_ui = tempCamera.targetTexture;
                    tempCamera.targetTexture = temp;
                    tempCamera.Render();
                    tempCamera.targetTexture = oldTargetTexture_ui;
                }
            }

            RenderTexture.active = temp;

            Texture2D texture2D = new Texture2D(width, height, TextureFormat.RGB24, false);
            // ReadPixels copies from RenderTexture.active, which is why temp was made active just
            // before.
            texture2D.ReadPixels(new Rect(0, 0, width, height), 0, 0, false);
            texture2D.wrapMode = TextureWrapMode.Clamp;
            texture2D.Apply();

            RenderTexture.active = curRT ;
            
            // Only the render texture is destroyed here. The Texture2D is kept because the
            // returned sprite uses it.
            GameObject.DestroyImmediate(temp);
            return Sprite.Create(texture2D, new Rect(0, 0, width, height), Vector2.zero);
        }
    }
}
