/*
 * Holds saved progress for one level or cup, with its table row looked up by id and cached on
 * first use.
 */
namespace Jalledex
{
    public class LevelUserInfo
    {
        [Serialize()]
        public int id;

        /// <summary>
        /// 0 means the level has not been won; the checks elsewhere treat star &gt; 0 as passed.
        /// </summary>
        [Serialize()]
        public int star; // 1~3

        [Serialize()]
        public bool isLocked = true;

        [Serialize()]
        public bool isWinCup;

        /// <summary>
        /// Index of the current cup round in the template's cupLevelIds.
        /// </summary>
        [Serialize()]
        public int cupRound;

        [Serialize()]
        public bool isGotCupReward;

        [Serialize()]
        public int winCount; // 解锁下一个关卡需要胜利过

        LevelTemplate template_;

        /// <summary>
        /// True once the cup is won and its reward has not yet been taken.
        /// </summary>
        public bool CanGetCupReward
        {
            get
            {
                return !isGotCupReward && isWinCup;
            }
        }

        public LevelTemplate template
        {
            get
            {
                if (template_ == null)
                {
                    template_ = Singleton<GameAssetMgr>.Instance.levelDB.GetRow<LevelTemplate>(id);
                }
                return template_;
            }
        }
    }
}
