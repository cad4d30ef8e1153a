using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalledex
{
	/// <summary>
	/// Pre-race panel of one level: its name, title, description, preview, star conditions
	/// (and the stars already earned, when showStar is set, as from the chapter map) and the
	/// hearts it costs. Yes spends the hearts and starts the race with the car picked in
	/// UICarSelect and the current role; Back closes it.
	/// </summary>
	public class UILevelConfirm : UIScriptBehaviour
	{
		public static LevelTemplate level;
		public static string displayName;
		public static bool showStar;
		public static Action onEnter;

		public static void Open(LevelTemplate level, string displayName, bool showStar, Action onEnter)
		{
			UILevelConfirm.level = level;
			UILevelConfirm.displayName = displayName;
			UILevelConfirm.showStar = showStar;
			UILevelConfirm.onEnter = onEnter;

			UIPanelItem item = new UIPanelItem();
			item.isModal = true;
			Utility.PushUI<UILevelConfirm>("UI/LevelConfirm.prefab", item);
		}

		public override IEnumerator OnOpened()
		{
			Util.GetChildRecursion(item.panel, "Text_Name").GetComponent<Text>().text = displayName;
			Util.GetChildRecursion(item.panel, "Text_Title").GetComponent<Text>().text = level.name;
			Util.GetChildRecursion(item.panel, "Text_Desc").GetComponent<Text>().text = level.desc;
			Util.GetChildRecursion(item.panel, "Text_Heart").GetComponent<Text>().text = level.heart.ToString();
			Util.GetOrAddComponent<ImageSpriteLoader>(Util.GetChildRecursion(item.panel, "Image_Level")).SetPath("UI/Icons/Level/" + level.previewIcon);

			// StarPanel holds Star1..Star3, each a condition Text with a "Star" mark shown for the
			// stars this level has already earned.
			GameObject starPanel = Util.GetChildRecursion(item.panel, "StarPanel");
			int star = Account.Instance.level.GetLevelUserInfo(level.templateId).star;
			for (int i = 0; i < LevelTemplate.StarNumPerLevel; ++i)
			{
				GameObject starGo = Util.GetChildRecursion(starPanel, "Star" + (i + 1));
				starGo.GetComponent<Text>().text = level.GetStarCondition(i).ToString();
				Util.GetChildRecursion(starGo, "Star").SetActive(showStar && i < star);
			}
			return null;
		}

		public override Dictionary<string, EventTrigger.PointerHandler> GetClickedHandlers()
		{
			Dictionary<string, EventTrigger.PointerHandler> handlers = new Dictionary<string, EventTrigger.PointerHandler>();
			handlers.Add("Button_Yes", OnYesClicked);
			handlers.Add("Button_Back", OnBackClicked);
			return handlers;
		}

		void OnYesClicked(EventTrigger trigger, PointerEventData data)
		{
			// Starting the race clears the panels, this one included.
			Action enter = onEnter;
			if (EnterLevel(level, -1) && enter != null)
			{
				enter();
			}
		}

		void OnBackClicked(EventTrigger trigger, PointerEventData data)
		{
			Singleton<UIPanelManager>.Instance.PopUI(item.panel);
		}

		/// <summary>
		/// Spends the level's hearts (too few opens the heart shop and starts nothing) and starts
		/// the race with the car picked in UICarSelect, or the current car when none owned was
		/// picked, and the current role.
		/// </summary>
		internal static bool EnterLevel(LevelTemplate level, int cupId)
		{
			if (!CurrencyTool.ConsumeMoney(CurrencyType.Heart, level.heart))
			{
				return false;
			}
			CarUserInfo car = UICarSelect.selectedCar;
			if (car == null || !car.isGot)
			{
				car = Account.Instance.car.GetCurCarUserInfo();
			}
			RoleUserInfo role = Account.Instance.role.GetCurRoleUserInfo();
			Singleton<Engine>.Instance.StartCoroutine(GoToLevel(car, role, level, cupId));
			return true;
		}

		/// <summary>
		/// Closes every panel, loads the level's scene, then sets the scene's level and cup
		/// (-1 for a level outside a cup), loads its resources for this role and car and starts
		/// the countdown.
		/// </summary>
		public static IEnumerator GoToLevel(CarUserInfo car, RoleUserInfo role, LevelTemplate level, int cupId)
		{
			Singleton<UIPanelManager>.Instance.Clear();

			LoadOperation op = AssetManager.LoadLevelAsync(level.scene);
			yield return Singleton<Engine>.Instance.StartCoroutine(op);

			Scene scene = MonoSingleton<Scene>.Instance;
			scene.levelId = level.templateId;
			scene.cupId = cupId;
			yield return scene.StartCoroutine(scene.LoadResource(role, car));
			scene.Initiation();
		}
	}
}
