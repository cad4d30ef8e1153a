/*
 * Decides how a race ends and what it earned. LoadResource builds the level's star conditions and
 * picks the match condition: a lap race, or an elimination race that replaces it. LoadResource
 * must run before Initiation and Execute, which call matchCondition without checks. Settlement is
 * guarded by Scene.endTime, so the first caller fixes the result and later calls return at once.
 * Rankings are written by sorting Scene's shared kart list in place and numbering it from 1.
 */
using System.Collections;
using UnityEngine;
using System;

namespace Jalledex
{
    public class SettlementManager : Singleton<SettlementManager>
    {
        public delegate void OnMatchResultHandler(int levelId, int cupId, bool isSuccess, int star, int gold, int gotGoldCount);
        public OnMatchResultHandler OnMatchResult;
        public Action<bool> OnMatchReturn;
        public StarCondition[] starConditions;
        public MatchCondition matchCondition
        {
            get;
            private set;
        }
        public float totalMileage
        {
            get;
            private set;
        }

        public bool isFinish
        {
            get;
            private set;
        }

        public void LoadResource(LevelTemplate levelTemplate)
        {
            //add turn number match condition
            var turnNumberMatch = GameObject.FindObjectOfType<TurnNumberMatch>();
            // The template holds two entries per star, so six values make three conditions; an odd
            // trailing value is dropped.
            int starLength = levelTemplate.starsCondition.Length / 2;
            starConditions = new StarCondition[starLength];
            for (int i = 0; i < starLength; i++)
            {
                starConditions[i] = levelTemplate.GetStarCondition(i);
            }
            if (levelTemplate.turnNumber > 0)
            {
                turnNumberMatch.turnNumber = levelTemplate.turnNumber;
                matchCondition = turnNumberMatch;
            }
            // A lap count of 0 deactivates the finish-line object, so it counts no laps.
            turnNumberMatch.gameObject.SetActive(levelTemplate.turnNumber > 0);
            //if level have eliminate match condition ,replace matchCondition
            if (levelTemplate.eliminationStartTime > 0)
                matchCondition = new EliminationMatch(levelTemplate.turnNumber, levelTemplate.eliminationStartTime, levelTemplate.eliminationIntervalTime);
            //calculate turn number mileage
            if (levelTemplate.turnNumber > 0)
            {
                // Race length is the circuit distance at the finish trigger plus one circuit
                // length per lap.
                totalMileage = WaypointPathFinding.Instance.CalculateCircuitDistance(turnNumberMatch.transform.position);
                totalMileage += WaypointPathFinding.Instance.circuit.Length * levelTemplate.turnNumber;
            }
        }

        public void Initiation()
        {
            isFinish = false;
            for (int i = 0; i < starConditions.Length; i++)
            {
                starConditions[i].Initiation();
            }
            matchCondition.Initiation();
        }

        public void Execute()
        {
            matchCondition.Execute();
        }

        public bool IsVictory()
        {
            // Victory means only that the first star condition is met.
            return starConditions[0].IsComplete();
        }

        public int CalculateStarNumber()
        {
            int starNumber = 0;
            // Stars are counted in order and counting stops at the first unmet one, so meeting
            // conditions 0 and 2 but not 1 gives one star.
            for (int i = 0; i < starConditions.Length; i++)
            {
                if (!starConditions[i].IsComplete())
                    break;
                starNumber++;
            }
            return starNumber;
        }

        public bool CheckSettlement()
        {
            return Scene.Instance.endTime != 0;
        }

        public void Settlement()
        {
            if (CheckSettlement())
                return;
            // Writing endTime first makes any later call return at the CheckSettlement test.
            Scene.Instance.endTime = Time.time;
            UpdateRankingList();

            // The kart camera is switched off here and switched back on 1.5 seconds later by
            // WaitEnableKartCamera.
            Camera.main.GetComponent<KartCamera>().Enable = false;
            foreach (var kartRole in Scene.Instance.kartRoleList)
            {
                if (kartRole == Scene.Instance.player)
                {
                    var playerController = kartRole.gameObject.GetComponent<PlayerController>();
                    // After the result, the player's kart is forced under AI control and NPCs stop
                    // using items automatically.
                    playerController.forceAIControl = true;
                }
                else
                {
                    var npcController = kartRole.gameObject.GetComponent<NpcController>();
                    npcController.autoUseItem = false;
                }
            }
            //okay , show ranking ui
            UIRankingList.Open();

            isFinish = true;
            //report to sdk
            if (OnMatchResult != null)
            {
                var strengthInfo = Scene.Instance.player.strengthInfo;
                int star = CalculateStarNumber();
                // The reported gold includes the level reward for the star count just computed.
                OnMatchResult(Scene.Instance.levelId, Scene.Instance.cupId, IsVictory(), star, Scene.Instance.GetGoldCount(star), Scene.Instance.player.gotGoldCount);
            }

            Scene.Instance.StartCoroutine(WaitEnableKartCamera());
        }

        IEnumerator WaitEnableKartCamera()
        {
            yield return new WaitForSeconds(1.5f);
            Camera.main.GetComponent<KartCamera>().Enable = true;
        }

        public void UpdateRankingList()
        {
            // Elimination races use a different tie-break for unfinished karts; both comparers put
            // finished karts first.
            if (matchCondition is EliminationMatch)
                Scene.Instance.kartRoleList.Sort(SortEliminationRankingList);
            else
                Scene.Instance.kartRoleList.Sort(SortTurnNumberRankingList);
            for (int i = 0; i < Scene.Instance.kartRoleList.Count; i++)
            {
                // Ranking is list position plus one. Both comparers read the previous ranking to
                // break equal finish times, so it is rewritten after every sort.
                Scene.Instance.kartRoleList[i].ranking = i + 1;
            }
        }

        public static int SortTurnNumberRankingList(KartRole x, KartRole y)
        {
            // Finished karts order by finish time, earliest first; equal times keep the previous
            // ranking order.
            if (x.completed && y.completed)
            {
                if (x.finishedTime == y.finishedTime)
                    return x.ranking.CompareTo(y.ranking);
                return x.finishedTime.CompareTo(y.finishedTime);
            }
            // Otherwise finished karts rank before unfinished ones, alive before dead, and then
            // the larger racingDistance ranks higher.
            if (x.completed && !y.completed)
                return -1;
            else if (!x.completed && y.completed)
                return 1;
            else if (x.deathType == DeathType.None && y.deathType != DeathType.None)
                return -1;
            else if (x.deathType != DeathType.None && y.deathType == DeathType.None)
                return 1;
            else
                return y.racingDistance.CompareTo(x.racingDistance);
        }

        public static int SortEliminationRankingList(KartRole x, KartRole y)
        {
            if (x.completed && y.completed)
            {
                if (x.finishedTime == y.finishedTime)
                    return x.ranking.CompareTo(y.ranking);
                return x.finishedTime.CompareTo(y.finishedTime);
            }
            if (x.completed && !y.completed)
                return -1;
            else if (!x.completed && y.completed)
                return 1;
            else if (x.deathType == DeathType.None && y.deathType != DeathType.None)
                return -1;
            else if (x.deathType != DeathType.None && y.deathType == DeathType.None)
                return 1;
            //都沒完成也沒死
            else
            {
                // If neither kart has a finishedTime they rank by distance; otherwise the larger
                // finishedTime ranks higher, so a kart stamped at 60 ranks above one stamped at
                // 40.
                if (x.finishedTime == 0 && y.finishedTime == 0)
                    return y.racingDistance.CompareTo(x.racingDistance);
                return y.finishedTime.CompareTo(x.finishedTime);
            }
        }
    }
}
