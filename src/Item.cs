/*
 * Represents one item a kart holds: its type, its owner and its icon, and what happens when it is
 * used. A RandomItem starts a coroutine on the UIMatch instance that waits, cycling random icons
 * for the player, and then swaps in a generated type if the kart still holds this item. Use looks
 * up the item's template row, plays its fire sound for a player user, and dispatches on type to a
 * missile, acceleration, shield or dropped spinning-top effect.
 */
using UnityEngine;
using System.Collections;

namespace Jalledex
{
    public class Item
    {
        public Item(ItemType type, KartRole kartRole)
        {
            this.type = type;
            this.kartRole = kartRole;
            // Without a UIMatch instance the roll never starts, so the item stays a RandomItem.
            if (type == ItemType.RandomItem && UIMatch.Instance != null)
            {
                UIMatch.Instance.StartCoroutine(UpdateRandomItem(kartRole));
            }
        }

        public ItemType type
        {
            get;
            private set;
        }

        public KartRole kartRole
        {
            get;
            private set;
        }

        public Sprite icon
        {
            // Icons are indexed by the enum's integer value, so itemIcons needs an entry at every
            // index a held type can take.
            get { return Singleton<GameAssetMgr>.Instance.gameConfig.itemIcons[(int)type]; }
        }

        IEnumerator UpdateRandomItem(KartRole kartRole)
        {
            if (kartRole == Scene.Instance.player)
            {
                kartRole.StartCoroutine(Utility.PlayAudioEffect(Singleton<GameAssetMgr>.Instance.gameConfig.itemAudioPaths[(int)type]));
                Sprite[] sprites = Singleton<GameAssetMgr>.Instance.gameConfig.itemRandomicons;
                // 24 ticks of 0.05 s give about 1.2 s of cycling; with 5 sprites the icons shown
                // run 0,1,2,3,4,0,1 and so on, stopping early once the kart holds a different
                // item.
                for (int i = 0; i < 24; i++)
                {
                    yield return new WaitForSeconds(0.05f);
                    if (kartRole.obtainedItem != this) break;
                    UIMatch.Instance.SetObtainedItemIcon(sprites[i % sprites.Length]);
                }
            }
            else
            {
                // Non-player karts show nothing and simply wait one second before their item is
                // rolled.
                yield return new WaitForSeconds(1.0f);
            }
            // The swap only happens if this item is still held, so an item used or replaced during
            // the wait is left alone.
            if (kartRole.obtainedItem == this)
            {
                kartRole.AddObtainedItem(ItemTypeTool.GenerateRandomItemType());
            }
        }

        public bool Use(KartRole user)
        {
            ItemTemplate itemTemplate = Singleton<GameAssetMgr>.Instance.itemDB.GetRow<ItemTemplate>((int)type);
            // The fire sound depends on user, while every effect below acts on the owner kartRole.
            if (user.IsPlayer && itemTemplate != null && !string.IsNullOrEmpty(itemTemplate.fireSound))
            {
                Utility.PlayAudioEffect(kartRole, itemTemplate.fireSound);
            }
            switch (type)
            {
                case ItemType.DaoDan:
                    Singleton<MissileEffect>.Instance.EmissionGuidedMissile(kartRole);
                    return true;
                case ItemType.ShuiDan:
                    Singleton<MissileEffect>.Instance.EmissionBubbleMissile(kartRole);
                    return true;
                case ItemType.DanQi:
                    GameConfig config = Singleton<GameAssetMgr>.Instance.gameConfig;
                    Util.GetOrAddComponent<AccelerationEffect>(kartRole.gameObject).Execute(config.boostSpeed, config.accelSpeed, config.steerAngle, itemTemplate.durationTime);
                    if (kartRole == Scene.Instance.player)
                    {
                        kartRole.PlayAudioEffect((int)type);
                    }
                    return true;
                case ItemType.HuZhao:
                    Util.GetOrAddComponent<ShieldEffect>(kartRole.gameObject).Execute(itemTemplate.durationTime);
                    if (kartRole == Scene.Instance.player)
                    {
                        kartRole.PlayAudioEffect((int)type);
                    }
                    return true;             
                case ItemType.TuoLuo:
                    // Drops 4 units behind the owner: a kart at (0,0,10) facing +z drops the top
                    // at (0,0,6).
                    Vector3 dropPosition = kartRole.transform.position + kartRole.transform.forward * -4;
                    GameObject go = BasePool<GameObjectPool, GameObject>.Instantiate(Singleton<GameAssetMgr>.Instance.gameConfig.spinningTopPrefab, dropPosition, Quaternion.identity);
                    go.GetComponentInChildren<SpinningTopTrigger>().source = kartRole;
                    if (kartRole == Scene.Instance.player)
                    {
                        kartRole.PlayAudioEffect((int)type);
                    }
                    return true;          
                // Every type handled above returns true; any other, RandomItem and None included,
                // returns false.
                default:
                    return false;
            }
        }
    }
}
