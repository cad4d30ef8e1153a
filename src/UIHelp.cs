/*
 * Modal help panel with two buttons. The call button pops the panel and then asks the native
 * plugin to place a phone call to a fixed number string. The cancel button only pops the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalledex
{
    public class UIHelp : UIScriptBehaviour
    {
        public static void Open()
        {
            UIPanelItem item = new UIPanelItem();
            item.isModal = true;
            Utility.PushUI<UIHelp>("UI/Help.prefab", item);
        }

        public override Dictionary<string, EventTrigger.PointerHandler> GetClickedHandlers()
        {
            Dictionary<string, EventTrigger.PointerHandler> dictionary = new Dictionary<string, EventTrigger.PointerHandler>();
            // Keys are child object names, each paired with the handler for clicks on that object.
            dictionary.Add("Button_Call", OnCallClicked);
            dictionary.Add("Button_Cancel", OnCancelClicked);
            return dictionary;
        }

        private void OnCallClicked(EventTrigger go, PointerEventData data)
        {
            Singleton<UIPanelManager>.Instance.PopUI(item.panel);
            // The panel is popped before the native call is made, so it is already off the stack
            // when the call starts.
            PluginNativeHelp.Native_PhoneCall("0000-00000000");
        }

        private void OnCancelClicked(EventTrigger go, PointerEventData data)
        {
            Singleton<UIPanelManager>.Instance.PopUI(item.panel);
        }
    }
}
