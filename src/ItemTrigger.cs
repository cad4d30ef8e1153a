/*
 * A pickup box. The first kart to touch it while active either collects gold (an effect on its
 * rider, a sound for the player, one more gotGoldCount) or is given itemType, unless it is an AI
 * kart during the battle guide. It then asks its ItemTriggerGroup to respawn an item at the
 * grandparent point and returns its parent object to the pool. OnEnable rearms it and turns its
 * collider back on each time it is enabled.
 */
using UnityEngine;

namespace Jalledex
{
	public  class ItemTrigger : MonoBehaviour
	{
		public ItemType itemType = ItemType.None;

		public bool active = true;

		public ItemTriggerGroup itemTriggerGroup { get; private set; }

        private void OnEnable()
        {
            active = true;
            Collider collider = transform.GetComponent<Collider>();
            if (collider != null)
            {
                collider.enabled = true;
            }
        }
        
        void Start()
		{
			// Looked up once here; OnTriggerEnter calls Refresh on it.
			itemTriggerGroup = GetComponentInParent<ItemTriggerGroup>();
		}

		private void OnTriggerEnter(Collider collider)
		{
            if (!active) return;
            KartRole kartRole = Utility.GetKartComponent<KartRole>(collider);
            if (kartRole == null)
            {
                return;
            }
            // Disarmed at once, so other colliders touching it in the same step get nothing.
            active = false;

            GameObject go;
			if(itemType == ItemType.Gold)
			{	
				// With worldPositionStays false, (0,1.5,0) becomes a local offset 1.5 units above
				// the rider after parenting.
				go = BasePool<GameObjectPool, GameObject>.Instantiate(Singleton<GameAssetMgr>.Instance.gameConfig.gotGodPrefab, new Vector3(0, 1.5f, 0), Quaternion.identity);
                go.transform.SetParent(kartRole.rider.transform, false);

                if (kartRole == Scene.Instance.player)
                {
                    kartRole.StartCoroutine(Utility.PlayAudioEffect(Singleton<GameAssetMgr>.Instance.gameConfig.itemAudioPaths[(int)itemType]));
                }
                kartRole.gotGoldCount += 1;
            }
			else 
			{
				go = BasePool<GameObjectPool, GameObject>.Instantiate(Singleton<GameAssetMgr>.Instance.gameConfig.gotItemPrefab, transform.position, Quaternion.identity);
                // During the battle guide only the player receives the item.
                if (kartRole.IsPlayer || !NewbieGuideStart.IsBattleGuide)
                {
                    kartRole.AddObtainedItem(itemType);
                }
			}
            go.AddComponent<AutoDestroyEffect>();

            // transform.parent.parent is the spawn point the group refills, and transform.parent,
            // the spawned item object, is what goes back to the pool.
            itemTriggerGroup.Refresh(transform.parent.parent);
            BasePool<GameObjectPool, GameObject>.DestroyObject(transform.parent.gameObject);
        }
	}
}
