/*
 * Shows the end-of-race result: victory or defeat art and sound, the level icon, each star
 * condition with its achieved number, and the gold collected. A coroutine reveals earned stars
 * every half second and, on victory, opens the star reward. enableNext stays false until that
 * chain finishes, and only then does a background click run Next. Next continues to card flipping
 * on victory, or hands control back through OnMatchReturn on defeat.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace Jalledex {
	public class UIReward : UIScriptBehaviour {
		public static void Open()
		{
			UIPanelItem item = new UIPanelItem();
			item.hideBelowUI = true;
			item.isModal = false;
			Utility.PushUI<UIReward>("UI/Reward.prefab", item);
		}

		/// <summary>
		/// Gates the background click. OnOpened resets it, and it becomes true only at the end of
		/// StarAnimation's chain.
		/// </summary>
		public bool enableNext = false;

		public override IEnumerator OnOpened()
		{
			enableNext = false;
			Transform victory = transform.Find("Victory");
			Transform defeated = transform.Find("Defeated");
			bool win = Singleton<SettlementManager>.Instance.IsVictory();
			victory.gameObject.SetActive(win);
			defeated.gameObject.SetActive(!win);

			Utility.PlayAudioEffect(this, win ? "Audio/win.ogg" : "Audio/lose.ogg");

			LevelTemplate levelTemplate = Singleton<GameAssetMgr>.Instance.levelDB.GetRow<LevelTemplate>(Scene.Instance.levelId);

			Util.GetOrAddComponent<ImageSpriteLoader>(Util.GetChildRecursion(gameObject, "Image_Level")).SetPath("UI/Icons/Level/" + levelTemplate.previewIcon);

			Transform starPanel = transform.Find("Content/StarPanel");
			StarCondition[] conditions = Singleton<SettlementManager>.Instance.starConditions;
			
			for(int i = 0; i < conditions.Length; ++i)
			{
				// Condition i maps to child Star(i+1), so the prefab needs at least as many Star
				// children as there are conditions.
				Text star = starPanel.transform.Find("Star" + (i + 1)).GetComponent<Text>();
				
				star.text = conditions[i].ToString();
				
				Text number = star.transform.Find("Text").GetComponent<Text>();
				number.text = conditions[i].GetActualNumber().ToString();
				
				// An unmet condition is flagged by turning its achieved number red.
				if (!conditions[i].IsComplete())
				{
					number.color = Color.red;
				}
			}

			Text coin = transform.Find("Content/GoldRewardPanel/GoldCount").GetComponent<Text>();
			int starNumber = Singleton<SettlementManager>.Instance.CalculateStarNumber();
			coin.text = Scene.Instance.player.gotGoldCount.ToString();

			StartCoroutine(StarAnimation());

			// Gift "13" is offered only after guide step 1, on a defeat that earned no star.
			if (NewbieGuideStart.IsAfterGuide(1) && !win && starNumber < 1)
			{
				SwitchDefine.ShowGift("13", (bool success) => 
				        {
					if (success)
						SwitchDefine.GiftIndexPlusPlus("13");
				});
			}

			Util.GetOrAddComponent<EventTrigger>(Util.GetChildRecursion(gameObject, "Bg")).onClicked = delegate(Jalledex.EventTrigger x, UnityEngine.EventSystems.PointerEventData y) {
				if(this.enableNext)
				{
					this.Next();
				}
			};
			
			return null;
		}

		private IEnumerator StarAnimation()
		{
			int starNum = Singleton<SettlementManager>.Instance.CalculateStarNumber();
			Transform stars = Util.GetChildRecursion(transform, "Stars_White");
			for(int i = 0; i < starNum; ++i) 
			{
				// Each star waits 0.5 s before appearing, so three stars finish at 1.5 s.
				yield return new WaitForSeconds(0.5f);
				stars.GetChild(i).gameObject.SetActive(true);
			}

			if (Singleton<SettlementManager>.Instance.IsVictory()) {
				UIStarReward.Open(delegate {
					if(NewbieGuideStart.IsAfterGuide(1))
					{
						// If ShowGift returns false, no popup appeared, so Next is enabled at
						// once. Otherwise the popup's callback enables it.
						if(!SwitchDefine.ShowGift("12", (b) => {
							this.enableNext = true;
						}))
						{
							this.enableNext = true;
						}
					}
					else
					{
						this.enableNext = true;
					}
				});
			} else {
				enableNext = true;
			}
		}

		private void Next()
		{
			if (Singleton<SettlementManager>.Instance.IsVictory())
			{
				Singleton<UIPanelManager>.Instance.PopUI(this.gameObject);
				
				UITurnOverACard.Open();
			}
			else
			{
				if(Singleton<SettlementManager>.Instance.OnMatchReturn != null)
				    Singleton<SettlementManager>.Instance.OnMatchReturn(false);
			}
		}

	}
}
