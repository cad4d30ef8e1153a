/*
 * Drives a computer racer that spends items and focus energy on its own. It uses each new item at
 * once while the race runs and auto-use is on, and boosts as soon as the energy bar reaches 1.
 */
using UnityEngine;

namespace Jalledex
{
	[RequireComponent(typeof(KartRole))]
	public class NpcController : WaypointAIController
	{
		private KartRole kartRole;
		public bool autoUseItem = true; 
		protected override void Start()
		{
			base.Start ();
			kartRole = GetComponent<KartRole> ();
			kartRole.ObtainedItemChange += OnAddItem;
			kartRole.FocusEnergyChange += OnFocusEnergyChange;
		}

		void OnAddItem(Item item)
		{
			if (SettlementManager.Instance.isFinish) {
				return;
			}
			if (this.gameObject != null && this.gameObject.activeInHierarchy && item != null && Scene.Instance.endTime == 0 && autoUseItem)
			{
				kartRole.UseObtainedItem ();
			}
		}

		void OnFocusEnergyChange(float focusEnergy)
		{
			if (focusEnergy >= 1.0f)
			{
				kartRole.ExecuteFocusEnergy ();
			}
		}
	}
}
