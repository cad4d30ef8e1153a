using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

namespace Jalledex.Skills
{
    /// <summary>
    /// Fires one missile at the nearest racer, then chains to the next one in the sorted list after
    /// each hit.
    /// </summary>
    public class Snake : Skill
    {
        private static GameObject firePrefab, hitPrefab, waringPrefab;
        private GameObject roundPrefab;

        public override System.Collections.IEnumerator LoadResource()
        {
            var loadHandler = AssetManager.LoadResourceAsync("Skill/dashejing/Dashejing_duanbei.preab");
            yield return Scene.Instance.StartCoroutine(loadHandler);
            var loadHandler22 = AssetManager.LoadResourceAsync("Skill/dashejing/Dashejing_zhadan.preab");
            yield return Scene.Instance.StartCoroutine(loadHandler22);
            var loadHandler2 = AssetManager.LoadResourceAsync("Skill/dashejing/Dashejing_shangdan.preab");
            yield return Scene.Instance.StartCoroutine(loadHandler2);

            var loadHandler3 = AssetManager.LoadResourceAsync("Skill/dashejing/dashejinghudun.preab");
            yield return Scene.Instance.StartCoroutine(loadHandler3);

            firePrefab = loadHandler.Asset as GameObject;
            hitPrefab = loadHandler22.Asset as GameObject;
            waringPrefab = loadHandler2.Asset as GameObject;

            roundPrefab = loadHandler3.Asset as GameObject;
        }

        List<KartRole> kartRoleList = new List<KartRole>();
        public override void Begin()
        {
            base.Begin();

            kartRoleList.Clear();
            processIndex = 0;
            // 1. 收集玩家前方的玩家
            for (int i = Scene.Instance.kartRoleList.Count - 1; i >= 0; i--)
            {
                var kart = Scene.Instance.kartRoleList[i];
                if (kart == kartRole) { continue; }
                if (kart.finishedTime != 0 || kart.shieldStatus > 0) { continue; }
                kartRoleList.Add(kart);
            }

            // Sorted nearest first.
            kartRoleList.Sort((x, y) =>
            {
                // 这里没有判断谁在前瞻点之前,之后; 目前前瞻点在玩家前面500左右
                var xDis = MissileEffect.CircuitDistance(x.racingDistance, this.kartRole.racingDistance);
                var yDis = MissileEffect.CircuitDistance(y.racingDistance, this.kartRole.racingDistance);
                return xDis.CompareTo(yDis);
            });

            // 2. 发射炮弹
            if (kartRoleList.Count > 0)
                Scene.Instance.StartCoroutine(PrepareEmission(kartRoleList[0], 1f));

            // 3. 双手护盾
            var finders = new Transform[] {
                Util.GetChildRecursion( kartRole.rider.transform, "Bip01 L Finger1"),
                Util.GetChildRecursion( kartRole.rider.transform, "Bip01 R Finger1"),
            };
            for (int i = 0; i < finders.Length; i++)
            {
                GameObject warnningEffect = GameObject.Instantiate(waringPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                warnningEffect.transform.SetParent(finders[i], false);
                warnningEffect.AddComponent<AutoDestroyEffect>();
            }

            CreateVertigoTrigger(roundPrefab);
        }

        private IEnumerator PrepareEmission(KartRole target, float prepareTime)
        {
            yield return new WaitForSeconds(prepareTime);
            EmissionMissile(target);
        }

        private void EmissionMissile(KartRole target)
        {
            var obj = GameObject.Instantiate(firePrefab, Vector3.zero, Quaternion.identity) as GameObject;
            obj.transform.position = kartRole.gameObject.transform.position + new Vector3(0, 2, 0);
            var trail = Util.GetOrAddComponent<SnakeMissile>(obj);
            trail.sourceRole = kartRole;

            Vector3 dir;
            // 朝向目标
            dir = target.transform.position - this.kartRole.transform.position;
            // Horizontal direction only, scaled to length 200.
            dir.y = 0;
            dir = dir.normalized;
            dir *= 200;

            trail.Execute(target, dir, OnMissileCallback);
        }

        private void OnMissileCallback(KartRole kartRole)
        {
            var lastMissile = true;
            foreach (var kart in this.kartRoleList)
            {
                // Another racer level with or ahead of the one just hit, within triggerDistance,
                // keeps the chain going.
                if (kart != kartRole && kart.racingDistance >= kartRole.racingDistance && kartRole.racingDistance + skillUserInfo.missileAddiction.triggerDistance >= kart.racingDistance)
                {
                    lastMissile = false;
                    break;
                }
            }

            if (lastMissile == false && processIndex + 1 < kartRoleList.Count)
            {
                Scene.Instance.StartCoroutine(PrepareEmission(kartRoleList[++processIndex], 0));
            }
        }

        int processIndex = 0;
    }
}
