/*
 * Enemy that replays its drop_loop animation on a timer and can spawn a water bullet at a set
 * point. SetupAll starts a repeating timer whose ticks are each shifted by the boot time.
 * OnGenerateWaterBullet builds, places and arms one bullet.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using Sirenix.OdinInspector;
using NORROVIO.AnimationSupport;
using System;

namespace Enemy.Laboratory
{
    public class DropWater : EnemyBase
    {
        [LabelText("起動時間")]
        public float m_BootTime = 1.0f;
        [LabelText("発射間隔")]
        public float m_Interval = 1.0f;
        [LabelText("射出する弾")]
        public CommonBullet m_CommonBullet = null;
        [LabelText("射出位置")]
        public Transform m_GeneratePosition = null;
        protected override void SetupAll()
        {
            base.SetupAll();

            var interval_observer = Observable.Interval(TimeSpan.FromSeconds(m_Interval));
            // Interval fires its first tick after one full period, and Delay shifts every tick.
            // With both set to 1, the loop first plays at 2 s and then every second after that.
            // AddTo ends the timer when this object is destroyed.
            var delay_interval = interval_observer.Delay(TimeSpan.FromSeconds(m_BootTime));

            delay_interval.Subscribe(_ =>
            {
                m_Animator.Play("drop_loop", 0, 0.0f);

            }).AddTo(this.gameObject);
        }

        private IEnumerator Drop()
        {
            yield break;
        }

        private void OnGenerateWaterBullet()
        {
            var bullet = Instantiate(m_CommonBullet);

            var bullet_transform = bullet.transform;

            // Parenting to this enemy's parent makes the bullet a sibling, so the enemy's later
            // movement does not carry it.
            bullet_transform.SetParent(this.transform.parent);

            bullet_transform.position = m_GeneratePosition.position;

            bullet.GetComponentInChildren<Weapon>().SetOwner(GetComponent<WeaponOwner>());

            bullet.Setup();
        }
    }
}
