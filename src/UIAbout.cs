/*
 * Modal panel with one button. Open pushes the About prefab, and clicking Button_Yes pops this
 * panel again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Jalledex
{
public class UIAbout : UIScriptBehaviour
{
	public UIAbout ()
	{
	}

	public static void Open()
	{
		UIPanelItem item = new UIPanelItem ();
		item.isModal = true;
		Utility.PushUI<UIAbout> ("UI/About.prefab", item);
	}
		
	public override Dictionary<string, EventTrigger.PointerHandler> GetClickedHandlers ()
	{
		Dictionary<string, EventTrigger.PointerHandler> data = new Dictionary<string, EventTrigger.PointerHandler> ();
		data.Add ("Button_Yes", OnYesClicked);
		return data;
	}

	private void OnYesClicked(EventTrigger go, PointerEventData data)
	{
		Singleton<UIPanelManager>.Instance.PopUI (item.panel);
	}
}

}
