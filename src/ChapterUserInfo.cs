/*
 * Holds one player's saved progress for a chapter: its id, lock state and whether the chapter
 * reward was claimed. The chapter template is looked up from the chapter table by id on first use
 * and cached. The level checks ask the account's level data for each level's record, which creates
 * a record for any level not seen before.
 */
namespace Jalledex
{
    public class ChapterUserInfo
    {
        [Serialize()]
        public int id;

        [Serialize()]
        public bool isLocked = true;

        [Serialize()]
        public bool isGotReward;

        /// <summary>
        /// Cache for the template getter; unlike the saved fields it has no Serialize attribute.
        /// </summary>
        ChapterTemplate template_;

        /// <summary>
        /// True only while the reward is unclaimed and every level of the chapter holds all its
        /// stars.
        /// </summary>
        public bool CanGetReward
        {
            get
            {
                return !isGotReward && template.IsAllStarGained();
            }
        }

        public ChapterTemplate template
        {
            get
            {
                if (template_ == null)
                {
                    template_ = Singleton<GameAssetMgr>.Instance.chapterDB.GetRow<ChapterTemplate>(id);
                }
                return template_;
            }
        }

        /// <summary>
        /// 是否通关所有
        /// </summary>
        /// <returns></returns>
        public bool isAllLevelPassed()
        {
            for (int i = 0; i < template.levels.Count; i++)
            {
                LevelUserInfo levelInfo = Account.Instance.level.GetLevelUserInfo(template.levels[i].templateId);
                // A level counts as passed once it has at least one star; a chapter with no levels
                // counts as passed.
                if (levelInfo.star <= 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 是否解锁完所有关卡
        /// </summary>
        /// <returns></returns>
        public bool isAllLevelUnlock()
        {
            for (int i = 0; i < template.levels.Count; i++)
            {
                LevelTemplate levelTemp = template.levels[i];
                LevelUserInfo levelInfo = Account.Instance.level.GetLevelUserInfo(levelTemp.templateId);
                // Cup levels are skipped, so a chapter can count as fully unlocked while its cup
                // levels are still locked.
                if (levelInfo.isLocked && !levelTemp.IsCupLevel)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
