/*
 * Hands an item to a non-player kart that passes this trigger, but only outside the battle guide,
 * while the scene's levelId is not above this one, and only when the kart's ranking number is not
 * lower than the player's.
 */
using UnityEngine;

namespace Jalledex
{
	public class EnemyItemTrigger : MonoBehaviour
	{
		public ItemType itemType = ItemType.None;
		public int levelId = 0;
		private int triggerCount = 0;

        private void OnEnable()
        {
            Collider collider = transform.GetComponent<Collider>();
            if (collider != null)
            {
                collider.enabled = true;
            }
        }
        
        private void OnTriggerEnter(Collider collider)
        {
			if( NewbieGuideStart.IsBattleGuide )return;
			if( Scene.Instance.levelId > levelId )return;
			KartRole kartRole = Utility.GetKartComponent<KartRole>(collider);
			if(kartRole == null)
			{
				return;
			}
			if( kartRole.IsPlayer )return;
			if( kartRole.ranking < Scene.Instance.player.ranking)return;
			// The first qualifying kart gets itemType and every later one gets DanQi, since
			// triggerCount is never reset, not even by OnEnable.
			if( triggerCount == 0)
			{
				kartRole.AddObtainedItem(itemType);
			}
			else
			{
				kartRole.AddObtainedItem(ItemType.DanQi);
			}
			triggerCount++;
		}
	}
}
