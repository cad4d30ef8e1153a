/*
 * Starts a burn on an unshielded kart that enters the trigger, passing the total time, tick
 * interval and hp change to its BurnEffect.
 */
using UnityEngine;

namespace Jalledex
{
    public class FireWallTrigger : MonoBehaviour
    {
        public float totalTime = 3.0f;

        public float intervalTime = 1.0f;
        
        public int hpModify = -50;

        private void OnTriggerEnter(Collider collider)
        {
            KartRole kart = Utility.GetKartComponent<KartRole>(collider);
            if (kart == null) return;

            // Any positive shieldStatus blocks the burn entirely.
            if (kart.shieldStatus <= 0)
            {
                Util.GetOrAddComponent<BurnEffect>(kart.gameObject).Execute(totalTime, intervalTime, hpModify);
            }
        }
    }
}
