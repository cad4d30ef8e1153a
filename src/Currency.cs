/*
 * Converts currency amounts between config strings, enum values and the player's balances, and
 * runs the heart refill and a gift countdown. CurrencyStruct.doParams turns a "type*count" list
 * into checked entries. CurrencyTool is a static front that maps int or string types to
 * CurrencyType and forwards spending, adding and balance checks to the CurrencyData held at
 * Account.Instance.currency. CurrencyData owns the four balances, raises a property-change
 * notification on each change, and refuses a spend that exceeds the balance. OnLoaded credits
 * hearts and gift time for the time since exitGameTicks, then starts a repeating timer that keeps
 * both countdowns running; OnSaveGame restamps that exit time.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

namespace Jalledex
{
    /// <summary>
    /// One currency type paired with an amount, as produced by doParams.
    /// </summary>
    public class CurrencyStruct
    {
        public CurrencyType typeEnum;
        public int count;
        /// <summary>
        /// Parses "type*count" pairs joined by commas, e.g. "1*50,2*3". Empty or null input gives
        /// an empty list.
        /// </summary>
        internal static List<CurrencyStruct> doParams(string script)
        {
            List<CurrencyStruct> list = new List<CurrencyStruct>();
            if (script == null || script.Length < 1)
            {
                return list;
            }
            string[] itemStrs = script.Split(',');
            foreach (string itemStr in itemStrs)
            {
                // A piece with no '*' leaves one element, so reading sublist[1] throws; a trailing
                // comma, as in "1*50,", gives an empty piece that int.Parse rejects, so one bad
                // entry aborts the whole parse.
                string[] sublist = itemStr.Split('*');
                CurrencyStruct info = new CurrencyStruct();
                int number = int.Parse(sublist[0]);
                // Casting an int to an enum succeeds even for values the enum does not name, which
                // is why the check below is needed.
                info.typeEnum = (CurrencyType)number;
                info.count = int.Parse(sublist[1]);
                // An enum with no named member prints as its number, so this detects a type that
                // CurrencyType does not define.
                if (info.typeEnum.ToString() == number + "")
                {
                    throw new System.Exception("货币类型不存在　templateId = " + info.typeEnum);
                }
                // Counts must be at least 1.
                if (info.count < 1)
                {
                    throw new System.Exception("货币数量不能小于1　templateId = " + info.typeEnum);
                }
                list.Add(info);
            }
            return list;
        }
    }
    public static class CurrencyTool
    {

        public static Sprite getMoneyIconSprite(CurrencyType typeEnum)
        {
            // Icons and names are indexed by the enum value, so both arrays must follow
            // CurrencyType's order.
            return GameAssetMgr.Instance.gameConfig.currencyIcons[(int)typeEnum];
        }

        public static string getMoneyTypeNameCN(CurrencyType typeEnum)
        {
            // Indexed the same way as the icons; a type past the end of the array throws.
            return GameAssetMgr.Instance.gameConfig.currencyNames[(int)typeEnum];
        }
        public static CurrencyType getTypeEnum(string type)
        {
            // Case-insensitive; an unknown name throws.
            return (CurrencyType)System.Enum.Parse(typeof(CurrencyType), type, true);
        }
        //扣一个类型的多少
        public static bool ConsumeMoney(int type, int value)
        {
            // The int is cast unchecked; a value outside the four handled types makes the spend
            // return false, and with showShop at its default the shop is then opened.
            return ConsumeMoney((CurrencyType)type, value);
        }
        //扣一个类型的多少
        public static bool ConsumeMoney(string type, int value)
        {
            // getTypeEnum throws on an unknown name before any balance is touched.
            return ConsumeMoney(getTypeEnum(type), value);
        }

        /// <summary>
        /// 扣钱
        /// </summary>
        /// <param name="type"></param>
        /// <param name="value"></param>
        /// <param name="showShop">不够钱的时候，是否弹出商店</param>
        /// <returns></returns>
        public static bool ConsumeMoney(CurrencyType type, int value, bool showShop = true)
        {
            // The check and the deduction happen together inside CurrencyData, so a failed spend
            // leaves the balance as it was.
            bool isSuccess = Account.Instance.currency.ConsumeMoney(type, value);
            if (!isSuccess)
            {
                if (showShop)
                {
                    // The shop page is chosen by casting the currency type, so the two enums must
                    // line up.
                    UIShop.Open(true, (UIShop.PageType)(int)type);
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// 是否足够钱
        /// </summary>
        /// <param name="type"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool HasEnoughMoney(CurrencyType type, int value)
        {
            // Only the four listed types are handled; any other value reports not enough money.
            switch (type)
            {
                case CurrencyType.Diamond:
                    {
                        // An equal balance is enough: 50 diamonds cover a price of 50.
                        return Account.Instance.currency.diamond >= value;
                    }
                case CurrencyType.Gold:
                    {
                        return Account.Instance.currency.gold >= value;
                    }
                case CurrencyType.Heart:
                    {
                        return Account.Instance.currency.heart >= value;
                    }
                case CurrencyType.Star:
                    {
                        return Account.Instance.currency.star >= value;
                    }
            }

            return false;
        }


        //加钱
        public static bool AddMoney(int type, int value, bool isBuy = false)
        {
            // Cast unchecked; a type that matches none of the four cases adds nothing and returns
            // false.
            return AddMoney((CurrencyType)type, value, isBuy);
        }
        //加钱
        public static bool AddMoney(string type, int value, bool isBuy = false)
        {
            return AddMoney(getTypeEnum(type), value, isBuy);
        }
        //加钱
        public static bool AddMoney(CurrencyType type, int value, bool isBuy = false)
        {
            // The result is false only for an unhandled type, because each add method returns
            // true.
            return Account.Instance.currency.AddMoney(type, value, isBuy);
        }
    }

    public class CurrencyData : PropObserver, LoadfinishedCall, OnSaveGameCall
    {
        /// <summary>
        /// Times are in seconds: one heart every 10 minutes, and a time gift every 2 hours.
        /// </summary>
        public const int DefaultAddHeartInterval = 10 * 60;
        public const int DefaultTimeGiftInterval = 2 * 60 * 60;
        /// <summary>
        /// Caps only the timed and offline refill; AddMoney can still raise heart above 10.
        /// </summary>
        public const int MaxHeartCount = 10;
        [Serialize]
        protected int star_;
        [Serialize]
        protected int heart_;
        [Serialize]
        protected int gold_;
        [Serialize]
        protected int diamond_;

        /// <summary>
        /// Local-time ticks of the last load or save; at 0 no offline credit is given.
        /// </summary>
        [Serialize]
        protected long exitGameTicks;

        [Serialize]
        protected float leftAddHeartSeconds_ = DefaultAddHeartInterval;   //下一次积累体力点
        [Serialize]
        protected float leftTimeGiftSeconds_;

        public int star
        {
            get { return star_; }
            // Setters are protected, so code outside this class and its subclasses changes
            // balances through AddMoney and ConsumeMoney, and each change notifies listeners.
            protected set { star_ = value; NotifyPropChanged("star", value); }
        }
        public int heart
        {
            get { return heart_; }
            protected set { heart_ = value; NotifyPropChanged("heart", value); }
        }
        public int gold
        {
            get { return gold_; }
            protected set { gold_ = value; NotifyPropChanged("gold", value); }
        }
        public int diamond
        {
            get { return diamond_; }
            protected set { diamond_ = value; NotifyPropChanged("diamond", value); }
        }
        public float leftAddHeartSeconds
        {
            get { return leftAddHeartSeconds_; }
            protected set { leftAddHeartSeconds_ = value; NotifyPropChanged("leftAddHeartSeconds", value); }
        }
        public float leftTimeGiftSeconds
        {
            get { return leftTimeGiftSeconds_; }
            // Public setter, unlike the balances, so other code can restart the gift countdown by
            // assigning a positive value.
            set { leftTimeGiftSeconds_ = value; NotifyPropChanged("leftTimeGiftSeconds", value); }
        }
        //消费金钱
        internal bool ConsumeMoney(CurrencyType typeEnum, int value)
        {
            bool result = false;
            // Only a successful diamond spend dispatches consumeDiamond, after the deduction; gold
            // and diamond spends also log in their own methods, while hearts and stars log
            // nothing.
            switch (typeEnum)
            {
                case CurrencyType.Diamond:
                    result = ConsumeDiamond(value);
                    if (result)
                    {
                        Singleton<EventDispatcher>.Instance.Dispatch(EventDefine.consumeDiamond, value);
                    }
                    break;
                case CurrencyType.Gold:
                    result = ConsumeGold(value);
                    break;
                case CurrencyType.Heart:
                    result = ConsumeHeart(value);
                    break;
                case CurrencyType.Star:
                    result = ConsumeStar(value);
                    break;
            }

            return result;
        }
        //加钱
        internal bool AddMoney(CurrencyType typeEnum, int value, bool isBuy = false)
        {
            bool result = false;
            // Gold and diamond additions are logged as bought or earned according to isBuy; heart
            // and star additions are not logged.
            switch (typeEnum)
            {
                case CurrencyType.Diamond:
                    result = AddDiamond(value);
                    if (isBuy)
                    {
                        Account.plugin.LogValue("Item_BuyDiamond", value);
                    }
                    else
                    {
                        Account.plugin.LogValue("Item_GetDiamond", value);
                    }
                    break;
                case CurrencyType.Gold:
                    result = AddGold(value);
                    if (isBuy)
                    {
                        Account.plugin.LogValue("Item_BuyGold", value);
                    }
                    else
                    {
                        Account.plugin.LogValue("Item_GetGold", value);
                    }
                    break;
                case CurrencyType.Heart:
                    result = AddHeart(value);
                    break;
                case CurrencyType.Star:
                    result = AddStar(value);
                    break;
            }

            return result;
        }

        /// <summary>
        /// The value is added as given, with no range check, so a negative value lowers the
        /// balance.
        /// </summary>
        private bool AddStar(int star)
        {
            this.star += star; return true;
        }

        private bool AddHeart(int heart)
        {
            this.heart += heart; return true;
        }

        private bool AddGold(int gold)
        {
            this.gold += gold; return true;
        }
        private bool AddDiamond(int diamond)
        {
            this.diamond += diamond; return true;
        }
        private bool ConsumeStar(int star)
        {
            // A spend larger than the balance is refused: with 30 stars, spending 40 returns false
            // and the balance stays 30.
            if (this.star < star)
            {
                return false;
            }
            this.star -= star;
            return true;
        }
        private bool ConsumeHeart(int heart)
        {
            if (this.heart < heart)
            {
                return false;
            }
            this.heart -= heart;

            // At zero hearts the refill countdown restarts at a full interval.
            if (this.heart <= 0)
            {
                this.leftAddHeartSeconds = DefaultAddHeartInterval;
            }
            return true;
        }
        private bool ConsumeGold(int gold)
        {
            if (this.gold < gold)
            {
                return false;
            }
            this.gold -= gold;
            // Logged only after the deduction has succeeded.
            Account.plugin.LogValue("Item_ConsumeGold", gold);
            return true;
        }
        private bool ConsumeDiamond(int diamond)
        {
            if (this.diamond < diamond)
            {
                return false;
            }
            this.diamond -= diamond;
            Account.plugin.LogValue("Item_ConsumeDiamond", diamond);
            return true;
        }

        #region LoadfinishedCall 成员

        /// <summary>
        /// Timer and last real-time reading for the per-second update started in OnLoaded.
        /// </summary>
        private Timer updateTimer;
        private float lastUpdateTime;
        public void OnLoaded()
        {
            // Offline refill: the first heart arrives when the saved countdown runs out, then one
            // more per full interval. For example, with 100 s left and 1300 s away, 1 + (1200 /
            // 600) = 3 hearts, capped at 10.
            if (exitGameTicks > 0)
            {
                // Local clock time since the stamp, e.g. a stamp taken 1300 s ago gives 1300.
                float diffSeconds = (float)(System.DateTime.Now - new System.DateTime(exitGameTicks)).TotalSeconds;

                if (heart < MaxHeartCount)
                {
                    Debugger.Log("diffSeconds:{0}, leftAddHeartSeconds:{1}, heart:{2}\n", diffSeconds, leftAddHeartSeconds, heart);
                    if (diffSeconds >= leftAddHeartSeconds)
                    {
                        int addedHeart = 1;
                        diffSeconds -= leftAddHeartSeconds;
                        addedHeart = addedHeart + (int)(diffSeconds / DefaultAddHeartInterval);
                        heart = Mathf.Min(MaxHeartCount, heart + addedHeart);
                        // Time left over within the last interval is dropped, so the next heart
                        // waits a full interval.
                        leftAddHeartSeconds = DefaultAddHeartInterval;
                        Debugger.Log("diffSeconds:{0}, addedHeart:{1}, heart:{2}\n", diffSeconds, addedHeart, heart);
                    }
                    else
                    {
                        // A clock set back gives a negative gap, which leaves the countdown as it was.
                        leftAddHeartSeconds -= Mathf.Max(0, diffSeconds);
                    }
                }

                // Offline time also shortens the gift countdown, floored at 0; a negative gap
                // would lengthen it.
                if (leftTimeGiftSeconds > 0)
                {
                    leftTimeGiftSeconds = Mathf.Max(0, leftTimeGiftSeconds - diffSeconds);
                }
            }

            // Stamped at load as well as on save, so a session that ends without saving still has
            // a recent exit time.
            exitGameTicks = System.DateTime.Now.Ticks;
            lastUpdateTime = Time.realtimeSinceStartup;
            // The timer is set to a one-second Duration, while the callback measures the elapsed
            // time itself.
            updateTimer = new Timer(delegate (float deltaTime)
            {
                float curTime = Time.realtimeSinceStartup;
                // Uses real time instead of the timer's delta, so changes to game speed do not
                // affect the refill.
                deltaTime = curTime - lastUpdateTime;
                lastUpdateTime = curTime;

                if (leftTimeGiftSeconds > 0)
                {
                    leftTimeGiftSeconds = Mathf.Max(0, leftTimeGiftSeconds - deltaTime);
                }

                // At the cap the countdown stops, and it resumes from where it stood once hearts
                // are spent.
                if (heart >= MaxHeartCount)
                {
                    return true;
                }
                // With 0.4 s left and a 1 s tick the countdown reaches -0.6, one heart is added
                // and the countdown resets to 600, so the 0.6 s overshoot is dropped.
                leftAddHeartSeconds -= deltaTime;
                if (leftAddHeartSeconds <= 0)
                {
                    if (heart < MaxHeartCount)
                    {
                        heart += 1;
                    }
                    leftAddHeartSeconds = DefaultAddHeartInterval;
                }
                return true;
            }, TimerUpdateMode.GameSpeed)
            { Duration = 1 };
            updateTimer.Start();
        }

        #endregion
        #region OnSaveGameCall 成员

        public void OnSaveGame()
        {
            // Saves the current time so the next OnLoaded can measure the time away; the
            // countdowns are saved at their current values.
            exitGameTicks = System.DateTime.Now.Ticks;
        }

        #endregion
    }
}
