/*
 * Runs a timed elimination race as a coroutine. After startTime seconds it shows the countdown UI,
 * then once per interval it knocks out the worst-placed kart that is still alive and unfinished.
 * The loop ends when the race has settled or no more than one kart remains alive. Execute starts
 * the coroutine on Scene. EliminationCountdown is invoked without a null check, so it must be
 * assigned before the first interval.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Jalledex
{
    public class EliminationMatch : MatchCondition
    {
        public int turnNumber
        {
            get;
            private set;
        }
        public float startTime;
        public float intervalTime;
        public Action<float> EliminationCountdown;

        public EliminationMatch(int turnNumber, float startTime, float intervalTime)
        {
            this.turnNumber = turnNumber;
            this.startTime = startTime;
            this.intervalTime = intervalTime;
        }

        public void Initiation()
        {
        }

        public void Execute()
        {
            Scene.Instance.StartCoroutine(Update());
        }

        public IEnumerator Update()
        {
            yield return new WaitForSeconds(startTime);
            UIMatch.Instance.ShowEliminationCountdown();

            do
            {
                EliminationCountdown(intervalTime);
                yield return new WaitForSeconds(intervalTime);
                // Stops without settling again if the race settled during the wait, for example
                // when the player finished.
                if (SettlementManager.Instance.CheckSettlement())
                    yield break;
                var kartRole = GetLastAliveKartRole(Scene.Instance.kartRoleList);
                if(kartRole != null)
                    kartRole.Elimination();
                else if(kartRole == null)
                    SettlementManager.Instance.Settlement();
            } while (Scene.Instance.GetKartRoleAliveCount() > 1);
            SettlementManager.Instance.Settlement();
        }

        public KartRole GetLastAliveKartRole(List<KartRole> list)
        {
            // Scans from the back because UpdateRankingList keeps the list sorted by ranking, so
            // the last match is the worst-placed kart still racing.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (list[i].deathType == DeathType.None && !list[i].completed)
                {
                    return list[i];
                }
            }
            return null;
        }
    }
}
