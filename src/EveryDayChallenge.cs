/*
 * Runs a seven-day challenge cycle. EveryDayChallengeData stores the tick count of the day the
 * cycle started and a list of per-day records. OnLoaded starts a fresh cycle when the list is
 * missing or empty, or when seven or more days have passed. The current day's record is chosen by
 * how many calendar days have passed since the start. A won match raises that day's best star
 * count, pays the gold and dispatches dailyChallengeWin.
 */
using System;
using System.Collections.Generic;

namespace Jalledex
{
    public class EveryDayChallengeTemplate
    {
        public int templateId;
        public int levelId;
        public int gold;
        /// <summary>
        /// Pays a share of gold by star count, truncated toward zero. With gold 99, one star gives
        /// 19, two give 29 and three give 49; any other count, including 0, gives 0.
        /// </summary>
        public int GetGold(int star)
        {
            switch (star)
            {
                case 1:
                    return (int)(0.2f * gold);
                case 2:
                    return (int)(0.3f * gold);
                case 3:
                    return (int)(0.5f * gold);
                default:
                    return 0;
            }
        }
    }

    public class EveryDayChallengeUserData
    {
        [Serialize]
        public int id;
        [Serialize]
        public int star;
        /// <summary>
        /// One flag per star; Reset replaces the array with three false entries.
        /// </summary>
        [Serialize]
        public bool[] starGots = new bool[3];
        private EveryDayChallengeTemplate template_; 

        public void Reset()
        {
            star = 0;
            starGots = new bool[3];
        }

        public EveryDayChallengeTemplate template
        {
            get
            {
                if (template_ == null)
                {
                    template_ = GameAssetMgr.Instance.everyDayChallengeDB.GetRow<EveryDayChallengeTemplate>(id);
                }
                return template_;
            }
        }
    }

    public class EveryDayChallengeData : LoadfinishedCall
    {
        public const int TotalDays = 7;

        [Serialize]
        protected List<EveryDayChallengeUserData> days;

        [Serialize]
        protected long curDayTicks;

        [Serialize]
        public bool isGotReward;

        [Serialize]
        protected int savedDayIndex = -1;   //保存的时候的日期

        public DateTime CurrentDay
        {
            get { return new DateTime(this.curDayTicks); }
        }

        public int CurrentDayIndex
        {
            get
            {
                DateTime curTime = DateTime.Now;
                DateTime day = this.CurrentDay;
                curTime = new DateTime(curTime.Year, curTime.Month, curTime.Day);
                day = new DateTime(day.Year, day.Month, day.Day);
                // Both times are cut to midnight, so the index counts calendar days: 0 on the
                // start day and 1 on the next, whatever the hour.
                var diffDays = (curTime - day).TotalDays;
                return (int)diffDays;
            }
        }
        public EveryDayChallengeUserData CurrentChallengeUserData
        {
            get
            {
                // Get takes a 1-based day, hence the + 1.
                return this.Get(CurrentDayIndex + 1);
            }
        }
        public EveryDayChallengeUserData Get(int dayIndex)
        {
            // Converts the 1-based day to a list index. A day below 1 or past the end of the list
            // throws, and a null slot is filled with a new record whose id is the day.
            dayIndex--;
            EveryDayChallengeUserData userData = days[dayIndex];
            if (userData == null)
            {
                userData = new EveryDayChallengeUserData();
                userData.id = dayIndex + 1;
                days[dayIndex] = userData;
            }
            return userData;
        }

        #region LoadfinishedCall 成员

        public void OnLoaded()
        {
            //保证只有一次
            if (CurrentDayIndex >= TotalDays || this.days == null || this.days.Count == 0)
            {
                isGotReward = false;
                curDayTicks = DateTime.Now.Ticks;
                days = new List<EveryDayChallengeUserData>();
                // Each key must fit the slots added so far, that is keys 1, 2, 3… in order, for
                // Get to find its slot. The table must then have at least TotalDays rows for the
                // reset loop below.
                List<int> keys = GameAssetMgr.Instance.everyDayChallengeDB.GetKeys();
                for (int i = 0; i < keys.Count; i++)
                {
                    days.Add(null);
                    this.Get(keys[i]);
                }

                for (int i = 0; i < TotalDays; i++)
                {
                    var data = Get(i + 1);
                    data.Reset();
                }
            }

            savedDayIndex = CurrentDayIndex;
        }
        #endregion

        public void OnMatchResult(int levelId ,int cupId,bool isSuccess, int star, int gold, int gotGoldCount)
        {
            if (!isSuccess) return;
            EveryDayChallengeUserData challengeData = CurrentChallengeUserData;
            // Keeps today's best star result rather than the latest one; gold is paid on every
            // win.
            challengeData.star = System.Math.Max(challengeData.star, star);
            Account.Instance.currency.AddMoney(CurrencyType.Gold, gold);
            var levelData = Account.Instance.level.GetLevelUserInfo(levelId);
            Singleton<EventDispatcher>.Instance.Dispatch(EventDefine.dailyChallengeWin, levelData, cupId, gold, 0, gotGoldCount);
        }
    }
}
