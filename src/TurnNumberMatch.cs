/*
 * Finish-line trigger for lap races. Each crossing by a kart that has covered at least a tenth of
 * the circuit adds a lap. Reaching turnNumber marks a living kart finished, with a time measured
 * from Scene.startTime. Initiation and Execute are empty, because all work happens in the trigger
 * event. A finish by the player settles the whole race.
 */
using UnityEngine;

namespace Jalledex
{
    [RequireComponent(typeof(Collider))]
    public class TurnNumberMatch : MonoBehaviour, MatchCondition
    {
        public int turnNumber
        {
            get;
            set;
        }
        private int finishCount;
        private int finishFrame;

        public void Initiation()
        {
        }

        public void Execute()
        {
        }

        void OnTriggerEnter(Collider other)
        {
            var kartRole = other.GetKartComponent<KartRole>();
            if (kartRole == null) return;
            // Crossings before a kart has covered 10% of the circuit are ignored, for example
            // under 100 on a 1000-long circuit.
            if (kartRole.turnNumber <= turnNumber && kartRole.racingDistance >= WaypointPathFinding.Instance.circuit.Length * 0.1f)
            {
                kartRole.turnNumber += 1;
                if (!kartRole.completed && kartRole.turnNumber >= turnNumber && kartRole.deathType == DeathType.None)
                {
                    kartRole.completed = true;
                    kartRole.finishedTime = Time.time - Scene.Instance.startTime;
                    // Karts finishing in the same frame get 0.01 s steps so their times differ:
                    // the first gets +0, the second +0.01 and the third +0.02.
                    if (finishFrame == Time.frameCount)
                    {
                        kartRole.finishedTime += finishCount * 0.01f;
                        finishCount++;
                    }
                    else
                    {
                        finishCount = 1;
                        finishFrame = Time.frameCount;
                    }
                    if (kartRole == Scene.Instance.player)
                    {
                        SettlementManager.Instance.Settlement();
                    }
                }
            }
        }
    }
}
