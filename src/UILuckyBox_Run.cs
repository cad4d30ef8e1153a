using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Jalledex
{
	/// <summary>
	/// The draws of the lucky box. Each waits for any animation to end (LOCK_INPUT), pays with
	/// CurrencyTool (too little money opens the shop and draws nothing) and holds the lock
	/// while its cards animate.
	/// </summary>
	public partial class UILuckyBox
	{
		/// <summary>
		/// Draw one: a light runs over the cards still closed, two laps and on to the drawn card,
		/// quickening at first and slowing at the end; the card flashes, its reward is granted,
		/// marked and shown with its tip.
		/// </summary>
		IEnumerator OnOneClicked_Run(EventTrigger trigger, UnityEngine.EventSystems.PointerEventData eventData) {
			if(LOCK_INPUT > 0) {
				yield break;
			}
			// Every card drawn already: only a refresh brings new ones.
			List<GameObject> runObjs = SearchNotBingoItem();
			if(runObjs.Count < 1) {
				yield break;
			}
			if(!CurrencyTool.ConsumeMoney(LuckyTemplate.PAY_ONE_TYPE, LuckyTemplate.PAY_ONE_MONEY)) {
				yield break;
			}

			LOCK_INPUT++;
			BingoOneResult result = lbData.BingoOne();
			LuckyTemplate temp = lbData.AllTemplateMap[result.bingoTemplateId];
			GameObject target = SearchItem(result.bingoTemplateId);

			int steps = runObjs.Count * 2 + runObjs.IndexOf(target) + 1;
			FloatStruct waitTime = new FloatStruct();
			waitTime.value = 0.5f;
			for(int i = 0; i < steps; i++) {
				// The last argument counts down, so the light speeds up over the first steps and
				// slows down over the last ones.
				yield return StartCoroutine(Animation_Horse_Run_One(runObjs[i % runObjs.Count], waitTime, steps - i));
				waitTime.value = Mathf.Max(waitTime.value, 0.05f);
			}
			yield return StartCoroutine(Animation_Horse_Run_N(target));

			lbData.OpenReward(temp, result);
			RefreshItemUI(temp, target, false);
			UIGetReward.Open(temp);
			UIGetReward.Tips = result.tips;
			LOCK_INPUT--;
		}

		/// <summary>
		/// Draw all: the closed cards flash together, then every one of them is granted, marked
		/// and shown at once.
		/// </summary>
		IEnumerator OnAllClicked_Run(EventTrigger trigger, UnityEngine.EventSystems.PointerEventData eventData) {
			if(LOCK_INPUT > 0) {
				yield break;
			}
			if(SearchNotBingoItem().Count < 1) {
				yield break;
			}
			if(!CurrencyTool.ConsumeMoney(LuckyTemplate.PAY_ALL_TYPE, LuckyTemplate.PAY_ALL_MONEY)) {
				yield break;
			}

			LOCK_INPUT++;
			yield return StartCoroutine(Animation_Horse_Run_N());
			// Grants what is left, marks it drawn and opens the reward panel.
			lbData.BingoAll();
			foreach(LuckyTemplate t in lbData.randomTemps) {
				GameObject child = SearchItem(t.templateId);
				if(child != null) {
					RefreshItemUI(t, child, false);
				}
			}
			LOCK_INPUT--;
		}

		/// <summary>
		/// Refresh: free; the cards turn over and a new set is dealt.
		/// </summary>
		IEnumerator OnRefreshClicked_Run(EventTrigger trigger, UnityEngine.EventSystems.PointerEventData eventData) {
			if(LOCK_INPUT > 0) {
				yield break;
			}
			LOCK_INPUT++;
			yield return StartCoroutine(RefreshAllRandomTemps());
			LOCK_INPUT--;
		}
	}
}
