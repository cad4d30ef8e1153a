/*
 * Holds read-only rows of the level and chapter tables, with helpers that combine them with the
 * player's saved progress. A chapter finds its levels by scanning the level table for rows whose
 * chapter field equals its id. Star totals and lock state are computed against the account's level
 * and chapter records, which are created on demand when first asked for.
 */
using System;
using System.Collections.Generic;

namespace Jalledex
{
    public class LevelTemplate
    {
        /// <summary>
        /// Stars one level can give; chapter and game star totals are level counts times this.
        /// </summary>
        public const int StarNumPerLevel = 3;

        public int templateId;
        public string scene;
        public string name;
        public string desc;
        public string previewIcon;
        public int storyId;
        public int chapter; // 关卡章节
        public int heart; // 通关扣除体力
        public int unlockStar; // 进入关卡解锁的星数
        public int turnNumber; // 转弯次数
        public float eliminationStartTime; // 缩圈开始时间
        public float eliminationIntervalTime; // 缩圈间隔时间
        /// <summary>
        /// Flat pairs: entry 2i is a StarCondition.Type and entry 2i+1 is its value.
        /// </summary>
        public int[] starsCondition; // 三星条件
        public int[] npcIds; // npc 车模id
        public int[] cupLevelIds;
        public int[] rewards; // 关卡固定奖励
        public int[] star1Rewards; // 获得1星额外奖励
        public int[] star2Rewards; // 获得2星额外奖励
        public int[] star3Rewards; // 获得3星额外奖励

        /// <summary>
        /// Reads pair i of starsCondition, so i = 1 reads entries 2 and 3; the array needs at least
        /// 2i + 2 entries.
        /// </summary>
        public StarCondition GetStarCondition(int i)
        {
            StarCondition.Type type = (StarCondition.Type)starsCondition[i * 2];
            int value = starsCondition[i * 2 + 1];
            return new StarCondition(type, value);
        }

        /// <summary>
        /// A level is a cup level when it lists at least one cup level id; null and empty both mean
        /// no.
        /// </summary>
        public bool IsCupLevel
        {
            get
            {
                return cupLevelIds != null && cupLevelIds.Length > 0;
            }
        }
    }

    public class ChapterTemplate
    {
        public int templateId;
        public string title;
        public int unlockStar;
        public int unlockDiamond;
        public int[] rewards;

        List<LevelTemplate> levels_;
        /// <summary>
        /// Built once on first use, in level-table key order, and cached; rows added to the table
        /// later are not picked up.
        /// </summary>
        public List<LevelTemplate> levels
        {
            get
            {
                if (levels_ == null)
                {
                    levels_ = new List<LevelTemplate>();
                    var levelDB = Singleton<GameAssetMgr>.Instance.levelDB;
                    List<int> all = levelDB.GetKeys();
                    foreach (var key in all)
                    {
                        LevelTemplate template = levelDB.GetRow<LevelTemplate>(key);
                        if (template.chapter == this.templateId)
                        {
                            levels_.Add(template);
                        }
                    }
                }
                return levels_;
            }
        }

        public int totalStarCount
        {
            get
            {
                return levels.Count * LevelTemplate.StarNumPerLevel;
            }
        }

        /// <summary>
        /// Locked only when the saved record is locked and the chapter costs stars to unlock, so a
        /// chapter with unlockStar 0 always reads as open.
        /// </summary>
        public bool isLocked
        {
            get
            {
                ChapterUserInfo info = Account.Instance.level.GetChapterUserInfo(templateId);
                return info.isLocked && this.unlockStar > 0;
            }
        }

        public int GetChapterGainedStar()
        {
            int gainedStar = 0;
            for (int i = 0; i < levels.Count; ++i)
            {
                LevelUserInfo levelInfo = Account.Instance.level.GetLevelUserInfo(levels[i].templateId);
                gainedStar += levelInfo.star;
            }
            return gainedStar;
        }

        public bool IsAllStarGained()
        {
            // Needs the full three stars on every level, for example 15 stars for a five-level
            // chapter; an empty chapter counts as complete.
            return GetChapterGainedStar() >= levels.Count * LevelTemplate.StarNumPerLevel;
        }
    }
}
