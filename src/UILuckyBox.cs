/*
 * Runs a lucky-box panel that turns the account's lucky box data into a scrolling list of cards
 * and wires back, buy-one, buy-all and refresh buttons. InitUI keeps the first card under Content
 * as a hidden template and clears the list. RefreshUI then clones that template once per random
 * template and plays a "Forward" animation on every card whose id is not in the bingo set.
 * LOCK_INPUT counts running timed waits, and the back button is ignored while any wait is running.
 * Each card stores its template id as user data "id", which the search helpers read back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Jalledex
{
	public partial class UILuckyBox : UIScriptBehaviour {
		/// <summary>
		/// Mutable holder, so one wait interval can be shared by reference: a change
		/// Animation_Horse_Run_One makes to value is seen by the caller that passed it in.
		/// </summary>
		public class FloatStruct{
			public float value;
		}
		/// <summary>
		/// Seconds that WAIT_ANIMATION keeps input locked; it matches the 4 × (0.1 + 0.1) blink
		/// length of the Horse_Run animations.
		/// </summary>
		public const float Animation_Time = 0.8f;

		LuckyBoxData lbData;
		/// <summary>
		/// Counter rather than flag, so overlapping waits stack: two running waits leave it at 2,
		/// and input stays locked until both finish.
		/// </summary>
		int LOCK_INPUT = 0;
		Transform itemPanel;
		GameObject template;

		/// <summary>
		/// Non-modal, but it hides the UI below it.
		/// </summary>
		public static void Open() {
			UIPanelItem item = new UIPanelItem();
			item.isModal = false;
			item.hideBelowUI = true;
			Utility.PushUI<UILuckyBox>("UI/LuckBox.prefab", item);
		}

		/// <summary>
		/// Builds everything synchronously and returns null instead of yielding. Passing true makes
		/// the first round of Forward animations lock input on its own.
		/// </summary>
		public override IEnumerator OnOpened ()
		{
			InitUI();
			RefreshUI(true);
            Account.plugin.LogEvent("Sys_OpenLuckyTreasure", null);
			return null;
		}

		void InitUI() {
			this.lbData = Account.Instance.luckyBox;

			//返回
			EventTrigger btn_back = item.panel.GetOrAddChildComponent<EventTrigger>("Button_Back");
			btn_back.onClicked += OnBackClicked;

			itemPanel = Util.GetChildRecursion(item.panel, "CardGroup/Scroll View/Viewport/Content").transform;
			//调试用，默认物体不显示
			template = itemPanel.GetChild(0).gameObject;
			// The template is moved out to the panel before the Content children are destroyed, so
			// it survives and remains the source for Instantiate.
			Utility.DetachTo(template, item.panel);
			Util.DestroyChildrenImmediate(itemPanel.gameObject);

			GameObject one = Util.GetChildRecursion(item.panel, "Button_One");
			one.GetChildRecursion("Image").GetOrAddComponent<Image>().sprite = CurrencyTool.getMoneyIconSprite(CurrencyType.Diamond);
			one.GetChildRecursion ("Text_Price").GetComponent<Text> ().text = "" + LuckyTemplate.PAY_ONE_MONEY;
			EventTrigger one_btn = one.GetOrAddComponent<EventTrigger>();
			one_btn.onClicked += OnOneClicked;
			
			GameObject all = Util.GetChildRecursion(item.panel, "Button_All");
			all.GetChildRecursion("Image").GetOrAddComponent<Image>().sprite = CurrencyTool.getMoneyIconSprite(CurrencyType.Diamond);
			all.GetChildRecursion ("Text_Price").GetComponent<Text> ().text = "" + LuckyTemplate.PAY_ALL_MONEY;
			EventTrigger all_btn = all.GetOrAddComponent<EventTrigger>();
			all_btn.onClicked += OnAllClicked;
			GameObject refresh = Util.GetChildRecursion(item.panel, "Button_Refresh");
			EventTrigger refresh_btn = refresh.GetOrAddComponent<EventTrigger>();
			refresh_btn.onClicked += OnRefreshClicked;
		}

		/// <summary>
		/// Returns true if at least one card started its Forward animation. With doWait the input
		/// lock is started but not awaited; with false the caller must yield WAIT_ANIMATION itself
		/// so it can sequence it. For example, 6 templates with 2 in bingoTemps trigger 4
		/// animations and return true.
		/// </summary>
		bool RefreshUI(bool doWait) {
			Util.DestroyChildrenImmediate(itemPanel.gameObject);

            bool bStart = false;
			foreach(LuckyTemplate t in lbData.randomTemps) {
				GameObject child = GameObject.Instantiate(template);
				child.SetActive(true);
				child.transform.SetParent(itemPanel, false);
				EventTrigger child_evtGo = child.GetOrAddComponent<EventTrigger>();
				// SearchItem and SearchNotBingoItem read this id back to map a card to its
				// template.
				child_evtGo.AddUserData("id", t.templateId);
				child.GetChildRecursion ("Content/Image_Icon").GetOrAddComponent<Image> ().sprite = t.icon;
				child.GetChildRecursion ("Text_Num").GetComponent<Text> ().text = "" + t.GetCount ();

				if (RefreshItemUI (t, child, true)) {
					bStart = true;
				}
			}

			if (bStart) {
				if(doWait) {
					StartCoroutine(WAIT_ANIMATION());
				}
			}

            return bStart;
		}

		/// <summary>
		/// The select image shows only for bingo cards. Only a non-bingo card with open set
		/// animates and returns true; bingo cards and open == false return false.
		/// </summary>
		bool RefreshItemUI(LuckyTemplate t, GameObject child, bool open) {
			bool isBingo = lbData.bingoTemps.Contains(t.templateId);
			child.GetChildRecursion("Content/Image_Select").SetActive(isBingo);
			if(!isBingo) {
				if(open) {
					child.GetComponent<Animator>().SetTrigger("Forward");
					return true;
				}
			}
			return false;
		}

		IEnumerator WAIT_ANIMATION() {
			// Incremented before the wait and decremented after it, so input stays locked for the
			// full Animation_Time.
			LOCK_INPUT++;
			yield return new WaitForSeconds(Animation_Time);
			LOCK_INPUT--;
		}

		/// <summary>
		/// Collects cards whose stored id is absent from bingoTemps, in child order.
		/// </summary>
		List<GameObject> SearchNotBingoItem() {
			List<GameObject> rst = new List<GameObject>();
			
			foreach(Transform t in itemPanel) {
				GameObject child = t.gameObject;
				var child_evtGo = child.GetOrAddComponent<EventTrigger>();
				int userId = child_evtGo.GetUserData<int>("id");
				if(!lbData.bingoTemps.Contains(userId)) {
					rst.Add(child);
				}
			}

			return rst;
		}

		/// <summary>
		/// Returns the first card whose stored id matches, or null if none does.
		/// </summary>
		GameObject SearchItem(int templateId) {
			foreach(Transform trans in itemPanel) {
				GameObject child = trans.gameObject;
				var child_evtGo = child.GetOrAddComponent<EventTrigger>();
				int userId = child_evtGo.GetUserData<int>("id");
				if(templateId == userId) {
					return child;
				}
			}

			return null;
		}


		#region Anima_One
		void OnOneClicked(EventTrigger trigger, UnityEngine.EventSystems.PointerEventData eventData) {
			StartCoroutine(OnOneClicked_Run(trigger, eventData));
		}

		/// <summary>
		/// Blinks Image_Run on all non-bingo cards together: four cycles of 0.1 s on and 0.1 s off,
		/// 0.8 s in total. Returns at once when every card is bingo.
		/// </summary>
		IEnumerator Animation_Horse_Run_N() {

			//目标
			List<GameObject> rstObjs = SearchNotBingoItem();
			if(rstObjs.Count < 1) {
				yield break;
			}

			FloatStruct waitTime = new FloatStruct();
			waitTime.value = 0.1f;

			for(int i=0; i<4;i++) {

				foreach(GameObject child in rstObjs) {
					Util.GetChildRecursion(child, "Image_Run").SetActive(true);
				}
				yield return new WaitForSeconds(waitTime.value);

				foreach(GameObject child in rstObjs) {
					Util.GetChildRecursion(child, "Image_Run").SetActive(false);
				}
				yield return new WaitForSeconds(waitTime.value);
			}
		}

		/// <summary>
		/// Same four-cycle blink, but for a single given card.
		/// </summary>
		IEnumerator Animation_Horse_Run_N(GameObject child) {
			FloatStruct waitTime = new FloatStruct();
			waitTime.value = 0.1f;
			for(int i=0; i<4;i++) {
					Util.GetChildRecursion(child, "Image_Run").SetActive(true);
				yield return new WaitForSeconds(waitTime.value);

					Util.GetChildRecursion(child, "Image_Run").SetActive(false);
				yield return new WaitForSeconds(waitTime.value);
			}
		}

		/// <summary>
		/// One lit step: the card is lit for the current interval, then the shared interval is
		/// adjusted. Steps above 11 shorten it by 0.1, steps 2 and 3 lengthen it by 0.1, and other
		/// steps leave it unchanged. For example, a value of 0.1 at time 2 waits 0.1 s and leaves
		/// 0.2 for the next step.
		/// </summary>
		IEnumerator Animation_Horse_Run_One(GameObject child, FloatStruct waitTime, int time) {
			Util.GetChildRecursion(child, "Image_Run").SetActive(true);
			yield return new WaitForSeconds(waitTime.value);

			if(time > 11) {
				waitTime.value -= 0.1f;
			} else if (time < 4 && time > 1) {
				waitTime.value += 0.1f;
			}

			Util.GetChildRecursion(child, "Image_Run").SetActive(false);
		}
		#endregion






		/// <summary>
		/// Order matters: cards finish reversing before the data is regenerated and rebuilt, then
		/// the new Forward animations are awaited.
		/// </summary>
		IEnumerator RefreshAllRandomTemps() {
			yield return StartCoroutine(Animation_CloseAllItem());

			lbData.RefreshRandomTemps();
			if(RefreshUI(false)) {
				yield return StartCoroutine(WAIT_ANIMATION());
			}
		}

		/// <summary>
		/// Every card is reset, including bingo ones, before the shared 0.8 s lock.
		/// </summary>
		IEnumerator Animation_CloseAllItem() {
			foreach(Transform content in itemPanel) {
				GameObject child = content.gameObject;
				Util.GetChildRecursion(child, "Content/Image_Select").SetActive(false);
				child.GetComponent<Animator>().SetTrigger("Reverse");
			}

			yield return StartCoroutine(WAIT_ANIMATION());
		}

		#region Anima_ALL
		void OnAllClicked(EventTrigger trigger, UnityEngine.EventSystems.PointerEventData eventData) {
			StartCoroutine(OnAllClicked_Run(trigger, eventData));
		}
		#endregion

		void OnRefreshClicked(EventTrigger trigger, UnityEngine.EventSystems.PointerEventData eventData) {
			StartCoroutine(OnRefreshClicked_Run(trigger, eventData));
		}


		void OnBackClicked(EventTrigger go, UnityEngine.EventSystems.PointerEventData data) {
			// Back is blocked while any animation wait holds the lock.
			if(LOCK_INPUT > 0) {
				return;
			}

			Singleton<UIPanelManager>.Instance.PopUI (item.panel);
		}
	}
}
