/*
 * Loads a sprite by path through AssetManager and puts it on the Image on the same object. SetPath
 * hides an empty Image by setting its CanvasRenderer alpha to zero and stores the path. It starts
 * the load coroutine at once if the object is active; otherwise it leaves the load to OnEnable,
 * since coroutines cannot start on inactive objects. When the load finishes, the sprite is
 * assigned and alpha is set back to one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace Jalledex {
    public class ImageSpriteLoader : MonoBehaviour
    {
        Image image;
        CanvasRenderer canvasRenderer;
        bool isLoaded;
        string path;
        public void SetPath(string path){
            if (image == null)
            {
                image = GetComponent<Image>();
                canvasRenderer = GetComponent<CanvasRenderer>();
            }
            // With no Image there is nothing to load into, so the component removes itself.
            if(image==null){
                Destroy(this);
                return;
            }
            // An existing sprite stays visible until the new one replaces it; only an empty Image
            // is hidden in the meantime.
            if (image.sprite == null){
                canvasRenderer.SetAlpha(0);
            }

            this.path = path;
            isLoaded = false;
            if (gameObject.activeInHierarchy)
            {
                StartLoad();
            }
        }

        void StartLoad()
        {
                // A load still running for an earlier path is dropped.
                StopAllCoroutines();
                StartCoroutine(LoadSprite(path));
        }

        void SetSprite(Sprite sprite)
        {
            image.sprite = sprite;
            // A null result leaves alpha unchanged, so an Image hidden by SetPath stays hidden.
            if (image.sprite != null)
            {
                canvasRenderer.SetAlpha(1);
            }
        }

        IEnumerator LoadSprite(string path)
        {
            var op = AssetManager.LoadResourceAsync(path,typeof(Sprite));
            if (op == null)
            {
                // With no operation, isLoaded stays false, so the next OnEnable tries the load
                // again.
                yield break;
            }
            yield return StartCoroutine(op);
            // Set only once the load is done, so a load cut short by deactivation starts again
            // in OnEnable.
            isLoaded = true;
            Sprite sprite = op.Asset as Sprite;
            {
                if (image != null)
                {
                    SetSprite(sprite);
                }
            }
        }

        void OnEnable()
        {
            if (!isLoaded && !string.IsNullOrEmpty(path))
            {
                StartLoad();
            }
        }
    }
}
