/*
 * Hit volume that applies a status effect to each kart entering it. It skips the kart that created
 * it and any kart with an active shield. The handler is chosen through triggerNotify, set to
 * NormalTrigger in Awake and replaceable with any of the static handlers, which share one
 * signature.
 */
using UnityEngine;
using System;

namespace Jalledex
{
    public class VertigoTrigger : TimerBehaviour
    {
        public Action<KartRole, KartRole, int, float> triggerNotify;
        public KartRole sourceRole;
        public int hpModify = -100;
        public float circlingTime = 1f;

        protected override void Awake()
        {
            // Because this is set in Awake, another handler must be assigned after Awake runs or
            // it is overwritten.
            triggerNotify = NormalTrigger;
        }

        void OnTriggerEnter(Collider collider)
        {
            var kartRole = collider.GetKartComponent<KartRole>();
            if (kartRole == null || kartRole.shieldStatus > 0 || kartRole == sourceRole)
                return;
            triggerNotify(kartRole, sourceRole, hpModify, circlingTime);
        }

        public static void NormalTrigger(KartRole kartRole, KartRole sourceRole, int hpModify, float circlingTime)
        {
            var circlingEffect = kartRole.gameObject.AddComponent<CirclingEffect>();
            // Spins the kart for circlingTime seconds, then applies hpModify, which defaults to
            // -100, credited to sourceRole.
            circlingEffect.RotateTime = circlingTime;
            kartRole.ModifyHealth(sourceRole, hpModify);
        }

        public static void CirclingTrigger(KartRole kartRole, KartRole sourceRole, int hpModify, float circlingTime)
        {
            // Adds only the spin at its default timing; the damage and time arguments are ignored.
            kartRole.gameObject.AddComponent<CirclingEffect>();
        }

        public static void HitFlyTrigger(KartRole kartRole, KartRole sourceRole, int hpModify, float circlingTime)
        {
            var effect = kartRole.gameObject.GetComponent<HitFlyEffect>();
            // A kart that already has a HitFlyEffect is not hit again until that effect is gone.
            if (effect != null)
                return;
            effect = kartRole.gameObject.AddComponent<HitFlyEffect>();
            effect.enableTimeScale = true;
            effect.hitter = sourceRole;
            effect.Execute();
        }
    }
}
