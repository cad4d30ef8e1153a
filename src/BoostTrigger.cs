/*
 * Gives a kart that enters this trigger a timed speed boost, using the shared game config's boost,
 * acceleration and steer values with this trigger's own duration.
 */
using UnityEngine;

namespace Jalledex
{
    public class BoostTrigger : MonoBehaviour
    {
        public float boostTime = 5;

        private void OnTriggerEnter(Collider collider)
        {
            KartController kart = Utility.GetKartComponent<KartController>(collider);
            if (kart == null) return;
            AccelerationEffect accel = Util.GetOrAddComponent<AccelerationEffect>(kart.gameObject);
            // The cooldown is kept on the kart's AccelerationEffect, so it spans every boost
            // trigger; a second hit within one second is ignored, and zero counts as never
            // boosted.
            if (accel.LastBoostTriggerTime != 0 && Time.time - accel.LastBoostTriggerTime <= 1.0f) return;
            accel.LastBoostTriggerTime = Time.time;

            GameConfig config = Singleton<GameAssetMgr>.Instance.gameConfig;
            accel.Execute(config.boostSpeed, config.accelSpeed, config.steerAngle, boostTime);
        }
    }
}
