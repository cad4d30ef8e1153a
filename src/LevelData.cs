/*
 * Tracks the player's saved chapter and level progress and applies match results to it. Lookups by
 * id create a missing record on demand, so callers always get a record back, and next-chapter and
 * next-level lookups follow the key order of the chapter and level tables. A won match raises the
 * level's best star count, pays the difference into the star currency and adds gold.
 * CheckLevelState then unlocks further chapters and levels before the levelWin event is sent.
 * OnLoaded makes sure a first chapter and its first level are open.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalledex
{
    public class LevelData : LoadfinishedCall
    {
        [Serialize()]
        public List<ChapterUserInfo> chapterInfos = new List<ChapterUserInfo>();

        [Serialize()]
        public List<LevelUserInfo> levelInfos = new List<LevelUserInfo>();

        /// <summary>
        /// Creates and stores a record for an unknown id. Only a record created while the list is
        /// empty starts unlocked; every later one starts locked.
        /// </summary>
        public LevelUserInfo GetLevelUserInfo(int id)
        {
            for (int i = 0; i < levelInfos.Count; i++)
            {
                if (id == levelInfos[i].id)
                {
                    return levelInfos[i];
                }
            }
            LevelUserInfo levelInfo = new LevelUserInfo();
            levelInfo.id = id;
            levelInfo.isLocked = levelInfos.Count == 0 ? false : true;
            levelInfos.Add(levelInfo);
            return levelInfo;
        }

        /// <summary>
        /// Returns the record for the level after this one in level-table key order, or null when
        /// the id is missing or is the last key.
        /// </summary>
        public LevelUserInfo GetNextLevelUserInfo(int id)
        {
            List<int> list = Singleton<GameAssetMgr>.Instance.levelDB.GetKeys();
            int index = list.FindIndex((x) => x == id);
            if (list.Count > 1 && index >= 0 && index < (list.Count - 1))
            {
                return GetLevelUserInfo(list[index + 1]);
            }
            return null;
        }

        /// <summary>
        /// Returns the index in chapterInfos of the last unlocked chapter that has at least one
        /// unlocked level, or 0 when none has. The break only ends the level scan; the chapter loop
        /// goes on, so later matches win. Calling it can add level records through
        /// GetLevelUserInfo.
        /// </summary>
        public int GetCurChapterIndex()
        {
            int chapterIndex = 0;
            for (int j = 0; j < chapterInfos.Count; ++j)
            {
                var chapter = chapterInfos[j];
                if (!chapter.isLocked)
                {
                    for (int k = chapter.template.levels.Count - 1; k >= 0; --k)
                    {
                        LevelTemplate levelTemp = chapter.template.levels[k];
                        LevelUserInfo levelInfo = GetLevelUserInfo(levelTemp.templateId);
                        if (!levelInfo.isLocked)
                        {
                            chapterIndex = j;
                            break;
                        }
                    }
                }
            }
            return chapterIndex;
        }

        /// <summary>
        /// A missing chapter record is created locked, since ChapterUserInfo starts with isLocked
        /// set.
        /// </summary>
        public ChapterUserInfo GetChapterUserInfo(int id)
        {
            for (int i = 0; i < chapterInfos.Count; i++)
            {
                if (id == chapterInfos[i].id)
                {
                    return chapterInfos[i];
                }
            }
            ChapterUserInfo chapterInfo = new ChapterUserInfo();
            chapterInfo.id = id;
            chapterInfos.Add(chapterInfo);
            return chapterInfo;
        }

        public ChapterUserInfo GetNextChapterUserInfo(int id)
        {
            List<int> list = Singleton<GameAssetMgr>.Instance.chapterDB.GetKeys();
            int index = list.FindIndex((x) => x == id);
            if (list.Count > 1 && index >= 0 && index < (list.Count - 1))
            {
                return GetChapterUserInfo(list[index + 1]);
            }
            return null;
        }

        /// <summary>
        /// 解锁一章所有关卡
        /// </summary>
        /// <param name="chapterId"></param>
        /// <param name="maxStar"></param>
        public void UnlockChapterAllLevels(int chapterId, bool maxStar = false)
        {
            // GetChapterUserInfo never returns null, so the early return only matters when the
            // chapter's template is null.
            var chapter = GetChapterUserInfo(chapterId);
            if (chapter == null || chapter.template == null)
            {
                return;
            }

            chapter.isLocked = false;
            // Stars set here bypass CheckLevelStar, so the star currency is not raised. Example of
            // the rule below: a level at 2 stars stays at 2 without maxStar and becomes 3 with it;
            // a level at 0 becomes 1.
            for (int i = 0; i < chapter.template.levels.Count; ++i)
            {
                var template = chapter.template.levels[i];
                var level = GetLevelUserInfo(template.templateId);
                level.isLocked = false;
                // Without maxStar each level keeps its stars and wins, and has at least 1 of each.
                level.star = maxStar ? LevelTemplate.StarNumPerLevel : Mathf.Max(1, level.star);
                level.winCount = Mathf.Max(1, level.winCount);
            }
        }

        /// <summary>
        /// 一章获得的星数
        /// </summary>
        /// <param name="chapter"></param>
        /// <returns></returns>
        public int GetChapterGainedStar(ChapterTemplate chapter)
        {
            // Delegates to the template, which sums the stored stars of the chapter's levels.
            return chapter.GetChapterGainedStar();
        }

        /// <summary>
        /// Maximum stars across every chapter in the table, not the stars gained: two chapters of
        /// 10 levels give 2 × 10 × 3 = 60.
        /// </summary>
        public int GetTotalStar()
        {
            int totalStar = 0;
            List<int> list = Singleton<GameAssetMgr>.Instance.chapterDB.GetKeys();
            for (int i = 0; i < list.Count; i++)
            {
                ChapterTemplate chapter = Singleton<GameAssetMgr>.Instance.chapterDB.GetRow<ChapterTemplate>(list[i]);
                totalStar += chapter.levels.Count * LevelTemplate.StarNumPerLevel;
            }
            return totalStar;
        }

        /// <summary>
        /// Counts cup levels across all chapters in table order; a cup counts as gained once its
        /// level has at least one star. Both outputs start at 0.
        /// </summary>
        public void GetCupInfo(out int gainedCup, out int totalCup)
        {
            totalCup = gainedCup = 0;
            List<int> list = Singleton<GameAssetMgr>.Instance.chapterDB.GetKeys();
            for (int i = 0; i < list.Count; i++)
            {
                ChapterTemplate chapter = Singleton<GameAssetMgr>.Instance.chapterDB.GetRow<ChapterTemplate>(list[i]);
                for (int j = 0; j < chapter.levels.Count; j++) 
                {
                    LevelUserInfo levelInfo = GetLevelUserInfo(chapter.levels[j].templateId);
                    if (levelInfo.template.IsCupLevel)
                    {
                        totalCup++;
                        if (levelInfo.star > 0)
                        {
                            gainedCup++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing on a loss. The next-chapter check runs before the level sweep and reads
        /// unlock state as it was before this call, so a level opened in this sweep only counts
        /// toward opening the next chapter on a later win.
        /// </summary>
        void CheckLevelState(int levelId, bool isSuccess)
        {
            if (!isSuccess)
            {
                return;
            }

            // 解锁下个章节
            LevelUserInfo levelInfo = GetLevelUserInfo(levelId);
            int chapterId = levelInfo.template.chapter;
            ChapterUserInfo chapterInfo = GetChapterUserInfo(chapterId);
            var nextChapterInfo = GetNextChapterUserInfo(chapterId);
            // The next chapter opens once every non-cup level of this chapter is unlocked, not
            // only when they are won.
            if (nextChapterInfo != null && nextChapterInfo.isLocked && chapterInfo.isAllLevelUnlock())
            {
                nextChapterInfo.isLocked = false;
            }

            // 解锁关卡
            List<int> list = Singleton<GameAssetMgr>.Instance.chapterDB.GetKeys();
            for (int i = 0; i < list.Count; i++)
            {
                ChapterUserInfo chapterUserInfo = GetChapterUserInfo(list[i]);
                if (chapterUserInfo.isLocked)
                {
                    continue;
                }

                // Levels are scanned last to first, so a level opened in this pass does not open
                // the one after it. With A open and B and C locked, C is skipped because B is
                // still locked, then B opens, and C waits for the next win.
                for (int j = chapterUserInfo.template.levels.Count - 1; j >= 0; --j)
                {
                    LevelTemplate levelTemp = chapterUserInfo.template.levels[j];
                    levelInfo = GetLevelUserInfo(levelTemp.templateId);
                    if (!levelInfo.isLocked)
                    {
                        continue;
                    }

                    LevelUserInfo prevLevelInfo = j <= 0 ? null : GetLevelUserInfo(chapterUserInfo.template.levels[j - 1].templateId);
                    // The first level of a chapter needs no predecessor; any other level needs the
                    // previous one unlocked. Both also need the account's star currency to reach
                    // the level's unlockStar.
                    bool isJudgeLock = j == 0 || (prevLevelInfo != null && !prevLevelInfo.isLocked);
                    if (isJudgeLock
                        && levelInfo.template.unlockStar <= Account.Instance.currency.star)
                    {
                        levelInfo.isLocked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Stores only a better result and pays just the improvement. A level at 1 star won with 3
        /// adds 2 to the star currency and returns 2; a later 2-star win returns 0 and changes
        /// nothing.
        /// </summary>
        int CheckLevelStar(LevelUserInfo levelInfo, int star)
        {
            if (star > levelInfo.star)
            {
                int gainedNum = star - levelInfo.star;
                Account.Instance.currency.AddMoney(CurrencyType.Star, gainedNum);
                levelInfo.star = star;
                return gainedNum;
            }
            return 0;
        }

        public void OnMatchResult(int levelId, int cupId, bool isSuccess, int star, int gold, int gotGoldCount)
        {
            // Losses change nothing and send no event.
            if (!isSuccess)
            {
                return;
            }

            // 更新星级
            LevelUserInfo levelInfo = GetLevelUserInfo(levelId);
            levelInfo.winCount++;
            int gainedStar = CheckLevelStar(levelInfo, star);
            // The unlock sweep runs only when cupId is negative; for a non-negative cupId the
            // stars and gold are still applied here.
            if (cupId < 0)
            {
                CheckLevelState(levelId, isSuccess);
            }
            Account.Instance.currency.AddMoney(CurrencyType.Gold, gold);
            // The event carries the record, cupId, gold and the newly gained stars, which is 0
            // when the record did not improve.
            Singleton<EventDispatcher>.Instance.Dispatch("levelWin", levelInfo, cupId, gold, gainedStar, gotGoldCount);
        }

        public void OnCupMatchResult(int levelId, int cupId, bool isSuccess, int star, int gold, int gotGoldCount)
        {
            if (!isSuccess)
            {
                return;
            }

            // Works on the cup's record, found by cupId rather than levelId, and pays no stars.
            LevelUserInfo cupInfo = GetLevelUserInfo(cupId);
            cupInfo.winCount++;
            // The cup is won on the win played at the last round, checked before the round
            // advances. With three cup level ids, wins move the round from 0 to 1 and from 1 to 2,
            // and the win at round 2 sets isWinCup and sends levelCupWin once.
            if (cupInfo.cupRound >= cupInfo.template.cupLevelIds.Length - 1 && !cupInfo.isWinCup)
            {
                cupInfo.isWinCup = true;
                Singleton<EventDispatcher>.Instance.Dispatch("levelCupWin", cupInfo);
            }
            // Clamped so the round stays on the last index after the cup is won.
            cupInfo.cupRound = Mathf.Clamp(cupInfo.cupRound + 1, 0, cupInfo.template.cupLevelIds.Length - 1);
            CheckLevelState(cupId, isSuccess);
            Account.Instance.currency.AddMoney(CurrencyType.Gold, gold);
            Singleton<EventDispatcher>.Instance.Dispatch("levelWin", cupInfo, cupId, gold, 0, gotGoldCount);
        }

        public void OnLoaded()
        {
            // 默认显示第一章
            int chapterIndex = GetCurChapterIndex();
            // GetCurChapterIndex also returns 0 when no chapter has progress, so in both cases the
            // first chapter in table key order is unlocked.
            if (chapterIndex == 0)
            {
                List<int> chapterList = Singleton<GameAssetMgr>.Instance.chapterDB.GetKeys();
                GetChapterUserInfo(chapterList[chapterIndex]).isLocked = false;
            }

            // The first level of the chapter with id 1 is opened on every load, whatever other
            // progress exists.
            LevelTemplate levelTemp = Account.Instance.level.GetChapterUserInfo(1).template.levels[0];
            LevelUserInfo levelInfo = Account.Instance.level.GetLevelUserInfo(levelTemp.templateId);
            levelInfo.isLocked = false;
        }
    }
}
