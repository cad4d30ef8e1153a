/*
 * While enabled, gives every active Image under this object, including its own, the grey material.
 * On disable it clears the material so the Images fall back to their default.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalledex;

public class UIGrey : MonoBehaviour
{
    public Material geryMat;
    void OnEnable()
    {
        SetGrey(true);
    }

    void OnDisable()
    {
        SetGrey(false);
    }

    public void SetGrey(bool grey)
    {
        var children = gameObject.GetComponentsInChildren<Image>();
        if (children != null)
        {
            foreach (var child in children)
            {
                child.material = grey ? geryMat : null;
            }
        }
    }
}
