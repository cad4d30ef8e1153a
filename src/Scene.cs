/*
 * Owns one race level: it loads the track scene and every kart, lines the karts up in a starting
 * grid, and drives the race clock. LoadResource must finish before Initiation, because Initiation
 * uses kartRoleList and player, which LoadKartRoles fills. Initiation schedules the start
 * DelayStartGame seconds ahead. Update then calls StartGame once that time arrives, and afterwards
 * refreshes rankings and head-up displays every RankingUpdateTime seconds. kartRoleList is shared
 * with SettlementManager, which re-sorts it in place, so list order follows the current ranking
 * rather than load order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;

namespace Jalledex
{
    public class Scene : MonoSingleton<Scene>
    {
        /// <summary>
        /// Seconds between Initiation and the automatic StartGame call made by Update.
        /// </summary>
        public const float DelayStartGame = 4.0f;
        /// <summary>
        /// Largest racing-distance lead over the player at which another kart's head-up display is
        /// still shown.
        /// </summary>
        public const float HudValidDistance = 60f;
        /// <summary>
        /// Ranking and HUD refresh period in seconds, so sorting runs at most twice a second
        /// instead of every frame.
        /// </summary>
        public const float RankingUpdateTime = 0.5f;

        //預設陣型
        public static float[] formation1 = new float[] { -9.0f, -3.0f, 3.0f };
        /// <summary>
        /// Lateral offsets of grid columns along the spawn transform's right axis;
        /// GetFormationPosition picks one of these arrays by kart count.
        /// </summary>
        public static float[] formation2 = new float[] { -9.0f, -3.0f, 3.0f, 9.0f };
        public static float[] formation3 = new float[] { -12f, -6.0f, 0, 6.0f };
        /// <summary>
        /// Only its magnitude is used, as the half-column shift applied to every odd row.
        /// </summary>
        public static float hFormationSpace = -6.0f;
        /// <summary>
        /// Row spacing along the spawn forward axis; it is negative, so each row sits behind the
        /// one before it.
        /// </summary>
        public static float vFormationSpace = -10.0f;

        [HideInInspector]
        public string artistScenePath;
        public int levelId;
        public int cupId = -1;
        public float aiDelayTime = 3f;
        public List<SceneNode> sceneNodeList = new List<SceneNode>();
        /// <summary>
        /// StartScene sets this to the planned start and StartGame resets it to the actual start;
        /// TurnNumberMatch measures finish times from it.
        /// </summary>
        public float startTime
        {
            get;
            private set;
        }
        /// <summary>
        /// Zero means the race is not settled; Settlement writes the settlement time here and
        /// CheckSettlement tests for a non-zero value.
        /// </summary>
        public float endTime
        {
            get;
            set;
        }
        /// <summary>
        /// Filled by LoadKartRoles and reordered by the ranking sorts, so a kart's index changes
        /// during the race.
        /// </summary>
        public List<KartRole> kartRoleList
        {
            get;
            protected set;
        }
        public KartRole player;
        public bool initialized
        {
            get;
            private set;
        }
        public bool startGame
        {
            get;
            private set;
        }
        /// <summary>
        /// Starts at zero, so the first frame after StartGame always refreshes rankings.
        /// </summary>
        private float rankingLastUpdateTime;
        public bool forbidChuangGuanGift;

        /// <summary>
        /// Builds waypoint data early; LoadResource calls Initiation again after an additive track
        /// scene is in.
        /// </summary>
        private IEnumerator Start()
        {
            //init all waypoint datas
            WaypointPathFinding.Instance.Initiation();
            return null;
        }

        void OnDestroy()
        {
            // Logs the level as won only if settlement happened and the first star condition was
            // met.
            Account.plugin.LogLevelFinish(Singleton<SettlementManager>.Instance.isFinish && Singleton<SettlementManager>.Instance.IsVictory(), levelId);
        }

        public IEnumerator LoadResource(RoleUserInfo playRoleInfo, CarUserInfo playCarInfo)
        {
            if (!string.IsNullOrEmpty(artistScenePath))
            {
                string sceneName = Path.GetFileNameWithoutExtension(artistScenePath);
                // Loading additively keeps this scene and its spawn transform alive next to the
                // track.
                yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);

                //關卡場景需要設置成激活，才能發射射線
                var activeScene = SceneManager.GetSceneByName(sceneName);
                SceneManager.SetActiveScene(activeScene);
            }
            // The circuit may live in the track scene, loaded only now.
            WaypointPathFinding.Instance.Initiation();
            //load ui count down
            yield return StartCoroutine(UICountDown321.LoadResource());

            // load story ui
            var levelTemplate = GameAssetMgr.Instance.levelDB.GetRow<LevelTemplate>(levelId);
            if (levelTemplate != null && levelTemplate.storyId != 0)
            {
                yield return StartCoroutine(UIStoryDialogue.LoadResource());
            }

            //load kart role
            if (levelTemplate != null)
            {
                yield return StartCoroutine(LoadKartRoles(levelTemplate.npcIds, playRoleInfo, playCarInfo));

                //init another resource, depend on kart role
                SettlementManager.Instance.LoadResource(levelTemplate);
            }

            //load kart effect
            for (int i = 0; i < kartRoleList.Count; i++)
            {
                // A kart or scene node that returns null has nothing to load and is not started as
                // a coroutine.
                var iter = kartRoleList[i].LoadResource();
                if (iter == null)
                    continue;
                yield return StartCoroutine(iter);
            }

            //load scene node
            for (int i = 0; i < sceneNodeList.Count; i++)
            {
                var iter = sceneNodeList[i].LoadResource();
                if (iter == null)
                    continue;
                yield return StartCoroutine(iter);
            }

            if (levelTemplate != null && levelTemplate.storyId != 0)
            {
                // The story dialogue starts only after every kart and scene node has loaded.
                UIStoryDialogue.Instance.Execute(levelTemplate.storyId, playRoleInfo, playCarInfo);
            }
        }

        public void Initiation()
        {
            Account.plugin.LogLevelStart(levelId);
            for (int i = 0; i < kartRoleList.Count; i++)
            {
                kartRoleList[i].Initiation();
            }

            for (int i = 0; i < sceneNodeList.Count; i++)
            {
                sceneNodeList[i].Initiation();
            }

            SettlementManager.Instance.Initiation();
            // StartScene sets startTime, which Update compares with the clock to trigger
            // StartGame.
            StartScene();

            //play role init ranking
            player.ranking = kartRoleList.Count;
            initialized = true;
        }

        public void Finalization()
        {
            for (int i = 0; i < kartRoleList.Count; i++)
            {
                kartRoleList[i].Finalization();
            }

            for (int i = 0; i < sceneNodeList.Count; i++)
            {
                sceneNodeList[i].Finalization();
            }

            initialized = false;
        }

        public void StartScene()
        {
            // For example, at Time.time 10 the race starts automatically at 14.
            startTime = Time.time + DelayStartGame;
        }

        public void StartGame()
        {
            //enable waypoint ai
            for (int i = 0; i < kartRoleList.Count; i++)
            {
                kartRoleList[i].GetComponent<WaypointAIController>().enabled = true;
                // Collision control goes on the motor's physics object, and limit control goes on
                // the kart root.
                Util.GetOrAddComponent<KartCollisionController>(kartRoleList[i].carController.Motor.PhysicsGameObject);
                Util.GetOrAddComponent<KartLimitController>(kartRoleList[i].gameObject);
                kartRoleList[i].GameStart();
            }

            //node control
            for (int i = 0; i < sceneNodeList.Count; i++)
            {
                sceneNodeList[i].GameStart();
            }

            //ui 
            UIMatch.Open();

            //settlement
            SettlementManager.Instance.Execute();

            // Replaces the scheduled start with this frame's time, so finish times count from the
            // real start.
            startTime = Time.time;
            startGame = true;
        }

        void Update()
        {
            // Does nothing before Initiation, so rankings are never computed on a half-built kart
            // list.
            if (!initialized)
                return;

            if (!startGame)
            {
                if (Time.time < startTime)
                    return;
                StartGame();
            }

            // For example, after a refresh at 20.0 the next one runs on the first frame at or
            // after 20.5.
            if (Time.time - rankingLastUpdateTime >= RankingUpdateTime)
            {
                UpdateRanking();
                UpdateHud();
                rankingLastUpdateTime = Time.time;
            }
        }

        public void UpdateRanking()
        {
            SettlementManager.Instance.UpdateRankingList();
        }

        public void UpdateHud()
        {
            for (int i = 0; i < kartRoleList.Count; i++)
            {
                var kartRole = kartRoleList[i];
                var hud = kartRole.headUpDisplay;
                if (hud == null)
                    continue;
                var motor = kartRole.carController;
                // Distance relative to the player, wrapped by circuit length; C# remainder keeps
                // the sign. With a circuit of 1000 and the player at 1000, a kart at 2030 gives 30
                // and a kart at 990 gives -10.
                float dis = (kartRoleList[i].racingDistance - player.racingDistance) % WaypointPathFinding.Instance.circuit.Length;
                // A HUD is shown only from 5 units behind to HudValidDistance ahead, and only if
                // the body renderer is absent or on screen; the player's own HUD gives 0 and
                // passes the distance test.
                hud.SetActive(dis > -5f && dis < HudValidDistance && (motor.BodyRenderer == null || motor.BodyRenderer.isVisible));
            }
        }

        public int GetKartRoleAliveCount()
        {
            // Counts every kart with no death type, including finished ones, unlike
            // GetLastAliveKartRole.
            int cnt = 0;
            for (int i = 0; i < kartRoleList.Count; i++)
            {
                if (kartRoleList[i].deathType == DeathType.None)
                    cnt++;
            }
            return cnt;
        }

        public int GetGoldCount(int star)
        {
            var strengthInfo = player.strengthInfo;
            var levelInfo = Account.Instance.level.GetLevelUserInfo(levelId);
            // Scales the collected gold by the role's percent gold rate and the strength template
            // scale, then truncates; 40 gold, goldRate 25 and scale 1.5 give 40 × 1.25 × 1.5 = 75.
            int goldCount = (int)(player.gotGoldCount * (1f + player.roleUserInfo.goldRate / 100f) * (strengthInfo == null ? 1f : strengthInfo.template.goldScale));
            //加上通關獎勵
            goldCount += GetLevelRewardGoldCount(star);

            return goldCount;
        }

        public int GetLevelRewardGoldCount(int star)
        {
            var levelInfo = Account.Instance.level.GetLevelUserInfo(levelId);
            int goldCount = 0;
            int[] rewards = null;
            switch (star)
            {
                case 1:
                    rewards = levelInfo.template.star1Rewards;
                    break;
                case 2:
                    rewards = levelInfo.template.star2Rewards;
                    break;
                case 3:
                    rewards = levelInfo.template.star3Rewards;
                    break;
            }
            // Only index 1 of the reward array is added as gold; a star count outside 1 to 3, or a
            // shorter array, adds nothing.
            if (rewards != null && rewards.Length > 1)
                goldCount += rewards[1];
            return goldCount;
        }

        public static Vector3 GetFormationPosition(int roleCnt, int posIndex, Transform born)
        {
            // Five or six karts use the three-column formation1, seven or more use formation3, and
            // four or fewer use formation2.
            float[] formation = roleCnt > 4 ? (roleCnt == 5 || roleCnt == 6 ? formation1 : formation3) : formation2;
            int h = posIndex % formation.Length;
            int v = posIndex / formation.Length;
            // Column is posIndex mod column count and row is posIndex divided by it. Odd rows
            // shift right by 3, and odd columns move back an extra 20% of row spacing per row.
            // Example: 5 karts and posIndex 4 give h = 1 and v = 1, a right offset of -3 + 3 = 0,
            // and a forward offset of 1 × (-10 - 2) = -12.
            return born.position + born.right * (formation[h] + (v % 2 == 1 ? 0.5f : 0) * Mathf.Abs(hFormationSpace)) + born.forward * (float)v * (vFormationSpace - (h % 2 == 1 ? 0.2f : 0) * Mathf.Abs(vFormationSpace));
        }

        public IEnumerator LoadKartRoles(int[] npcIds, RoleUserInfo playRoleInfo, CarUserInfo playCarInfo)
        {
            //load resources
            kartRoleList = new List<KartRole>();
            // Each NPC takes four ints: car id, car Upgrade value, role id and role Upgrade value,
            // and the player adds one more kart. Ten ints give 2 NPCs and 3 karts; leftover ints
            // short of a full group are ignored.
            int totalKartCnt = (npcIds != null ? npcIds.Length / 4 : 0) + 1;
            int posIndex = 0;

            if (npcIds != null)
            {
                for (int i = 0; i + 3 < npcIds.Length; i += 4)
                {
                    var carInfo = new CarUserInfo();
                    carInfo.id = npcIds[i];
                    carInfo.Upgrade(npcIds[i + 1]);

                    var roleInfo = new RoleUserInfo();
                    roleInfo.id = npcIds[i + 2];
                    roleInfo.Upgrade(npcIds[i + 3]);

                    yield return StartCoroutine(LoadKartRole(roleInfo, carInfo, false, totalKartCnt, posIndex++));
                }
            }

            {
                var carInfo = playCarInfo;
                var roleInfo = playRoleInfo;
                // The player loads last and so takes the final grid slot, whose index equals the
                // NPC count.
                yield return StartCoroutine(LoadKartRole(roleInfo, carInfo, true, totalKartCnt, posIndex++));
            }
        }

        public IEnumerator LoadKartRole(RoleUserInfo roleInfo, CarUserInfo carInfo, bool isPlayer, int totalKartCnt, int posIndex)
        {
            // The three loads run one after another, and each Asset is read only after its load
            // has finished.
            var carLoadOperation = AssetManager.LoadResourceAsync(carInfo.template.modelPath);
            yield return StartCoroutine(carLoadOperation);

            var roleLoadOperation = AssetManager.LoadResourceAsync(roleInfo.template.modelPath);
            yield return StartCoroutine(roleLoadOperation);

            var roleHeadIconLoadOperation = AssetManager.LoadResourceAsync(roleInfo.template.headIconPath, typeof(Sprite));
            yield return StartCoroutine(roleHeadIconLoadOperation);

            //create game object
            var kartObject = Instantiate(carLoadOperation.Asset as GameObject, GetFormationPosition(totalKartCnt, posIndex, transform), Quaternion.identity);
            // Every kart faces the spawn transform's forward direction, whatever the model's
            // rotation.
            kartObject.transform.forward = transform.forward;

            //Add component to kart
            var kartRole = kartObject.AddComponent<KartRole>();
            kartRole.rider = roleLoadOperation.Asset as GameObject;
            kartRole.headIcon = roleHeadIconLoadOperation.Asset as Sprite;
            kartRole.roleUserInfo = roleInfo;
            kartRole.carUserInfo = carInfo;
            
            if (isPlayer)
            {
                //configure player property
                kartObject.name = "Player";
                var playerController = kartObject.AddComponent<PlayerController>();
                // Both controller kinds are added disabled here; nothing in this method enables
                // them.
                playerController.enabled = false;

                player = kartRole;
                // Points the main camera's KartCamera at the player kart.
                Camera.main.GetComponent<KartCamera>().carObj = player.gameObject;
            }
            else
            {
                //configure ai property
                var npcController = kartObject.AddComponent<NpcController>();
                npcController.enabled = false;
            }

            // Copies the freshly placed transform into the physics motor before the kart joins the
            // list.
            kartObject.GetComponent<KartController>().Motor.SyncTransformFromKart();
            kartRoleList.Add(kartRole);
        }
    }
}
