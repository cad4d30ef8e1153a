/*
 * Keeps the player's saved car progress. CarUserInfo stores one car's ownership, chips and level,
 * and reads its table row to get stats for that level. CarData holds the lists of cars and
 * strength parts. Lookups by id create and store a blank entry when none exists, so scans such as
 * GetUnlockCar or HasAnyCarAfford add an entry for every non-monster row they visit. Hp combines
 * the car's own value with the equipped strength part and the role's rate.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Jalledex
{
    /// <summary>
    /// 车的userInfo 由于car的template有多个，所以需要UserInfo
    /// </summary>
    public class CarUserInfo
    {
        [Serialize]
        private int id_;
        public int id { get { return id_; } set { id_ = value; } }

        [Serialize]
        public bool isGot = false;

        [Serialize]
        public int chipCount = 0;

        [Serialize]
        public int level = 0;

        /// <summary>
        /// Cached table row. It is filled on the first use of template, and while it stays null
        /// every access repeats the lookup and logs an error.
        /// </summary>
        private CarTemplate template_ = null;
        public float maxSpeed { get { return template.maxSpeed(level); } }   //最大速度
        public float accel { get { return template.accel(level); } }   //油门
        public float operation { get { return template.operation(level); } }  //操控
        public float hp { get {return template.hp(level); } }  //护盾
        public CarTemplate template
        {
            get
            {
                if (template_ == null)
                {
                    template_ = GameAssetMgr.Instance.carDB.GetRow<CarTemplate>(id_);
                }

                if (template_ == null)
                {
                    Debugger.Error("can't find CarTemplate:{0}", id_);
                }
                return template_;
            }
        }

        /// <summary>
        /// 是否已经达到最高等级
        /// </summary>
        public bool IsMaxUpgradeLevel
        {
            get { return level >= CarTemplate.TotalUpgradeLevel; }
        }
        public int GetUpgradeId(int level)
        {
            // Key into the upgrade table: car 7 at level 3 gives 703. Levels must stay below 100,
            // or keys of different cars would collide.
            return id * 100 + level;
        }

        /// <summary>
        /// Raises the level without checking the cap or taking any money; the caller has to do
        /// both. A negative count (LevelDB npcIds) gives the level below 0 of a computer kart.
        /// </summary>
        public void Upgrade(int upgradeLevel = 1)
        {
            this.level += upgradeLevel;
        }
        public bool Updatable()
        {
            if (this.level + 1 > CarTemplate.TotalUpgradeLevel)
            {
                return false;
            }
            // The check uses the next level, not the current one. For example, car 7 at level 2
            // needs row 703 and enough money of that row's currency.
            CarUpgradeTemplate template = GameAssetMgr.Instance.carUpgradeDB.GetRow<CarUpgradeTemplate>(GetUpgradeId(level + 1));
            if (template == null)
            {
                return false;
            }
            if (CurrencyTool.HasEnoughMoney((CurrencyType)template.curType, template.price))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The speed, accel and steer getters return the levelled template stat and ignore
        /// roleInfo; only GetRealHp adds bonuses.
        /// </summary>
        public float GetRealMaxSpeed(RoleUserInfo roleInfo)
        {
            return maxSpeed;
        }
        public float GetRealAccel(RoleUserInfo roleInfo)
        {
            return accel;
        }
        public float GetRealHp(RoleUserInfo roleInfo)
        {
            CarStrengthUserInfo equippedStrengthInfo = Account.Instance.car.GetEquippedStrengthUserInfo();
            // Hp is scaled by a percentage. Strength hp 10 plus role hpRate 5 turns a base of 200
            // into 200 × 1.15 = 230. With no equipped part only the role rate counts, and roleInfo
            // must not be null.
            return hp* (1+ ((equippedStrengthInfo==null?0:equippedStrengthInfo.template.hp)+ roleInfo.hpRate)/100.0f);
        }
        public float GetRealMaxSteerAngle(RoleUserInfo roleInfo)
        {
            return operation;
        }
}

    public class CarData : PropObserver
    {
        [Serialize]
        protected int curCarId = -1;

        [Serialize]
        public List<CarUserInfo> carInfos = new List<CarUserInfo>();

        [Serialize]
        public List<CarStrengthUserInfo> strengthInfos = new List<CarStrengthUserInfo>();


        /// <summary>
        /// Observers hear of car switches only through this setter, because GetCurCarUserInfo
        /// writes the field directly.
        /// </summary>
        public int CurCarId
        {
            get { return curCarId; }
            set { curCarId = value; NotifyPropChanged("curCarId", value); }
        }

        public CarUserInfo GetCarUserInfo(int id)
        {
            // Linear search by id. When nothing matches, a blank entry (unowned, level 0) is
            // appended, so the result is never null and repeated calls return the same object.
            for (int i = 0; i < carInfos.Count; i++)
            {
                if (id == carInfos[i].id)
                {
                    return carInfos[i];
                }
            }
            CarUserInfo temp = new CarUserInfo();
            temp.id = id;
            carInfos.Add(temp);
            return temp;
        }

        public int GetGainedCarCount()
        {
            int count = 0;
            for (int i = 0; i < carInfos.Count; i++)
            {
                if (carInfos[i].isGot) count++;
            }
            return count;
        }

        public CarUserInfo GetCurCarUserInfo()
        {
            // When no car has been chosen yet (-1), the first stored entry becomes current.
            // carInfos must then hold at least one entry, or the index throws.
            if (curCarId < 0)
            {
                curCarId = carInfos[0].id;
            }
            return GetCarUserInfo(curCarId);
        }

        public CarStrengthUserInfo GetCarStrengthUserInfo(int id)
        {
            for (int i = 0; i < strengthInfos.Count; i++)
            {
                if (id == strengthInfos[i].id)
                {
                    return strengthInfos[i];
                }
            }
            CarStrengthUserInfo temp = new CarStrengthUserInfo();
            temp.id = id;
            strengthInfos.Add(temp);
            return temp;
        }

        public CarStrengthUserInfo GetEquippedStrengthUserInfo()
        {
            // Returns the first part marked isEquip, or null when none is; GetRealHp handles the
            // null case.
            for (int i = 0; i < strengthInfos.Count; i++)
            {
                if (strengthInfos[i].isEquip)
                {
                    return strengthInfos[i];
                }
            }
            return null;
        }

        public void AddChips(int carTemplateId, int chipsCount)
        {
            CarUserInfo car = GetCarUserInfo(carTemplateId);
            // Chips are added whether or not the car is owned, and the entry is created if needed.
            car.chipCount += chipsCount;
        }

        public void AddCar(int carTemplateId)
        {
            CarUserInfo car = GetCarUserInfo(carTemplateId);
            if (car.isGot) return;   //车已经获得了，直接返回
            // An id without a table row shows a dialog and grants nothing, but the blank entry
            // made by GetCarUserInfo stays in carInfos. Only a successful grant dispatches addCar
            // with the id.
            if (car.template == null)
            {
                UIConfirmDialog.Open("AddCar failed:" + carTemplateId);
                return;
            }
            else
            {
                car.isGot = true;
                Singleton<EventDispatcher>.Instance.Dispatch(EventDefine.addCar, carTemplateId);
            }
        }
        public CarUserInfo GetUnlockCar(int exclude)
        {
            // Walks the table keys in the order GetKeys returns them. It returns the first
            // non-monster car not yet owned whose id differs from exclude, or null if there is
            // none.
            List<int> keys = GameAssetMgr.Instance.carDB.GetKeys();
            for (int i = 0; i < keys.Count; i++)
            {
                CarTemplate template = GameAssetMgr.Instance.carDB.GetRow<CarTemplate>(keys[i]);
                if (template.isMonster) continue;
                CarUserInfo car = GetCarUserInfo(keys[i]);
                if (!car.isGot)
                {
                    if (car.id != exclude) return car;
                }
            }
            return null;
        }

        /// <summary>
        /// 是否有任何未解锁，但是可以负担的车
        /// </summary>
        public bool HasAnyCarAfford()
        {
            List<int> keys = GameAssetMgr.Instance.carDB.GetKeys();
            for (int i = 0; i < keys.Count; i++)
            {
                CarTemplate template = GameAssetMgr.Instance.carDB.GetRow<CarTemplate>(keys[i]);
                if (template.isMonster) continue;
                CarUserInfo car = GetCarUserInfo(keys[i]);
                if (!car.isGot)
                {
                    if (template.Affordable()) return true;
                }
            }
            return false;
        }

        public bool HasAnyCarUpdatable()
        {
            // Checks every stored entry, owned or not, so an entry created only by a lookup can
            // also make this true.
            for (int i = 0; i < carInfos.Count; i++)
            {
                CarUserInfo car =carInfos[i];
                if(car.Updatable())return true;
            }
            return false;
        }
    }
}
