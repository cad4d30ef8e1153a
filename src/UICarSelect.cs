/*
 * Car picker that reuses UICar's prefab and logic and adds a Next button. SelectCar keeps the
 * shown car in static selectedCar. UpdateButtons shows Next again, since the base hides it, and
 * tags it with the car. Pressing Next with an owned car passes it to the static OnNextClicked
 * callback given to Open; an unowned car leads to buying instead.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Jalledex
{
	public class UICarSelect : UICar
	{
		public static CarUserInfo selectedCar;
		public static Action<CarUserInfo> OnNextClicked;

		public static void Open(Action<CarUserInfo> OnNextClicked)
		{
			// Static, so each Open replaces the callback from any earlier opening.
			UICarSelect.OnNextClicked = OnNextClicked;
			
			UIPanelItem item = new UIPanelItem();
			item.isModal = false;
			item.hideBelowUI = true;
			Utility.PushUI<UICarSelect>("UI/Car.prefab", item);
		}

		public override IEnumerator OnOpened()
		{
			Util.GetChildRecursion(item.panel, "Toggle_Item").GetComponent<Toggle>().isOn = true;

			// UICar.OnOpened sets isShowRole to false, so it is set back to true after the base
			// run to keep the role visible.
			yield return base.OnOpened();
			UIMain.isShowRole = true;
		}

		protected override RoleTemplate GetShowRoleTemplate()
		{
            return Account.Instance.role.GetCurRoleUserInfo().template;
		}

		protected override void UpdateButtons(CarUserInfo carInfo, CarTemplate carTemplate)
		{
			// add nextBtn
			base.UpdateButtons(carInfo, carTemplate);
			nextBtn.SetActive(true);
			nextBtn.GetOrAddComponent<EventTrigger>().AddUserData("car", carInfo);
		}

		protected override void SelectCar(CarUserInfo carInfo, CarTemplate carTemplate, bool refreshModel)
		{
			if (carInfo != null) {
				selectedCar = carInfo;
			}

			base.SelectCar(carInfo, carTemplate, refreshModel);
		}

		protected override void OnIndexChanged(int index)
		{
			base.OnIndexChanged(index);
		}

		public override Dictionary<string, EventTrigger.PointerHandler> GetClickedHandlers()
		{
			var handlers = base.GetClickedHandlers();
			handlers.Add("Button_Next", OnNextBtnClicked);
			return handlers;
		}

		protected void OnNextBtnClicked(EventTrigger trigger, PointerEventData data)
		{
			var car = trigger.GetUserData<CarUserInfo>("car");

			// An unowned car never reaches the callback. If affordable, the player is asked to
			// confirm buying it; otherwise a gift offer and a tip are shown.
			if (!car.isGot) {
				var enoughMoney = CurrencyTool.HasEnoughMoney((CurrencyType)car.template.curType, car.template.price);
				if (enoughMoney) {
					UIConfirmDialog.Open(Utility.GetTxt("ui/key18"), () => {
						BuyCar(car.template);
					}, () => {
					});
				}
				else {
					ShowBuyCarGift(car.template);
					UIFlowTip.Open(Utility.GetTxt("ui/key31"));
				}
				
				return;
			}

			if (OnNextClicked != null) {
				OnNextClicked(car);
			}
        }
	}
}
