/*
 * Reference-counted thrust visuals on a kart. The first Execute spawns a jet at each child of the
 * BoostEffect node, adds a flame on the role and sets the Thrust animator value. Only the Destroy
 * call that brings the count to zero tears these down and removes the component. The timer
 * callback keeps the flame's visibility in step with the driving state.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Jalledex
{
	public class ThrustEffect : TimerBehaviour
	{
		GameObject boostEffect;
		KartRole role;
		int referenceCount;

		public ThrustEffect()
		{
			
		}

		protected bool OnTimerUpdate(float deltaTime)
		{
            if (boostEffect != null)
            {
                // The flame shows while the controller is on and the kart moves faster than 1.
                bool show = role.carController.Enable && role.carController.CurrentSpeed > 1;
                if (boostEffect.activeSelf != show)
                    boostEffect.SetActive(show);
            }
           
			return true;
		}

        List<GameObject> effectObjectList = new List<GameObject>();

		public void Execute()
		{
			if (referenceCount == 0)
				Begin();
			referenceCount++;
		}

		public void Destroy()
		{
			referenceCount--;
			if (referenceCount <= 0)
			{
				End();
				Object.Destroy(this);
			}
				
		}

		void Begin()
		{
			role = GetComponent<KartRole>();
			// The PrefabsUtility on this node must hold at least two prefabs: the jet cloned at
			// each child point, and the single flame.
			Transform thrusts = role.carController.bodyTransform.GetChildRecursion("BoostEffect");

			//气体喷射特效
			GameObject prefab = thrusts.GetComponent<PrefabsUtility>().prefabs[0];
			for (int i = 0; i < thrusts.childCount; i++)
			{
				Transform point = thrusts.GetChild(i);
				var effect = GameObjectPool.Instantiate(prefab, Vector3.zero, Quaternion.identity);
                effect.transform.SetParent(point,false);
				effectObjectList.Add(effect);
			}
			//火焰特效
            boostEffect = GameObjectPool.Instantiate( thrusts.GetComponent<PrefabsUtility>().prefabs[1], Vector3.zero, Quaternion.identity);
            if(boostEffect !=null)
            {
                boostEffect.transform.SetParent(role.transform,false);
            }

			role.SetAnimatorFloat("Thrust", 1, 0.12f, Time.deltaTime);
		}

		void End()
		{
            // Jets are handed to AutoDestroyEffect rather than removed at once; the list is
            // cleared so a later Begin starts empty.
            for (int i = 0; i < effectObjectList.Count; i++)
            {
                effectObjectList[i].AddComponent<AutoDestroyEffect>();
            }
            effectObjectList.Clear();

			if (boostEffect != null)
			{
				boostEffect.SetActive(true);
				GameObjectPool.DestroyObject(boostEffect);
				boostEffect = null;
			}

			role.SetAnimatorFloat("Thrust", 0f);
		}
	}
}
