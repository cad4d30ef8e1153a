/*
 * Garage screen built on UIRole that pages through cars and lets the player buy one, upgrade it,
 * redeem chips for it, and buy or equip strength items. OnOpened finds the widgets, builds one row
 * per strength entry, picks a car and calls SelectCar. SelectCar stores carInfo and redraws stats,
 * buttons, chips and the model. Each successful buy, upgrade or exchange calls SelectCar(curIndex,
 * false) to redraw. Buttons carry their car as EventTrigger user data, set in UpdateButtons and
 * UpdateChips and read back by the click handlers. OnClosed restores UIMain's camera and
 * model-click settings and writes the active car id.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Jalledex
{
	public class UICar : UIRole
	{
		protected GameObject nextBtn;
		
		protected GameObject strengthContainer;
		protected GameObject strengthTemplate;
		protected CarStrengthTemplate curStrengthTemplate;

		protected CarUserInfo carInfo;
		/// <summary>
		/// Static, so it keeps its value between openings. After an opening that did not jump to
		/// the unlock car, the next opening always jumps.
		/// </summary>
		private static bool lastGoToUnlockCar = true;
		public static void Open(bool showGift)
		{
			GiftPanelItem item = new GiftPanelItem();
			item.isModal = false;
			item.hideBelowUI = true;
			item.isShowGift = showGift;
			item.giftKey = "3";
			Utility.PushUI<UICar>("UI/Car.prefab", item);
		}

		public override IEnumerator OnOpened()
		{
			UIMain.destCamPos = UIMain.uiCamPos;
			
			UIMain.isShowRole = false;
			UIMain.onModelClicked = this.OnModelClicked;

			strengthContainer = Util.GetChildRecursion(item.panel, "ItemGroup/Scroll View/Viewport/Content");
			// The first child of the list content is the row template that UpdateStrength clones.
			// It is moved under the panel so the content holds only the cloned rows.
			strengthTemplate = strengthContainer.transform.GetChild(0).gameObject;
			Utility.DetachTo(strengthTemplate, item.panel);
			
			leftBtn = Util.GetChildRecursion(item.panel, "Button_Left");
			rightBtn = Util.GetChildRecursion(item.panel, "Button_Right");
			nextBtn = Util.GetChildRecursion(item.panel, "Button_Next");
			buyBtn = Util.GetChildRecursion(item.panel, "Button_Buy_Car");
			
			upgradeBtn = Util.GetChildRecursion(item.panel, "Button_Upgrade_Car");
			upgradeRed = Util.GetChildRecursion(item.panel, "UpgradeRed");
			buyRed = Util.GetChildRecursion(item.panel, "BuyRed");
			
			templateKeys = Singleton<GameAssetMgr>.Instance.carDB.GetKeys();
			// Counts only non-monster cars. For example, 10 rows with 2 monsters gives 8.
			totalIndex = templateKeys.Count;
			
			var keysCount = templateKeys.Count;
            var loadCar = Account.Instance.car.GetCurCarUserInfo();
			if (NewbieGuideStart.IsFinished && Singleton<GameAssetMgr>.Instance.gameConfig.enableGift && SwitchDefine.IsSwitchUnlockCar) {
				// Random.Range with ints returns 0 to 99, so values 31 to 59 (29 in 100) jump. Any
				// other roll sets the flag false, which forces a jump on the next opening, so two
				// misses never happen in a row.
				var randomValue = UnityEngine.Random.Range(0, 100);
				if ((randomValue > 30 && randomValue < 60) || !lastGoToUnlockCar) 
				{
                    lastGoToUnlockCar = true;
					var unlockedCar = Account.Instance.car.GetUnlockCar(8000);
					// When GetUnlockCar returns null, the car from GetCurCarUserInfo is shown.
					if (unlockedCar != null) 
					{
						loadCar = unlockedCar;
					}
				}
				else 
				{
					lastGoToUnlockCar = false;
				}
			}
            
			// 找当前角色的索引
			for (var i = 0; i < keysCount; ++i) 
			{
				var template = Singleton<GameAssetMgr>.Instance.carDB.GetRow<CarTemplate>(templateKeys[i]);
				// If loadCar matches no row, curIndex keeps its previous value.
				if (template.templateId == loadCar.id) {
					curIndex = i;
				}
				
				// 计算总的索引
				if (template.isMonster) {
					totalIndex--;
				}
			}
			
			// 属性
            UpdateStrength();
            SelectCar(loadCar, loadCar.template, true);
			ShowGift();
			return null;
		}
		
		/// <summary>
		/// activeId is set only when an owned car is selected. If no owned car was shown, activeId
		/// is 0 or less and the current car id is kept.
		/// </summary>
		public override void OnClosed()
		{
			UIMain.isShowRole = true;
			UIMain.onModelClicked = UIPlayerInfo.Open;
			UIMain.destCamPos = UIMain.originCamPos;
			// set active CarId
            Account.Instance.car.CurCarId = activeId <= 0 ? Account.Instance.car.GetCurCarUserInfo().id : activeId;
		}

		/// <summary>
		/// func converts values for the text only; both sliders use raw values divided by maxValue.
		/// For example, curValue 300 and maxValue 600 set the slider to 0.5.
		/// </summary>
		protected void UpdatePropItem(GameObject item, CarUserInfo carInfo, float curValue, float maxUpdateValue, float minValue, float maxValue, float nextValue, Func<float, float> func, bool isFloat)
		{
			var value = func == null ? curValue : func(curValue);
			var to = func == null ? nextValue : func(nextValue);
			var max = func == null ? maxUpdateValue : func(maxUpdateValue);

			// Integer stats are cast, which truncates: 12.7 shows "12", while float stats show
			// "12.7".
			string valueText = !isFloat ? ((int)value).ToString() : string.Format("{0:F1}", value);
			string toText = !isFloat ? ((int)to).ToString() : string.Format("{0:F1}", to);
			string maxText = !isFloat ? ((int)max).ToString() : string.Format("{0:F1}", max);

			Util.GetChildRecursion(item, "Text_Addtive").GetComponent<Text>().text = valueText;

			Util.GetChildRecursion(item, "Slider").GetComponent<Slider>().value = curValue / (maxValue);
			Util.GetChildRecursion(item, "Slider_Max").GetComponent<Slider>().value = maxUpdateValue / (maxValue);

			var toObj = Util.GetChildRecursion(item, "Text_To");
			var maxObj = Util.GetChildRecursion(item, "Text_Top");

			// Locked means the car is not owned or is at max level; the row then shows the top
			// value instead of the next level's value.
			bool isLocked = !(carInfo.isGot && !carInfo.IsMaxUpgradeLevel);

			if (isLocked) {
				toObj.SetActive(false);
				maxObj.SetActive(true);
				maxObj.GetComponent<Text>().text = maxText;
			}
			else {
				toObj.SetActive(true);
				toObj.GetComponent<Text>().text = toText;
				maxObj.SetActive(false);
			}
		}

		protected virtual RoleTemplate GetShowRoleTemplate()
		{
			return null;
		}

		protected virtual void UpdateStrengthItem(GameObject child, CarStrengthUserInfo userInfo, CarStrengthTemplate template)
		{
			Util.GetChildRecursion(child, "Text_Name").GetComponent<Text>().text = template.name;
			Util.GetChildRecursion(child, "Text_Desc").GetComponent<Text>().text = template.desc;

			var buyContainer = Util.GetChildRecursion(child, "Buy");
			var equipToggle = Util.GetChildRecursion(child, "Toggle").GetComponent<Toggle>();

			// A change to isOn here fires the onValueChanged listener added in UpdateStrength,
			// which writes isEquip back and restarts the strength effect.
			if (equipToggle.isOn != userInfo.isEquip) {
				equipToggle.isOn = userInfo.isEquip;
			}
			
			if (userInfo.isGot) {
				buyContainer.SetActive(false);
				equipToggle.gameObject.SetActive(true);
			}
			else {
				buyContainer.SetActive(true);
				equipToggle.gameObject.SetActive(false);
				
				var buyText = Util.GetChildRecursion(child, "Text_Buy").GetComponent<Text>();
				var buyIcon = Util.GetChildRecursion(child, "Image_BuyIcon");
				
				buyText.text = template.price.ToString();
				buyIcon.GetOrAddComponent<Image>().sprite = CurrencyTool.getMoneyIconSprite((CurrencyType)template.curType);
			}
		}

		protected virtual void UpdateStrength()
		{
			var keys = Singleton<GameAssetMgr>.Instance.carStrengthDB.GetKeys();

			// Runs once per opening and clones one row per strength key, named by its templateId.
			for (var i = 0; i < keys.Count; ++i) {
				var template = Singleton<GameAssetMgr>.Instance.carStrengthDB.GetRow<CarStrengthTemplate>(keys[i]);
				var child = GameObject.Instantiate(strengthTemplate);
				child.name = template.templateId.ToString();
				child.SetActive(true);
				child.transform.SetParent(strengthContainer.transform, false);
				
				// UI 显示
				Util.GetChildRecursion(child, "Image_Icon").GetOrAddComponent<ImageSpriteLoader>().SetPath(template.iconPath);

                var userInfo = Account.Instance.car.GetCarStrengthUserInfo(template.templateId);
				
				var buyButton = Util.GetChildRecursion(child, "Button_Buy");
				var equipToggle = Util.GetChildRecursion(child, "Toggle").GetComponent<Toggle>();
				
				var buyEventTrigger = buyButton.GetOrAddComponent<EventTrigger>();
				buyEventTrigger.AddUserData("item", userInfo);
				
				// Each closure captures that loop pass's own userInfo, child and template. The
				// item is marked owned only if ConsumeMoney succeeds.
				buyEventTrigger.onClicked += delegate(EventTrigger trigger, PointerEventData data) {
					if (CurrencyTool.ConsumeMoney(userInfo.template.curType, userInfo.template.price)) {
						userInfo.isGot = true;
						// A newly bought item is equipped only when no item is already equipped.
						userInfo.isEquip = Account.Instance.car.GetEquippedStrengthUserInfo() != null ? false : true;

						UpdateStrengthItem(child, userInfo, template);
						Utility.PlayAudioEffect(this, "Audio/UI/Magical.wav");
					}
				};
				
				var itemEventTrigger = child.GetOrAddComponent<EventTrigger>();
				itemEventTrigger.onClicked += delegate(EventTrigger t, PointerEventData d) {
					// For an owned item, with the toggle showing, a row click flips the toggle.
					// Otherwise it previews the item's effect on the current car and role.
					if (equipToggle.gameObject.activeInHierarchy) {
						// 是之前状态的情况下，改变 isOn
						equipToggle.isOn = !equipToggle.isOn;
					}
					else {
						StartCoroutine(UIMain.Instance.UpdateStrengthEffect(false, carInfo.template, Account.Instance.role.GetCurRoleUserInfo().template, userInfo.template));
					}
				};
				
				UpdateStrengthItem(child, userInfo, template);

				// The listener is added after the first UpdateStrengthItem, so setting the initial
				// toggle state does not run it. Unequipping passes null, which drops the effect.
				equipToggle.onValueChanged.AddListener(delegate(bool isOn) {
					userInfo.isEquip = isOn;
					CarStrengthTemplate equippedTemplate = isOn ? template : null;
					UpdateStrengthItem(child, userInfo, template);
					StartCoroutine(UIMain.Instance.UpdateStrengthEffect(false, carInfo.template, Account.Instance.role.GetCurRoleUserInfo().template, equippedTemplate));
				});
			}
		}

		protected virtual void UpdateButtons(CarUserInfo carInfo, CarTemplate carTemplate)
		{
			// The Next button is always hidden here; UICarSelect shows it again after calling
			// this.
			nextBtn.SetActive(false);

			var isGot = carInfo.isGot;

			bool upgradable = true;
			int price = 0;
			var curType = CurrencyType.Gold;
			GameObject reqObj = null;

			// Owned: show Upgrade unless at max level, priced from the upgrade row for level + 1.
			// Not owned: show Buy at the car's own price.
			if (isGot) {
				upgradable = !carInfo.IsMaxUpgradeLevel;

				// update upgrade group
				if (upgradable) {
					var template = Singleton<GameAssetMgr>.Instance.carUpgradeDB.GetRow<CarUpgradeTemplate>(carInfo.GetUpgradeId(carInfo.level + 1));
					curType = (CurrencyType)template.curType;
					price = template.price;
				}

				upgradeBtn.SetActive(upgradable);
				buyBtn.SetActive(false);
				reqObj = !upgradable ? null : upgradeBtn;
			}
			else {
				price = carTemplate.price;
				curType = (CurrencyType)carTemplate.curType;
				upgradeBtn.SetActive(false);
				buyBtn.SetActive(true);
				reqObj = buyBtn;
			}

			var consume = reqObj == null ? null : Util.GetChildRecursion(reqObj, "Text_Consume");

			// upgradable stays true for cars not owned, so the buy price is still written. At max
			// level, reqObj is null and no price is shown.
			if (upgradable && consume != null) {
				var consumeText = consume.GetComponent<Text>();
				var image = Util.GetChildRecursion(consumeText.gameObject, "Image");
				consumeText.text = price.ToString();
				image.GetOrAddComponent<Image>().sprite = CurrencyTool.getMoneyIconSprite(curType);
			}

			upgradeBtn.GetOrAddComponent<EventTrigger>().AddUserData("car", carInfo);
			buyBtn.GetOrAddComponent<EventTrigger>().AddUserData("car", carTemplate);
		}

		protected virtual void UpdateChips(CarUserInfo carInfo, CarTemplate carTemplate)
		{
			var chipBtn = Util.GetChildRecursion(item.panel, "Button_Chip");
			var chipInfo = Util.GetChildRecursion(item.panel, "Info_Chip");

			// Cars with no chip cost hide both chip widgets and skip the user data.
			if (carTemplate.chip <= 0) {
				chipBtn.SetActive(false);
				chipInfo.SetActive(false);
				return;
			}

			chipBtn.GetOrAddComponent<EventTrigger>().AddUserData("car", carTemplate);

			chipBtn.SetActive(!carInfo.isGot);
			chipInfo.SetActive(carInfo.isGot && carInfo.chipCount > 0);

			if (!carInfo.isGot) {
				// For example, 3 of 10 chips shows "3/10" and a slider at 0.3.
				Util.GetChildRecursion(chipBtn, "Slider_Text").GetComponent<Text>().text = string.Format("{0}/{1}", carInfo.chipCount, carTemplate.chip);
				Util.GetChildRecursion(chipBtn, "Slider").GetComponent<Slider>().value = (float)carInfo.chipCount / (float)carTemplate.chip;
			}
			else {
				Util.GetChildRecursion(chipInfo, "Slider_Text").GetComponent<Text>().text = carInfo.chipCount.ToString();
			}
		}

		/// <summary>
		/// Maps a list index to its template and the player's record for it, then runs the main
		/// overload.
		/// </summary>
		protected void SelectCar(int index, bool refreshModel = true)
		{
			var template = Singleton<GameAssetMgr>.Instance.carDB.GetRow<CarTemplate>(templateKeys[index]);
            var userInfo = Account.Instance.car.GetCarUserInfo(template.templateId);
			SelectCar(userInfo, template, refreshModel);
		}

		protected virtual void SelectCar(CarUserInfo carInfo, CarTemplate carTemplate, bool refreshModel)
		{
			this.carInfo = carInfo;
			Util.GetChildRecursion(item.panel, "Text_Car_Name").GetComponent<Text>().text = carTemplate.name;
			var textLv = Util.GetChildRecursion(item.panel, "Text_Lv").GetComponent<Text>();
			textLv.gameObject.SetActive(carInfo.isGot);
			// Shows stored level + 1, so level 0 reads "LV 1". Level 10 shows a localized text
			// instead of a number.
			textLv.text = "LV " + (!carInfo.isGot ? string.Empty :  (carInfo.level == 10) ? Utility.GetTxt("ui/key28") : (carInfo.level + 1).ToString());
			textLv.gameObject.SetActive(carInfo.isGot);
			
			var isGot = carInfo.isGot;
			// True only when a different car template is shown than last time; this is passed to
			// UpdateStrengthEffect.
			var modelDirty = curShowId != carTemplate.templateId;
			curShowId = carTemplate.templateId;
			
			if (isGot) {
				// Only owned cars become the active car that OnClosed saves.
				activeId = carTemplate.templateId;
			}

			// Each stat row shows the player's value if owned, otherwise the level 0 value. The
			// max marker uses the level 10 value, the next value uses level + 1, and the slider
			// scale is the upper end of the stat's range.
			UpdatePropItem(Util.GetChildRecursion(item.panel, "Item_Hp"), carInfo,
				isGot ? carInfo.hp : carTemplate.hp(0),
				carTemplate.hp(10),
				carTemplate.hp(0),
				CarTemplate.HpRange.y,
                carTemplate.hp(carInfo.level + 1),
                null,
				false);

			UpdatePropItem(Util.GetChildRecursion(item.panel, "Item_MaxSpeed"), carInfo,
				isGot ? carInfo.maxSpeed : carTemplate.maxSpeed(0),
				carTemplate.maxSpeed(10),
				carTemplate.maxSpeed(0),
				CarTemplate.MaxSpeedRange.y,
                carTemplate.maxSpeed(carInfo.level + 1),
                (val) => CarTemplate.CalcShowMaxSpeed(val),
				true);

			UpdatePropItem(Util.GetChildRecursion(item.panel, "Item_Accel"), carInfo,
				isGot ? carInfo.accel : carTemplate.accel(0),
				carTemplate.accel(10),
				carTemplate.accel(0),
				CarTemplate.AccelSpeedRange.y,
                carTemplate.accel(carInfo.level + 1),
				(val) => CarTemplate.CalcShowMaxSpeed(val),
				true);

			UpdatePropItem(Util.GetChildRecursion(item.panel, "Item_Op"), carInfo,
				isGot ? carInfo.operation : carTemplate.operation(0),
				carTemplate.operation(10),
				carTemplate.operation(0),
                CarTemplate.MaxSteerAngleRange.y,
                carTemplate.operation(carInfo.level + 1),
                (val) => CarTemplate.CalcShowOperation(val),
				false);
			
			UpdateButtons(carInfo, carTemplate);
			UpdateChips(carInfo, carTemplate);

			if (refreshModel) {
				// Reuses the strength item stored in UIMain so the equipped item stays on the new
				// model.
				StartCoroutine(UIMain.Instance.UpdateStrengthEffect(modelDirty, carInfo.template, Account.Instance.role.GetCurRoleUserInfo().template, UIMain.strengthTemplate));
			}
			
			ResetArrows();
		}

		protected override void OnIndexChanged(int index)
		{
			SelectCar(index);
		}

		public override Dictionary<string, EventTrigger.PointerHandler> GetClickedHandlers()
		{
			var handlers = new Dictionary<string, EventTrigger.PointerHandler>();
			handlers.Add("Button_Back", OnExitClicked);
			handlers.Add("Button_Left", OnLeftClicked);
			handlers.Add("Button_Right", OnRightClicked);
			handlers.Add("Button_Buy_Car", OnBuyCarClicked);
			handlers.Add("Button_Upgrade_Car", OnUpgradeCarClicked);
			handlers.Add("Button_Chip", OnChipExchangeCarClicked);
			return handlers;
		}

		/// <summary>
		/// Clicking the model acts like pressing Buy, using the car last stored on the Buy button.
		/// </summary>
		protected override void OnModelClicked()
		{
			var btn = Util.GetOrAddComponent <EventTrigger>(buyBtn);
			OnBuyCarClicked(btn, null);
		}

		protected virtual void OnBuyCarClicked(EventTrigger trigger, PointerEventData data)
		{
			var car = trigger.GetUserData<CarTemplate>("car");
            var carInfo = Account.Instance.car.GetCarUserInfo(car.templateId);
			
			if (carInfo.isGot) {
				// 已经有的车,什么也不干
                return;	
			}

			// Affordability is checked against the price of the car last passed to SelectCar.
			var enoughMoney = CurrencyTool.HasEnoughMoney((CurrencyType)this.carInfo.template.curType, this.carInfo.template.price);
			
			if (enoughMoney) {
				BuyCar(car);
			}
			else {
				ShowBuyCarGift(car);
			}
		}

		/// <summary>
		/// One car id opens a fixed shop row, and on success it only redraws. Other cars open a
		/// shop row chosen by their currency, and the callback buys the car if the purchase
		/// succeeded and the money now suffices.
		/// </summary>
		protected void ShowBuyCarGift(CarTemplate car)
		{		
			if (car.templateId == 7000)
			{
                UIBuyGift.Open(Singleton<GameAssetMgr>.Instance.shopDB.GetRow<ShopTemplate>(14), success =>
			    {
                    if (success)
                        SelectCar(curIndex, false);
                    
                }, true, true);
            }
			else
			{
				var cb = new Action<bool>(s => {
					if (s) {
						var enoughMoney = CurrencyTool.HasEnoughMoney((CurrencyType)this.carInfo.template.curType, this.carInfo.template.price);
						if (enoughMoney) {
							BuyCar(car);
						}
					}
				});

				// Currencies other than Gold and Diamond open no shop, but the tip below is still
				// shown.
				switch ((CurrencyType)car.curType)
				{
					case CurrencyType.Gold:
						UIBuyGift.Open(Singleton<GameAssetMgr>.Instance.shopDB.GetRow<ShopTemplate>(6), cb, true, true);
						break;
					case CurrencyType.Diamond:
						UIBuyGift.Open(Singleton<GameAssetMgr>.Instance.shopDB.GetRow<ShopTemplate>(3), cb, true, true);
						break;	
				}
				
				UIFlowTip.Open(string.Format(Utility.GetTxt("ui/key33"), CurrencyTool.getMoneyTypeNameCN((CurrencyType)car.curType), car.price));
			}
		}

		protected void BuyCar(CarTemplate car)
		{
			// Nothing changes unless ConsumeMoney succeeds; then the car is added, the account is
			// saved and the view is redrawn.
			if (CurrencyTool.ConsumeMoney((CurrencyType)car.curType, car.price, true)) {
                CarUserInfo carInfo = Account.Instance.car.GetCarUserInfo(car.templateId);
                Account.Instance.car.AddCar(car.templateId);
				Account.Save();
				SelectCar(curIndex, false);
				Utility.PlayAudioEffect(this, "Audio/UI/Magical.wav");
			}
		}

		protected void OnChipExchangeCarClicked(EventTrigger trigger, PointerEventData data)
		{
			var car = trigger.GetUserData<CarTemplate>("car");
            var userInfo = Account.Instance.car.GetCarUserInfo(car.templateId);

			// The exchange needs the full chip cost. For example, 12 chips with a cost of 10
			// leaves 2.
			if (userInfo.chipCount >= car.chip) {
				userInfo.chipCount -= car.chip;
                Account.Instance.car.AddCar(car.templateId);
                Account.Save();
				SelectCar(curIndex, false);
				Utility.PlayAudioEffect(this, "Audio/UI/Magical.wav");
			}
		}

		protected void OnUpgradeCarClicked(EventTrigger trigger, PointerEventData data)
		{
			var car = trigger.GetUserData<CarUserInfo>("car");
			// The price comes from the upgrade row for the next level, matching what UpdateButtons
			// displayed.
			var upgrade = Singleton<GameAssetMgr>.Instance.carUpgradeDB.GetRow<CarUpgradeTemplate>(car.GetUpgradeId(car.level + 1));
            if (CurrencyTool.ConsumeMoney(upgrade.curType, upgrade.price)) {
				// 升级
				car.Upgrade(1);
				Account.Save();
				SelectCar(curIndex, false);
				Utility.PlayAudioEffect(this, "Audio/carUpgrage.ogg");
				Utility.PlayEffect(this, UIMain.Instance.Platform, "Effect/qicheshengjitexiao.prefab");
				Account.plugin.LogEvent("Item_UpgradeCar", null);
            }
        }

		/// <summary>
		/// Runs every frame to refresh the upgrade and buy markers, and does nothing until
		/// SelectCar has set carInfo.
		/// </summary>
		private void Update()
		{
			if (carInfo != null) {
				upgradeRed.SetActive(carInfo.Updatable());
				buyRed.SetActive(carInfo.template.Affordable());
			}
		}
	}
}
