/*
 * Shows a short text tip that destroys itself after two seconds. Only one tip is kept: Open
 * destroys the previous panel immediately before pushing a new one, and OnOpened records the new
 * panel, fills its text and starts the timed removal.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Jalledex
{
    public class UIFlowTip : UIScriptBehaviour
    {
        /// <summary>
        /// Static so that Open can pass the text to the instance that OnOpened later fills in.
        /// </summary>
        private static string tips;

        private static GameObject instance;

        public static void Open(string tips)
        {
            if (instance != null)
            {
                Object.DestroyImmediate(instance);
                instance = null;
            }
            UIFlowTip.tips = tips;
            UIPanelItem item = new UIPanelItem();
            item.isModal = false;
            item.hideBelowUI = false;
            Utility.PushUI<UIFlowTip>("UI/FlowTip.prefab", item);
        }

        public override IEnumerator OnOpened()
        {
            instance = item.panel;
            Util.GetChildRecursion(gameObject, "Text").GetComponent<Text>().text = tips;
            StartCoroutine(OnStop());
            return null;
        }

        private IEnumerator OnStop()
        {
            yield return new WaitForSeconds(2f);
            Object.DestroyImmediate(gameObject);
        }
    }
}
