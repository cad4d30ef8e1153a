/*
 * Hit volume of a spinning-top item. A kart entering it gets a shield auto-use attempt. Without an
 * active shield, the kart loses the item table's health amount, credited to source, and a hit
 * effect spawns at this position. The item's parent object goes back to the pool whether the hit
 * lands or is blocked.
 */
using UnityEngine;

namespace Jalledex
{
    public class SpinningTopTrigger : MonoBehaviour
    {
        public KartRole source
        {
            get;
            set;
        }

        void OnTriggerEnter(Collider collider)
        {
            var kart = collider.GetKartComponent<KartRole>();
            if (kart == null) return;
            kart.AutoUseShieldItem(() =>
            {
                // Inside the callback, any positive shieldStatus cancels both the damage and the
                // effect.
                if (kart.shieldStatus <= 0)
                {
                    var template = GameAssetMgr.Instance.itemDB.GetRow<ItemTemplate>((int)ItemType.TuoLuo);
                    kart.ModifyHealth(source, template.hpModify);
                    GameObject go = GameAssetMgr.Instance.gameConfig.guidedMissileHitPrefab;
                    if (go != null)
                    {
                        GameObject effect = GameObjectPool.Instantiate(go, Vector3.zero, Quaternion.identity);
                        effect.AddComponent<AutoDestroyEffect>();
                        effect.transform.position = this.transform.position;
                    }
                }
            });
            // Destroys the parent, so the whole item object goes, not just this collider.
            GameObjectPool.DestroyObject(transform.parent.gameObject);//自己被销毁
        }
    }
}
