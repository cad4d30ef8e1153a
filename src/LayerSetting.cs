/*
 * Copies one sorting layer and sorting order to every active Renderer under this object, in edit
 * mode as well as play mode.
 */
using UnityEngine;
namespace Jalledex {
    [ExecuteInEditMode]
    public class LayerSetting : MonoBehaviour
    {
        [SerializeField]
        public int sortingOrder = 0;
        [SerializeField]
        public string sortingLayerName = "Default";

        void Apply()
        {
            Renderer[] children = gameObject.GetComponentsInChildren<Renderer>();
            foreach (Renderer child in children)
            {
                child.sortingLayerName = sortingLayerName;
                child.sortingOrder = sortingOrder;
            }
        }

        void Start()
        {
            // This runs only at Start, so later field changes or renderers added afterwards are
            // not picked up until Start runs again.
            Apply();
        }
    }
}
