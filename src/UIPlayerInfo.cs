/*
 * Shows a modal player summary: star and cup progress as current/total, plus one head icon for
 * each owned car and for each role. Open declines while the shop is open, and otherwise pushes the
 * prefab. OnOpened fills the panel once. It clones the first child of each scroll content as a
 * template, then destroys that template, so the lists end up holding only the clones. The modal
 * background and the back button both pop the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using EventTrigger = Jalledex.EventTrigger;

namespace Jalledex
{
	/// <summary>
	/// UI player info.
	/// </summary>
	public class UIPlayerInfo : UIScriptBehaviour
	{
		public static void Open()
		{
			// Nothing is pushed while the shop is open, so this panel is not stacked over the
			// shop.
			if( UIShop.IsOpened )
			{
				return ;
			}
			
			UIPanelItem item = new UIPanelItem();
			item.isModal = true;
			
			Utility.PushUI<UIPlayerInfo>( "UI/PlayerInfo.prefab", item );
		}
		
		public override IEnumerator OnOpened()
		{
			Util.GetChildRecursion(item.panel, "Text_Star").GetComponent<Text>().text = string.Format("{0}/{1}", Account.Instance.currency.star, Account.Instance.level.GetTotalStar());
			// GetCupInfo fills both values through out parameters, so C# guarantees the zero
			// initialisers are overwritten.
			int totalCount = 0, cur = 0;
			Account.Instance.level.GetCupInfo(out cur, out totalCount);
			Util.GetChildRecursion(item.panel, "Text_Cup").GetComponent<Text>().text = string.Format("{0}/{1}", cur, totalCount);
			
			// show car icon
			GameObject contentObj = Util.GetChildRecursion(item.panel, "CarGroup/Scroll View/Viewport/Content");
			// The first child is a layout template that is cloned once per entry and destroyed
			// after the loop. For example, three owned cars leave exactly three icons.
			GameObject iconObj = contentObj.transform.GetChild(0).gameObject;
			
			CarData carData = Account.Instance.car;
			for( int i = 0; i < carData.carInfos.Count; ++i )
			{
				CarUserInfo carInfo = carData.carInfos[i];
				// Cars not yet obtained get no icon. The role loop below has no such filter, so
				// every role entry gets one.
				if( !carInfo.isGot )
				{
					continue;
				}
				
				GameObject curIconObj = GameObject.Instantiate(iconObj);
				curIconObj.transform.SetParent(contentObj.transform, false);
				
				Util.GetOrAddComponent<ImageSpriteLoader>(Util.GetChildRecursion(curIconObj, "Image_Icon")).SetPath(carInfo.template.headIconPath);
			}
			
			GameObject.Destroy(iconObj);
			
			// show role icon
			GameObject parentObj = Util.GetChildRecursion(item.panel, "RoleGroup/Scroll View/Viewport/Content");
			iconObj = parentObj.transform.GetChild(0).gameObject;
			
			RoleData roleData = Account.Instance.role;
			for( int i = 0; i < roleData.roleInfos.Count; ++i )
			{
				RoleUserInfo roleInfo = roleData.roleInfos[i];
				
				GameObject curIconObj = GameObject.Instantiate(iconObj);
				curIconObj.transform.SetParent(parentObj.transform, false);
				
				// show icon
				Util.GetOrAddComponent<ImageSpriteLoader>(Util.GetChildRecursion(curIconObj, "Image_Icon")).SetPath(roleInfo.template.headIconPath);
			}
			
			GameObject.Destroy(iconObj);
			// No yield occurs, so all setup is finished before the caller receives the returned
			// null.
			return null;
		}
		
		public override Dictionary<string, EventTrigger.PointerHandler> GetClickedHandlers() 
		{
			Dictionary<string, EventTrigger.PointerHandler> handlers = new Dictionary<string, EventTrigger.PointerHandler>();
			handlers.Add("modal", OnExitClicked);
			handlers.Add("Button_Back", OnExitClicked);
			return handlers;
		}
		
		private void OnExitClicked(Jalledex.EventTrigger go, UnityEngine.EventSystems.PointerEventData data)
		{
			UIPanelManager.Instance.PopUI(item.panel);
		}
	}
}
