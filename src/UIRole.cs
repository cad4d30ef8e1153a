/*
 * Drives the role selection screen: browsing roles from the role table with arrows, showing the
 * selected role's name, level, skill and four stat rows, and buying or upgrading it. OnOpened
 * caches buttons, counts the browsable roles and selects the account's current role. Every
 * selection runs SelectRole, which rewrites labels, buttons and arrows and records the shown and
 * last owned role ids. The buy and upgrade handlers read role objects that UpdateButtons attached
 * to their buttons, save the account, then reselect the same index to refresh.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Jalledex {
	public class UIRole : UIGiftPopupBehaviour
	{
		public static void Open(bool showGift)
		{
			GiftPanelItem item = new GiftPanelItem();
			item.isModal = false;
			item.hideBelowUI = true;
			item.isShowGift = showGift;
			
			item.giftKey = "2";

			Utility.PushUI<UIRole>("UI/Role.prefab", item);
		}
		
		public override IEnumerator OnOpened()
		{
			// While this panel is open, clicking the main screen's model calls OnModelClicked.
			// OnClosed restores UIPlayerInfo.Open.
			UIMain.destCamPos = UIMain.uiCamPos;
			UIMain.onModelClicked = OnModelClicked;

			leftBtn = Util.GetChildRecursion(item.panel, "Button_Left");
			rightBtn = Util.GetChildRecursion(item.panel, "Button_Right");
			buyBtn = Util.GetChildRecursion(item.panel, "Button_Buy_Car");
			upgradeBtn = Util.GetChildRecursion(item.panel, "Button_Upgrade_Car");
			upgradeRed = Util.GetChildRecursion(item.panel, "UpgradeRed");
			buyRed = Util.GetChildRecursion(item.panel, "BuyRed");

			templateKeys = Singleton<GameAssetMgr>.Instance.roleDB.GetKeys();
			// totalIndex starts at the key count and drops by one per monster role. With 6 keys
			// and 2 monsters, the arrows span indices 0 to 3.
			totalIndex = templateKeys.Count;
			int count = totalIndex;
			RoleUserInfo roleInfo = Account.Instance.role.GetCurRoleUserInfo();
			for( int i = 0; i < count; ++i )
			{
				RoleTemplate roleTemplate = Singleton<GameAssetMgr>.Instance.roleDB.GetRow<RoleTemplate>(templateKeys[i]);
				// curIndex ends at the key index of the account's current role. If no key matches,
				// it keeps its prior value.
				if( roleTemplate.templateId == roleInfo.id )
				{
					curIndex = i;
				}
				if( roleTemplate.isMonster )
					-- totalIndex;
			}
			
			SelectRole(roleInfo, roleInfo.template);

			StartCoroutine(PlayAudioEffectOnce(GetAudioPath(roleInfo.template)));
			return base.OnOpened ();
		}

		public override void OnClosed()
		{
			UIMain.onModelClicked = UIPlayerInfo.Open;
			UIMain.destCamPos = UIMain.originCamPos;
			// If the shown role is not the account's current one, the account switches to
			// activeId, the last owned role shown. Browsing onto an unowned role therefore leaves
			// the last owned role selected.
			if (Account.Instance.role.CurRoleId != curShowId)
			{
				Account.Instance.role.CurRoleId = activeId;
			}
		}

		protected void ResetArrows()
		{
			// Each arrow hides at its end of the browsable range, and both hide when fewer than
			// two roles are browsable.
			bool left = totalIndex > 1 && curIndex > 0;
			bool right = totalIndex > 1 && curIndex < (totalIndex - 1);
			leftBtn.SetActive(left);
			rightBtn.SetActive(right);
		}
		
		protected string FormatPropValue( string format, float value )
		{
			// An empty format prints the value truncated, so 12.7 becomes "12". The default row
			// format gives "12.7%".
			return string.IsNullOrEmpty(format) ? ((int)value).ToString() : string.Format(format, value);
		}
		
		/// <summary>
		/// SelectRole passes three values. The current value is the owned role's rate, or the
		/// template's level 0 rate for an unowned role. The cap is the level 10 rate, and next is
		/// the level + 1 rate.
		/// </summary>
		protected void UpdatePropItem(GameObject item, RoleUserInfo roleInfo, float curValue, float maxUpdateValue, float nextValue, string format = "{0}%")
		{
			Util.GetChildRecursion(item, "Text_Addtive").GetComponent<Text>().text = FormatPropValue(format, curValue);
			
			GameObject textToObj = Util.GetChildRecursion(item, "Text_To");
			GameObject textTopObj = Util.GetChildRecursion(item, "Text_Top");
			// Unowned or max-level roles show the cap in Text_Top. Otherwise Text_To shows the
			// next level's value.
			bool showNextProp = ( roleInfo != null && !roleInfo.IsMaxUpgradeLevel );
			if ( !showNextProp )
			{
				textToObj.SetActive(false);
				textTopObj.SetActive(true);
				textTopObj.GetComponent<Text>().text = FormatPropValue(format, maxUpdateValue);
			}
			else
			{
				textToObj.SetActive(true);
				textToObj.GetComponent<Text>().text = FormatPropValue(format, nextValue);
				
				textTopObj.SetActive(false);
			}
		}

		private void UpdateButtons( RoleUserInfo roleInfo, RoleTemplate roleTemplate )
		{
			bool isOwn = ( roleInfo != null );
			bool isShowUpgradeBtn = true;
			int needMoney = 0;
			CurrencyType needCurType = CurrencyType.Gold;

			GameObject needMoneyParentObj = null;
			
			// 显示按钮
			if ( isOwn )
			{
				// An owned role shows the upgrade button, priced from the next level's upgrade
				// row, or no price button at max level. An unowned role shows the buy button,
				// priced from its template.
				isShowUpgradeBtn = !roleInfo.IsMaxUpgradeLevel;

				if ( isShowUpgradeBtn )
				{
					int upgradeId = roleInfo.GetUpgradeId(roleInfo.level+1);
					RoleUpgradeTemplate upgradeTemplate = Singleton<GameAssetMgr>.Instance.roleUpgradeDB.GetRow<RoleUpgradeTemplate>(upgradeId);
					needCurType = (CurrencyType)upgradeTemplate.curType;
					needMoney = upgradeTemplate.price;
				}
				
				upgradeBtn.SetActive(isShowUpgradeBtn);
				buyBtn.SetActive(false);

				needMoneyParentObj = isShowUpgradeBtn ? upgradeBtn : null;
			}
			else
			{
				needMoney = roleTemplate.price;
				needCurType = (CurrencyType)roleTemplate.curType;
				
				upgradeBtn.SetActive(false);
				buyBtn.SetActive(true);
				
				needMoneyParentObj = buyBtn;
			}
			
			// 消耗
			GameObject consumeObj = needMoneyParentObj == null ? null : Util.GetChildRecursion(needMoneyParentObj, "Text_Consume");
			// At max level needMoneyParentObj is null, so the price text is left untouched.
			if( isShowUpgradeBtn && consumeObj != null )
			{
				consumeObj.SetActive(isShowUpgradeBtn);
				
				Text consumeTxt = consumeObj.GetComponent<Text>();
				GameObject iconObj = Util.GetChildRecursion(consumeTxt.gameObject, "Image");// 货币icon
				
				consumeTxt.text = needMoney.ToString();
				
				Util.GetOrAddComponent<Image>(iconObj).sprite = CurrencyTool.getMoneyIconSprite(needCurType);
			}

			// The click handlers read these back. Upgrade gets the RoleUserInfo, which is null for
			// an unowned role, and buy gets the template.
			Util.GetOrAddComponent<EventTrigger>(upgradeBtn).AddUserData("role", roleInfo);
			Util.GetOrAddComponent<EventTrigger>(buyBtn).AddUserData("role", roleTemplate);
		}
		
		private RoleTemplate SelectRole( int index )
		{
			RoleTemplate roleTemplate = Singleton<GameAssetMgr>.Instance.roleDB.GetRow<RoleTemplate>(templateKeys[index]);
			RoleUserInfo roleInfo = Account.Instance.role.GetRoleUserInfo(roleTemplate.templateId);
			SelectRole( roleInfo, roleTemplate );
			
			return roleTemplate;
		}
		
		private void SelectRole( RoleUserInfo roleInfo, RoleTemplate roleTemplate )
		{
			this.roleInfo = roleInfo;
			this.roleTemplate = roleTemplate;

			bool isOwn = ( roleInfo != null );
			// This is compared before curShowId is updated. The strength effect therefore starts
			// only when a different role is shown, not on the refresh after a buy or upgrade.
			bool showAddEffect = ( curShowId != roleTemplate.templateId );
			curShowId = roleTemplate.templateId;
			// activeId follows only owned roles, and OnClosed falls back to it.
			if (isOwn) activeId = roleTemplate.templateId;
			// name
			Util.GetChildRecursion(item.panel, "Text_Car_Name").GetComponent<Text>().text = roleTemplate.name;
			Util.GetChildRecursion(item.panel, "Text_Role_Desc").GetComponent<Text>().text = roleTemplate.desc;
			
			// 等级
			Text curLevelTxt = Util.GetChildRecursion(item.panel, "Text_Lv").GetComponent<Text>();
			curLevelTxt.gameObject.SetActive( roleInfo != null );
			// Levels are shown one-based, so level 3 reads "LV 4". Level 10 shows a text entry
			// instead of a number.
			curLevelTxt.text = "LV " + (roleInfo == null ? string.Empty : ( roleInfo.level == 10f ? Utility.GetTxt("ui/key28") : ( roleInfo.level + 1 ).ToString()));
			
			// 技能
			SkillTemplate skillTemplate = Singleton<GameAssetMgr>.Instance.skillDB.GetRow<SkillTemplate>(roleTemplate.skillId);
			Util.GetChildRecursion(item.panel, "Text_SkillName").GetComponent<Text>().text = skillTemplate.name;
			Util.GetOrAddComponent<ImageSpriteLoader>(Util.GetChildRecursion(item.panel, "Image_Skill")).SetPath(skillTemplate.iconPath);
			// An unowned role has its skill described at level 0.
			Util.GetChildRecursion(item.panel, "Text_CurSkillDesc").GetComponent<Text>().text = skillTemplate.GetSkillDesc(isOwn ? roleInfo.level : 0);
			
			bool showNextSkillDesc = ( roleInfo != null && !roleInfo.IsMaxUpgradeLevel );
			GameObject textNextDescObj = Util.GetChildRecursion( item.panel, "Text_NextSkillDesc");
			textNextDescObj.SetActive(showNextSkillDesc);
			if ( showNextSkillDesc )
			{
				textNextDescObj.GetComponent<Text>().text = skillTemplate.GetUpgradeDesc(roleInfo.level+1);
			}
			
			// update durability
			UpdatePropItem(Util.GetChildRecursion(item.panel, "Item_Durability"), roleInfo, isOwn ? roleInfo.hpRate : roleTemplate.hpRate(0), roleTemplate.hpRate(10),
			               roleInfo == null ? 0f : roleTemplate.hpRate(roleInfo.level + 1));
			
			// 操作
			UpdatePropItem(Util.GetChildRecursion(item.panel, "Item_Op"), roleInfo, isOwn ? roleInfo.operationRate : roleTemplate.operationRate(0), roleTemplate.operationRate(10),
			               roleInfo == null ? 0f : roleTemplate.operationRate(roleInfo.level + 1));

			// 金币
			UpdatePropItem(Util.GetChildRecursion(item.panel, "Item_Gold"), roleInfo, isOwn ? roleInfo.goldRate : roleTemplate.goldRate(0), roleTemplate.goldRate(10),
			               roleInfo == null ? 0f : roleTemplate.goldRate(roleInfo.level + 1));

			// 技能cd
			UpdatePropItem(Util.GetChildRecursion(item.panel, "Item_CD"), roleInfo, isOwn ? roleInfo.cooldown : roleTemplate.cooldown(0), roleTemplate.cooldown(10),
			               roleInfo == null ? 0f : roleTemplate.cooldown(roleInfo.level + 1), "{0}s");

			// 按钮
			UpdateButtons(roleInfo, roleTemplate);

			if( showAddEffect )
			{
				CarTemplate carTemplate = Account.Instance.car.GetCurCarUserInfo().template;
				StartCoroutine(UIMain.Instance.UpdateStrengthEffect(true, carTemplate, roleTemplate, null));
			}

			ResetArrows();
		}
		
		public IEnumerator PlayAudioEffectOnce(string path)
		{
			LoadOperation op = AssetManager.LoadResourceAsync(path);
			yield return StartCoroutine(op);
			// The previous voice clip is stopped once the new one has loaded, so selections do not
			// overlap their lines.
			if ( selectedAudio != null ) { selectedAudio.Stop(); }
			selectedAudio = Singleton<SoundManager>.Instance.PlayEffect(op.Asset as AudioClip, false);
		}
		
		public override Dictionary<string, EventTrigger.PointerHandler> GetClickedHandlers()
		{
			Dictionary<string, EventTrigger.PointerHandler> handlers = new Dictionary<string, EventTrigger.PointerHandler>();
			handlers.Add("Button_Back", OnExitClicked);
			handlers.Add("Button_Left", OnLeftClicked);
			handlers.Add("Button_Right", OnRightClicked);
			handlers.Add("Button_Buy_Car", OnBuyRoleClicked);
			handlers.Add("Button_Upgrade_Car", OnUpgradeRoleClicked);
			return handlers;
		}

		protected virtual void OnModelClicked()
		{
			// Reuses the buy path with the buy button's trigger, whose attached template is the
			// shown role. For an owned role, the buy handler returns without effect.
			OnBuyRoleClicked(Util.GetOrAddComponent<EventTrigger>(buyBtn), null);
		}
		
		private string GetAudioPath(RoleTemplate roleTemplate)
		{
			return "Audio/" + roleTemplate.audioPaths[Singleton<GameAssetMgr>.Instance.gameConfig.showVoiceAudioIndex];
		}

		protected virtual void OnIndexChanged(int index)
		{
			RoleTemplate roleTemplate = SelectRole(index);
			
			StartCoroutine(PlayAudioEffectOnce(GetAudioPath(roleTemplate)));
		}
		
		protected void OnLeftClicked(EventTrigger trigger, UnityEngine.EventSystems.PointerEventData data)
		{
			// At an edge the clamp returns curIndex unchanged, so nothing happens. For example, at
			// curIndex 0, -1 clamps to 0.
			int clampIndex = Mathf.Clamp(curIndex-1, 0, totalIndex-1);
			if ( clampIndex == curIndex )
			{
				return;
			}
			
			OnIndexChanged(--curIndex);
		}
		
		protected void OnRightClicked(EventTrigger trigger, UnityEngine.EventSystems.PointerEventData data)
		{
			int clampIndex = Mathf.Clamp(curIndex+1, 0, totalIndex-1);
			
			if ( clampIndex == curIndex )
			{
				return;
			}
			
			OnIndexChanged(++curIndex);
		}
		
		protected void OnExitClicked(EventTrigger trigger, UnityEngine.EventSystems.PointerEventData data)
		{
			UIMain.destCamPos = UIMain.originCamPos;
			GameObject.Destroy(item.panel);
		}
		
		protected void OnBuyRoleClicked(EventTrigger trigger, UnityEngine.EventSystems.PointerEventData data)
		{
			// An already owned role cannot be bought again.
			RoleTemplate roleTemplate = trigger.GetUserData<RoleTemplate>("role");
			RoleUserInfo roleInfo = Account.Instance.role.GetRoleUserInfo(roleTemplate.templateId);
			if( roleInfo != null )
			{
				return;
			}
			if( CurrencyTool.ConsumeMoney((CurrencyType)roleTemplate.curType, roleTemplate.price, true) )
			{
				Account.Instance.role.AddRole(roleTemplate.templateId);
				Account.Save();
				// Reselecting the same index refreshes level, stats, buttons and arrows for the
				// new ownership state.
				SelectRole(curIndex);
				Utility.PlayAudioEffect(this, "Audio/UI/Magical.wav");
			}
		}
		
		protected void OnUpgradeRoleClicked(EventTrigger trigger, UnityEngine.EventSystems.PointerEventData data)
		{
			RoleUserInfo roleInfo = trigger.GetUserData<RoleUserInfo>("role");
			
			// The price comes again from the next level's upgrade row, matching what UpdateButtons
			// displayed.
			int upgradeId = roleInfo.GetUpgradeId(roleInfo.level+1);
			RoleUpgradeTemplate upgradeTemplate = Singleton<GameAssetMgr>.Instance.roleUpgradeDB.GetRow<RoleUpgradeTemplate>(upgradeId);
			if( CurrencyTool.ConsumeMoney(upgradeTemplate.curType, upgradeTemplate.price) )
			{
				roleInfo.Upgrade(1);
				Account.Save();
				SelectRole(curIndex);
				Utility.PlayAudioEffect(this, "Audio/roleUpgrage.ogg");
				Utility.PlayEffect(this, UIMain.Instance.Platform, "Effect/renwushengjitexiao.prefab");

				Account.plugin.LogEvent("Item_UpgradeRole");
			}
		}
		
		protected GameObject leftBtn;
		protected GameObject rightBtn;
		protected GameObject buyBtn;
		protected GameObject upgradeBtn;
		protected GameObject upgradeRed;
		protected GameObject buyRed;
		/// <summary>
		/// Index into templateKeys. Arrow navigation keeps it within 0 to totalIndex - 1.
		/// </summary>
		protected int curIndex;
		/// <summary>
		/// Template id of the last owned role shown, used by OnClosed.
		/// </summary>
		protected int activeId;
		protected int curShowId;
		protected int totalIndex;
		protected List<int> templateKeys;
		protected AudioSource selectedAudio = null;

		/// <summary>
		/// Set by SelectRole and read every frame by Update. It is null while an unowned role is
		/// shown.
		/// </summary>
		protected RoleUserInfo roleInfo;
		protected RoleTemplate roleTemplate;

		private void Update()
		{
			// upgradeRed shows whether the owned role can be upgraded, and buyRed whether the
			// shown template is affordable.
			if (roleInfo != null)
				upgradeRed.SetActive(roleInfo.Updatable());

			if (roleTemplate != null)
				buyRed.SetActive(roleTemplate.Affordable());
		}
	}
}
