using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalledex
{
	/// <summary>
	/// Panel of a cup level: its rounds (the levels of cupLevelIds) with the ones passed marked
	/// and the current one (cupRound) highlighted, the hearts the current round costs, and the
	/// cup's reward once the cup is won. Yes races the current round as part of this cup.
	/// </summary>
	public class UILevelCup : UIScriptBehaviour
	{
		public static LevelUserInfo info;

		GameObject rewardButton;

		public static void Open(LevelUserInfo info)
		{
			UILevelCup.info = info;

			UIPanelItem item = new UIPanelItem();
			item.isModal = true;
			Utility.PushUI<UILevelCup>("UI/LevelCup.prefab", item);
		}

		static LevelTemplate CurrentRound
		{
			get { return GameAssetMgr.Instance.levelDB.GetRow<LevelTemplate>(info.template.cupLevelIds[info.cupRound]); }
		}

		public override IEnumerator OnOpened()
		{
			LevelTemplate cup = info.template;
			Util.GetChildRecursion(item.panel, "Text_Title").GetComponent<Text>().text = cup.name;

			// Rounds: child 0 is the round template, cloned once per round.
			Transform rounds = Util.GetChildRecursion(item.panel, "Rounds").transform;
			GameObject roundTemplate = rounds.GetChild(0).gameObject;
			Utility.DetachTo(roundTemplate, item.panel);
			for (int i = 0; i < cup.cupLevelIds.Length; ++i)
			{
				LevelTemplate round = GameAssetMgr.Instance.levelDB.GetRow<LevelTemplate>(cup.cupLevelIds[i]);
				GameObject child = GameObject.Instantiate(roundTemplate);
				child.SetActive(true);
				child.transform.SetParent(rounds, false);
				Util.GetChildRecursion(child, "Text_Name").GetComponent<Text>().text = round.name;
				Util.GetChildRecursion(child, "Passed").SetActive(info.isWinCup || i < info.cupRound);
				Util.GetChildRecursion(child, "Current").SetActive(!info.isWinCup && i == info.cupRound);
			}

			Util.GetChildRecursion(item.panel, "Text_Heart").GetComponent<Text>().text = CurrentRound.heart.ToString();
			rewardButton = Util.GetChildRecursion(item.panel, "Button_Reward");
			rewardButton.SetActive(info.CanGetCupReward);
			return null;
		}

		public override Dictionary<string, EventTrigger.PointerHandler> GetClickedHandlers()
		{
			Dictionary<string, EventTrigger.PointerHandler> handlers = new Dictionary<string, EventTrigger.PointerHandler>();
			handlers.Add("Button_Yes", OnYesClicked);
			handlers.Add("Button_Reward", OnRewardClicked);
			handlers.Add("Button_Back", OnBackClicked);
			return handlers;
		}

		void OnYesClicked(EventTrigger trigger, PointerEventData data)
		{
			// The race reports to the cup through its id; starting it clears the panels.
			UILevelConfirm.EnterLevel(CurrentRound, info.id);
		}

		/// <summary>
		/// Shows the cup's rewards (adapter id, count, weight triples); confirming grants them
		/// once and saves.
		/// </summary>
		void OnRewardClicked(EventTrigger trigger, PointerEventData data)
		{
			if (!info.CanGetCupReward)
			{
				return;
			}
			LevelUserInfo cupInfo = info;
			UIGetReward.Open(cupInfo.template.rewards, 3);
			UIGetReward.OnConfirm += () =>
			{
				if (cupInfo.CanGetCupReward)
				{
					cupInfo.isGotCupReward = true;
					UIGetReward.AddRewardToAccount();
					Account.Save();
					if (rewardButton != null)
					{
						rewardButton.SetActive(false);
					}
				}
			};
		}

		void OnBackClicked(EventTrigger trigger, PointerEventData data)
		{
			Singleton<UIPanelManager>.Instance.PopUI(item.panel);
		}
	}
}
