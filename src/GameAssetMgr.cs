/*
 * Loads the game's configuration asset and a fixed series of table databases one after another
 * inside a single coroutine, and exposes each result through a read-only property on the
 * GameAssetMgr singleton. LoadConfigAsync issues one AssetManager request at a time, runs it as a
 * nested coroutine on Engine.Instance and waits for it to finish before casting the asset and
 * starting the next request. Properties therefore fill in strictly in the order the requests
 * appear, and any property read before the coroutine reaches its step is still null. Callers
 * should wait for LoadConfigAsync to complete before using any of the tables.
 */
using UnityEngine;
using System.Collections;

namespace Jalledex
{
    /// <summary>
    /// Singleton holder; every property has a private setter, so LoadConfigAsync is the only code
    /// here that assigns them.
    /// </summary>
    public class GameAssetMgr : Singleton<GameAssetMgr>
    {
        /// <summary>
        /// Set by the first request, so it is available before any table; null if the loaded asset
        /// is not a GameConfig.
        /// </summary>
        public GameConfig gameConfig { get; private set; }
        /// <summary>
        /// Each database property stays null until its own step in LoadConfigAsync has run, and
        /// also stays null if the loaded asset is not an ExcelDatabase.
        /// </summary>
        public ExcelDatabase roleDB { get; private set; }
        public ExcelDatabase roleUpgradeDB { get; private set; }
        public ExcelDatabase carDB { get; private set; }
        public ExcelDatabase carUpgradeDB { get; private set; }
        public ExcelDatabase carStrengthDB { get; private set; }
        public ExcelDatabase levelDB { get; private set; }
        public ExcelDatabase chapterDB { get; private set; }
        public ExcelDatabase itemDB { get; private set; }
        public ExcelDatabase skillDB { get; private set; }
        public ExcelDatabase taskDailyDB { get; private set; }
        public ExcelDatabase taskSuccessDB { get; private set; }
        public ExcelDatabase luckyBoxDB { get; private set; }
        public ExcelDatabase wonderfulActivityDB { get; private set; }
        public ExcelDatabase everyDayChallengeDB { get; private set; }
        public ExcelDatabase dailySignedDB { get; private set; }
        public ExcelDatabase shopDB { get; private set; }
        public ExcelDatabase storyDialogueDB { get; private set; }
        public ExcelDatabase switchDB { get; private set; }
        public ExcelDatabase lunpanDB { get; private set; }

        /// <summary>
        /// Kept as a public field after loading, unlike the other requests, which are locals
        /// dropped once their asset is read.
        /// </summary>
        public LoadOperation gameConfigRequest;

        /// <summary>
        /// Must be run as a coroutine; calling it without iterating the enumerator loads nothing.
        /// Every step follows the same pattern of request, wait, cast, so a slow load delays every
        /// table after it.
        /// </summary>
        public IEnumerator LoadConfigAsync()
        {
            gameConfigRequest = AssetManager.LoadResourceAsync("Config/GameConfig.asset");
            // Yielding the Coroutine returned by StartCoroutine suspends this method until the
            // request's own enumerator completes, so Asset is read only after loading ends.
            yield return Engine.Instance.StartCoroutine(gameConfigRequest);

            // The as cast gives null instead of throwing when the asset is missing or of another
            // type, and loading carries on to the next table either way.
            gameConfig = gameConfigRequest.Asset as GameConfig;

            //role
            LoadOperation roleRequest = AssetManager.LoadResourceAsync("Config/RoleDB.asset");
            yield return Engine.Instance.StartCoroutine(roleRequest);

            roleDB = roleRequest.Asset as ExcelDatabase;

            LoadOperation roleUpgradeRequest = AssetManager.LoadResourceAsync("Config/RoleUpgradeDB.asset");
            yield return Engine.Instance.StartCoroutine(roleUpgradeRequest);

            roleUpgradeDB = roleUpgradeRequest.Asset as ExcelDatabase;

            //car
            LoadOperation carRequest = AssetManager.LoadResourceAsync("Config/CarDB.asset");
            yield return Engine.Instance.StartCoroutine(carRequest);

            carDB = carRequest.Asset as ExcelDatabase;

            LoadOperation carUpgradeRequest = AssetManager.LoadResourceAsync("Config/CarUpgradeDB.asset");
            yield return Engine.Instance.StartCoroutine(carUpgradeRequest);

            carUpgradeDB = carUpgradeRequest.Asset as ExcelDatabase;

            LoadOperation carStrengthRequest = AssetManager.LoadResourceAsync("Config/CarStrengthDB.asset");
            yield return Engine.Instance.StartCoroutine(carStrengthRequest);

            carStrengthDB = carStrengthRequest.Asset as ExcelDatabase;

            //level
            LoadOperation levelRequest = AssetManager.LoadResourceAsync("Config/LevelDB.asset");
            yield return Engine.Instance.StartCoroutine(levelRequest);

            levelDB = levelRequest.Asset as ExcelDatabase;
            
            //chapter
            LoadOperation chapterRequest = AssetManager.LoadResourceAsync("Config/ChapterDB.asset");
            yield return Engine.Instance.StartCoroutine(chapterRequest);

            chapterDB = chapterRequest.Asset as ExcelDatabase;

            //item
            LoadOperation itemRequest = AssetManager.LoadResourceAsync("Config/ItemDB.asset");
            yield return Engine.Instance.StartCoroutine(itemRequest);

            itemDB = itemRequest.Asset as ExcelDatabase;     

            //skill
            LoadOperation skillRequest = AssetManager.LoadResourceAsync("Config/SkillDB.asset");
            yield return Engine.Instance.StartCoroutine(skillRequest);

            skillDB = skillRequest.Asset as ExcelDatabase;
          
            //taskDaily
            LoadOperation taskDailyRequest = AssetManager.LoadResourceAsync("Config/TaskDailyDB.asset");
            yield return Engine.Instance.StartCoroutine(taskDailyRequest);

            taskDailyDB = taskDailyRequest.Asset as ExcelDatabase;

            //taskSuccess
            LoadOperation taskSuccessRequest = AssetManager.LoadResourceAsync("Config/TaskSuccessDB.asset");
            yield return Engine.Instance.StartCoroutine(taskSuccessRequest);

            taskSuccessDB = taskSuccessRequest.Asset as ExcelDatabase;

            LoadOperation luckyBoxRequest = AssetManager.LoadResourceAsync("Config/LuckyBoxDB.asset");
            yield return Engine.Instance.StartCoroutine(luckyBoxRequest);
            luckyBoxDB = luckyBoxRequest.Asset as ExcelDatabase;

            //精彩活动
            LoadOperation wonderfulActivityRequest = AssetManager.LoadResourceAsync("Config/WonderfulActivityDB.asset");
            yield return Engine.Instance.StartCoroutine(wonderfulActivityRequest);
            wonderfulActivityDB = wonderfulActivityRequest.Asset as ExcelDatabase;

            //每日挑战
            LoadOperation everyDayChallengeRequest = AssetManager.LoadResourceAsync("Config/EveryDayChallengeDB.asset");
            yield return Engine.Instance.StartCoroutine(everyDayChallengeRequest);
            everyDayChallengeDB = everyDayChallengeRequest.Asset as ExcelDatabase;

            //每日签到
            LoadOperation dailySignedRequest = AssetManager.LoadResourceAsync("Config/DailySignedDB.asset");
            yield return Engine.Instance.StartCoroutine(dailySignedRequest);
            dailySignedDB = dailySignedRequest.Asset as ExcelDatabase;

            //商城
            LoadOperation shopRequest = AssetManager.LoadResourceAsync("Config/ShopDB.asset");
            yield return Engine.Instance.StartCoroutine(shopRequest);
            shopDB = shopRequest.Asset as ExcelDatabase;

            //剧情对话框
            LoadOperation storyDialogueRequest = AssetManager.LoadResourceAsync("Config/StoryDialogue.asset");
            yield return Engine.Instance.StartCoroutine(storyDialogueRequest);
            storyDialogueDB = storyDialogueRequest.Asset as ExcelDatabase;

            LoadOperation switchRequest = AssetManager.LoadResourceAsync("Config/SwitchDB.asset");
            yield return Engine.Instance.StartCoroutine(switchRequest);
            switchDB = switchRequest.Asset as ExcelDatabase;

            LoadOperation lunpanRequest = AssetManager.LoadResourceAsync("Config/LunpanDB.asset");
            yield return Engine.Instance.StartCoroutine(lunpanRequest);
            // Last step: once lunpanDB is assigned the coroutine ends, which is what a waiting
            // caller sees as every property having been attempted.
            lunpanDB = lunpanRequest.Asset as ExcelDatabase;
        }
    }
}
