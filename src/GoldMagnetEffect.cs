/*
 * Pulls gold pickups toward the kart. A trigger sphere of radius 15 catches gold items, and each
 * timer update accelerates them toward this object and adds the ones that get close enough to
 * kartRole's count. After Finished disables the sphere, the object destroys itself once every
 * caught coin has been collected.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Jalledex
{
	public class GoldMagnetEffect : TimerBehaviour
	{
		public const float radius = 15;
        public const float initMoveSpeed = 40;
		public const float accelSpeed = 80;

		SphereCollider collider;

		private List<GoldTransform> goldList = new List<GoldTransform>();

		public KartRole kartRole {
			get;
			set;
		}

		protected override void Start ()
		{
			base.Start ();
			gameObject.layer = 13;
			collider = Util.GetOrAddComponent<SphereCollider> (gameObject);
			collider.isTrigger = true;
			collider.radius = radius;
		}

		public void Finished ()
		{
            collider.enabled = false;
		}

		bool OnTimerUpdate (float deltaTime )
		{
		    int len = goldList.Count;

		    // Iterating backwards lets RemoveAt drop entries without skipping the next one.
		    for (int i = len - 1; i >= 0 ; i --)
            {
		        GoldTransform gold = goldList[i];
        
                gold.speed += accelSpeed * deltaTime;
                float step = gold.speed * deltaTime;


                Vector3 posOffset = transform.position - gold.transform.position;
                float distance = posOffset.magnitude;
                step = Mathf.Min(step, distance);
                posOffset = posOffset / distance * step;

                // A coin is collected once it is within 2 units after this step: speed 40 becomes
                // 48 at deltaTime 0.1, so the step is 4.8, and at distance 6 this gives -1.2, so
                // the coin is collected.
                if (step - distance >= -2f)
                {
                    goldList.RemoveAt(i);
                    gold.itemTriggerGroup.Refresh (gold.transform.parent);
					BasePool<GameObjectPool, GameObject>.DestroyObject (gold.transform.gameObject);
                    kartRole.gotGoldCount++;
                }
                else
                {
					gold.transform.position += posOffset;
                }
                     
            }

			if (!collider.enabled && goldList.Count == 0)
			{
				GameObject.Destroy (gameObject);
			}

			return true;
		}

		private void OnTriggerEnter (Collider collider)
		{
			ItemTrigger item = collider.GetComponent<ItemTrigger> ();
			if (item != null && item.itemType == ItemType.Gold) {
                // The parameter hides the field, so this disables the gold item's collider, not
                // the magnet sphere.
                collider.enabled = false;
                item.active = false;
				goldList.Add(new GoldTransform { itemTriggerGroup = item.itemTriggerGroup, transform = item.transform.parent, speed = initMoveSpeed });
	  
			}
		}

	    private class GoldTransform
	    {
			public ItemTriggerGroup itemTriggerGroup;
	        public Transform transform;
	        public float speed;
	    }
	}


}
