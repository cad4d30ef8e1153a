/*
 * Component that only holds a Renderer and a Transform reference, both hidden in the inspector.
 */
using UnityEngine;
public class T4MBillBObjSC : MonoBehaviour
{
    [HideInInspector]
    public Renderer Render;

    [HideInInspector]
    public Transform Transf;
}
