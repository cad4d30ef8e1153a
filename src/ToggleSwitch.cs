/*
 * Keeps two objects in step with a Toggle: normal is active while it is off, and selected is
 * active while it is on. Awake applies the state once and again on every value change, in edit
 * mode too.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
namespace Jalledex {
    [RequireComponent(typeof(Toggle))]
    [ExecuteInEditMode]
    public class ToggleSwitch : MonoBehaviour
    {
        public GameObject normal;
        public GameObject selected;
        Toggle toggle;
        // Use this for initialization
        void Awake()
        {
            toggle = GetComponent<Toggle>();
            toggle.onValueChanged.AddListener((bool b) => { Reset(); });
            Reset();
        }

        void Reset()
        {
            // Either object may be left unassigned.
            if (normal != null)
            {
                normal.SetActive(!toggle.isOn);
            }
            if (selected != null)
            {
                selected.SetActive(toggle.isOn);
            }
        }

    }
}
