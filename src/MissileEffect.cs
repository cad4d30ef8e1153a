/*
 * Fires guided and bubble missiles. Each launch takes a pooled missile, picks a target with
 * SearchElement and gives MissileTracking a callback that settles the hit. Both callbacks go
 * through the target's AutoUseShieldItem first, and they damage the kart only when the flight
 * completed and its shieldStatus is 0 or below. A player target also gets an impact sound, and its
 * hit warning is removed. CircuitDistance measures how far one racing distance lies ahead of
 * another around the looped circuit.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalledex
{
	public class MissileEffect : Singleton<MissileEffect>
	{
		public void EmissionGuidedMissile(KartRole source)
		{
			GameObject missile = GameObjectPool.Instantiate(
				Singleton<GameAssetMgr>.Instance.gameConfig.guidedMissilePrefab);
            MissileTracking trackingComponent = missile.GetOrAddComponent<MissileTracking>();
            
			KartRole target = SearchElement(source);

			if (target != source)
			{
				// For the local player, the hit warning returned by CreateHitWarning replaces the
				// missile reference, so the Text passed to Execute is taken from that warning.
				if (target == Scene.Instance.player)
					missile = target.CreateHitWarning(ItemType.DaoDan);

                trackingComponent.Execute(missile.GetComponentInChildren<Text>(),
                            source, source.gameObject.transform.position, source.racingDistance, 60f, 20f, target, OnGuidedMissileCallback);
				if (source == Scene.Instance.player)
					source.PlayAudioEffect(1, 1.0f);
			}
		}

        /// <summary>
        /// Tutorial launch: always aims at the player, starts at the path point at distance 0 and
        /// passes no source kart.
        /// </summary>
        public void newbieGuideEmissionGuidedMissile()
        {
            GameObject missile = GameObjectPool.Instantiate(
                Singleton<GameAssetMgr>.Instance.gameConfig.guidedMissilePrefab);
            MissileTracking trackingComponent = missile.GetOrAddComponent<MissileTracking>();

            KartRole target = Scene.Instance.player;
            missile = target.CreateHitWarning(ItemType.DaoDan);
            var firstWp = Singleton<WaypointPathFinding>.Instance.GetSmoothPoint(0);
            trackingComponent.Execute(missile.GetComponentInChildren<Text>(),
                       null, firstWp, 0, 60f, 20f, target, this.OnGuidedMissileCallback);
          
        }

        public void EmissionBubbleMissile(KartRole source)
        {
			GameObject missile = GameObjectPool.Instantiate(
				Singleton<GameAssetMgr>.Instance.gameConfig.bubbleMissilePrefab);
			MissileTracking trackingComponent = missile.GetOrAddComponent<MissileTracking>();

			KartRole target = SearchElement(source);

			if (target != source)
			{
				if (target == Scene.Instance.player) 
					missile = target.CreateHitWarning(ItemType.ShuiDan);

                trackingComponent.Execute(missile.GetComponentInChildren<Text>(),
                    source, source.gameObject.transform.position, source.racingDistance, 60f, 20f, target, OnBubbleMissileCallback);
                if (source == Scene.Instance.player) 
					source.PlayAudioEffect(2, 1.0f);
			}
        }

        void OnGuidedMissileCallback(KartRole kartRole, Transform transform, bool complete)
		{
			// A target destroyed in flight takes no hit.
			if (transform == null) return;
			KartRole targetRole = transform.GetComponent<KartRole>();
            // Inside the callback transform is tested again. The player's explosion sound and
            // warning cleanup sit outside that test, so they run even when a shield blocked the
            // hit or the flight did not complete.
            targetRole.AutoUseShieldItem(()=>
            {
                if (transform != null)
                {
                    if (complete && targetRole.shieldStatus <= 0)
                    {
                        HitFlyEffect hitflyEffect = transform.gameObject.GetComponent<HitFlyEffect>();

                        // An existing HitFlyEffect is not restarted, so a kart that is already
                        // flying takes only the health change.
                        if (hitflyEffect == null)
                        {
                            hitflyEffect = transform.gameObject.AddComponent<HitFlyEffect>();
                            hitflyEffect.hitter = kartRole;
                            hitflyEffect.Execute();
                        }

                        if (targetRole == Scene.Instance.player)
                        {
                            targetRole.PlayAudioEffect(Singleton<GameAssetMgr>.Instance.gameConfig.hitAudioIndex, 0f);
                        }

                        // Damage comes from itemDB row 1 here, and from row 2 for bubbles.
                        ItemTemplate item = Singleton<GameAssetMgr>.Instance.itemDB.GetRow<ItemTemplate>(1);
                        targetRole.ModifyHealth(kartRole, item.hpModify);

                        GameObject hitEffectPrefab = Singleton<GameAssetMgr>.Instance.gameConfig.guidedMissileHitPrefab;
                        if (hitEffectPrefab != null)
                        {

                            // Spawned at the origin with worldPositionStays false, so the effect
                            // sits at the body's own position.
                            GameObject hitObject = GameObjectPool.Instantiate(hitEffectPrefab, Vector3.zero, Quaternion.identity);
                            hitObject.AddComponent<AutoDestroyEffect>();
                            hitObject.transform.SetParent(targetRole.carController.bodyTransform,false);
                        }
                    }
                }

                if (targetRole == Scene.Instance.player)
                {
                    Utility.PlayAudioEffect(targetRole, "Audio/explode.ogg");
                    targetRole.DestroyWarning();
                }
            });

        }

        void OnBubbleMissileCallback(KartRole kartRole, Transform transform, bool complete)
		{
			if (transform == null) return;
			KartRole targetRole = transform.GetComponent<KartRole>();
            targetRole.AutoUseShieldItem(() =>
            {
                if (transform != null)
                {
                    if (complete && targetRole.shieldStatus <= 0)
                    {
                        transform.gameObject.GetOrAddComponent<BubbleEffect>().Execute();

                        ItemTemplate item = Singleton<GameAssetMgr>.Instance.itemDB.GetRow<ItemTemplate>(2);
                        targetRole.ModifyHealth(kartRole, item.hpModify);
                    }
                }

                if (targetRole == Scene.Instance.player)
                {
                    Utility.PlayAudioEffect(targetRole, "Audio/bubbleHit.ogg");
                    targetRole.DestroyWarning();
                }
            });
        }

		/// <summary>
		/// Scores each kart for the search: the source gets 88888, a finished kart gets 77777 plus
		/// its racing distance, and any other kart gets its circuit distance ahead of the source.
		/// </summary>
		public static KartRole SearchElement(KartRole source)
		{
			return Utility.SearchElementByFactor<KartRole>(Scene.Instance.kartRoleList, (kartRole) =>
			{
				if (kartRole == source)
					return 88888f;

				if (kartRole.finishedTime == 0f)
				{
					return CircuitDistance(kartRole.racingDistance, source.racingDistance);
				}

				return 77777f + kartRole.racingDistance;	
			}, Utility.GreaterThan, 9999f);
		}

		/// <summary>
		/// C# % keeps the dividend's sign, so negative results are wrapped by one lap; e.g. lap
		/// 1000, d1 100, d2 900: −800 becomes 200. Equal distances give 0, which is not above 0, so
		/// they return a full lap of 1000.
		/// </summary>
		public static float CircuitDistance(float d1, float d2)
		{
			float value = (d1 - d2) % Singleton<WaypointPathFinding>.Instance.circuit.Length;

			if (value > 0)
				return value;

			return value + Singleton<WaypointPathFinding>.Instance.circuit.Length;
		}

		public static float CircuitDistance(Vector3 p1, Vector3 p2)
		{
			return CircuitDistance(Singleton<WaypointPathFinding>.Instance.CalculateCircuitDistance(p1), Singleton<WaypointPathFinding>.Instance.CalculateCircuitDistance(p2));
		}
	}
}
