/*
 * Fills a race ranking list with one row per kart in Scene.Instance.kartRoleList, in list order,
 * and refreshes every row each frame so running times keep counting. OnOpened reuses the prefab's
 * Item as row 0 and clones it for the rest. Update relies on content child i being the row for
 * list entry i. The Next button destroys the panel and opens the reward screen.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace Jalledex {
	public class UIRankingList : UIScriptBehaviour {

		public static void Open()
		{
			UIPanelItem item = new UIPanelItem();
			item.hideBelowUI = true;
			item.isModal = false;
			Utility.PushUI<UIRankingList>("UI/RankingList.prefab", item);
		}
		
		public override IEnumerator OnOpened()
		{
			Transform template = transform.Find("Viewport/Content/Item");
			Transform parent = template.parent;
			// init items
			for(int i = 0; i < Scene.Instance.kartRoleList.Count; ++i) {
				KartRole kartRole = Scene.Instance.kartRoleList[i];
				
				Transform item;
				// Row 0 is the template itself, so n karts yield exactly n rows with no leftover
				// template.
				if(i == 0) {
					item = template;
				} else {
					item = GameObject.Instantiate(template);
					item.SetParent(parent, false);
				}
				
				SetItemData(kartRole, item, i, Scene.Instance.startTime);
			}
			
			Button next = transform.Find("Next").GetComponent<Button>();
			next.onClick.AddListener(Next);
			
			return null;
		}

		/// <summary>
		/// Rewrites every row every frame, so clocks of unfinished karts and death markers stay
		/// current. Child i must still be the row for entry i.
		/// </summary>
		void Update()
		{
			Transform content = transform.Find("Viewport/Content");
			for(int i = 0; i < Scene.Instance.kartRoleList.Count; ++i) {
				KartRole kartRole = Scene.Instance.kartRoleList[i];
				
				SetItemData(kartRole, content.GetChild(i), i, Scene.Instance.startTime);
			}
		}
		
		private void Next()
		{
			GameObject.Destroy(item.panel);
			UIReward.Open();
		}
		
		public static void SetItemData(KartRole kartRole, Transform item, int ranking, float startTime)
		{
			Image rankingImage = item.Find("RankingNumber/Image").GetComponent<Image>();
			Image headIconSprite = item.Find("HeadIcon/Icon").GetComponent<Image>();
			Text driverName = item.Find("DriverName").GetComponent<Text>();
			Text carName = item.Find("CarName").GetComponent<Text>();
			Text time = item.Find("Time").GetComponent<Text>();
			Transform selected = item.Find("Selected");
			Transform destroy = carName.transform.Find("Destroy");
			Transform elimination = carName.transform.Find("Elimination");

			// A ranking beyond the configured sprite array keeps the prefab's number image instead
			// of indexing out of range.
			if (ranking < Singleton<GameAssetMgr>.Instance.gameConfig.rankNumbers.Length && ranking >= 0)
			{
				rankingImage.sprite = Singleton<GameAssetMgr>.Instance.gameConfig.rankNumbers[ranking];
			}

			driverName.text = kartRole.roleUserInfo.template.name;
			carName.text = kartRole.carUserInfo.template.name;

			// headIcon
			headIconSprite.sprite = kartRole.headIcon;
			
			// time
			float curTime = kartRole.finishedTime == 0 ? Time.time - Scene.Instance.startTime : kartRole.finishedTime;
			// A finishedTime of zero means the kart is still racing, so the clock shows time since
			// Scene.Instance.startTime. The format is minutes : seconds : hundredths. For 75.456
			// s: 75 / 60 = 1, 75 % 60 = 15, and 7545.6 % 100 = 45.6, which the 00 format rounds,
			// giving "01 : 15 : 46".
			time.text = string.Format("{0:00} : {1:00} : {2:00}", (int)curTime / 60, (int)curTime % 60, curTime * 100 % 100);
			
			destroy.gameObject.SetActive(kartRole.deathType == DeathType.Destroy);
			elimination.gameObject.SetActive(kartRole.deathType == DeathType.Elimination);
			//selected
			selected.gameObject.SetActive(kartRole == Scene.Instance.player);
		}
	}
}
