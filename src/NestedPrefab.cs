/*
 * Holds a prefab reference; the component has no behaviour of its own.
 */
using UnityEngine;

[ExecuteInEditMode]
public class NestedPrefab : MonoBehaviour 
{
	public GameObject prefab;
}
