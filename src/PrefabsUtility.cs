/*
 * Holds an inspector-assigned array of prefab references and nothing more.
 */
using UnityEngine;
namespace Jalledex {
    public class PrefabsUtility : MonoBehaviour
    {
        public GameObject[] prefabs;
    }
}
