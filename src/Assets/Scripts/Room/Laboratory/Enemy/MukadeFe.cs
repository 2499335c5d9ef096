/*
 * Enemy that stays invisible, silent and non-colliding until the player enters its entry area,
 * then plays an entrance and loops between waiting and attacking. After each random wait it grabs
 * if the player touches the hold-start area, and shoots otherwise; either attack returns to Wait
 * when its animation ends. A grab becomes a hold only if the hold trigger, switched by
 * MukadeHoldCollisionStart and End, touches the player during HoldAttack. Update turns it toward
 * the player while waiting, and MukadeShoot spawns a bullet aimed through
 * CommonUtillity.SearchDegVector.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using UniRx;
using UniRx.Triggers;
using NORROVIO.AnimationSupport.Function;

namespace Enemy.Laboratory
{

    public class MukadeFe : EnemyBase
    {
        [BoxGroup("アニメーション")]
        [LabelText("待機")]
        public string m_StateNameWait = "wait";
        [BoxGroup("アニメーション")]
        [LabelText("入場")]
        public string m_StateNameIn = "in";
        [BoxGroup("アニメーション")]
        [LabelText("ムカデ弾射出")]
        public string m_StateNameShoot = "shoot";
        [BoxGroup("アニメーション")]
        [LabelText("拘束開始")]
        public string m_StateNameHold = "hold";

        [LabelText("体")]
        public Collider2D m_Body;
        [BoxGroup("登場", showLabel: false)]
        [LabelText("登場判定")]
        public Collider2D m_InArea;

        [BoxGroup("待機",showLabel:false)]
        [LabelText("待機する時間(初回)"),MinMaxSlider(0.0f, 5.0f, true)]
        public Vector2 m_WaitTimeRangeFirst;
        [BoxGroup("待機", showLabel: false)]
        [LabelText("待機する時間(通常)")]
        [MinMaxSlider(0.0f, 5.0f, true)]
        public Vector2 m_WaitTimeRange;
        [BoxGroup("待機", showLabel: false)]
        [LabelText("向きが違うとどれくらいで反応するか")]
        public float m_TurnTime = 0.5f;

        [BoxGroup("拘束",showLabel:false)]
        [LabelText("攻撃開始判定")]
        public Collider2D m_HoldStartArea;
        [BoxGroup("拘束",showLabel:false)]
        [LabelText("拘束判定")]
        public Collider2D m_HoldArea;
        [BoxGroup("拘束",showLabel:false)]
        [LabelText("拘束パラメータ")]
        public HoldData m_HoldData;

        [BoxGroup("射出", showLabel: false)]
        [LabelText("射出する弾")]
        public CommonBullet m_CommonBullet;
        [BoxGroup("射出", showLabel: false)]
        [LabelText("射出口")]
        public Transform m_OutPosition;
        [BoxGroup("射出", showLabel: false)]
        [LabelText("発射力")]
        public float m_ShootMag = 1.5f;
        [BoxGroup("射出", showLabel: false)]
        [LabelText("角度検索許容値")]
        public float m_ShootAllowDist = 0.3f;
        /// <summary>
        /// Turns on the distance-scaled shot power below. It is used only while the player touches
        /// m_Collider2DUseDetail.
        /// </summary>
        [BoxGroup("射出", showLabel: false)]
        [LabelText("調整パラメータ")]
        public bool m_UseDetailParameter = false;
        [BoxGroup("射出", showLabel: false)]
        [ShowIf("m_UseDetailParameter")]
        [LabelText("起動判定")]
        public Collider2D m_Collider2DUseDetail;
        [BoxGroup("射出", showLabel: false)]
        [ShowIf("m_UseDetailParameter")]
        [LabelText("この距離以上で開始")]
        public float m_StartDistance;
        [BoxGroup("射出", showLabel: false)]
        [ShowIf("m_UseDetailParameter")]
        [LabelText("係数")]
        public float m_AddRate;
        [BoxGroup("射出", showLabel: false)]
        [ShowIf("m_UseDetailParameter")]
        [LabelText("専用発射力")]
        public float m_ShootMagUseDetail = 3.2f;
        [BoxGroup("射出", showLabel: false)]
        [ShowIf("m_UseDetailParameter")]
        [LabelText("最大")]
        public float m_MaxMag = 6.0f;


        [BoxGroup("射出", showLabel: false)]
        [ShowIf("m_UseDetailParameter")]
        [LabelText("現在発射力")]
        [ShowInInspector]
        float CurrentMag { get; set; }

        [BoxGroup("射出", showLabel: false)]
        [ShowIf("m_UseDetailParameter")]
        [LabelText("発射時プレイヤー距離")]
        [ShowInInspector]
        float PlayerDistance { get; set; }       

        /// <summary>
        /// 初回待機かどうか(多めに待つ)
        /// </summary>
        bool m_IsFirstWait = false;
        /// <summary>
        /// 向きを反転する余地
        /// </summary>
        float m_TurnTimer = 0.0f;

        SpriteRenderer m_Renderer = null;

        AnimPlaySound m_AnimPlaySound;

        State m_State = State.Hide;

        private enum State
        {
            Hide,
            In,
            Wait,
            Shoot,
            HoldAttack,
            Hold,
            Dead,
        }

        /// <summary>
        /// Stops the current state's coroutine and disables the hold area, then starts the new one;
        /// Dead starts nothing. m_State is assigned after StartCoroutine, which runs the coroutine
        /// up to its first yield at once. That first part therefore still sees the old state.
        /// </summary>
        private void _SetState(State inState)
        {
            StopAllCoroutines();
            ResetAll();

            switch (inState)
            {
                case State.Hide:
                    StartCoroutine(_Hide());
                    break;
                case State.In:
                    StartCoroutine(_In());
                    break;
                case State.Wait:
                    StartCoroutine(_Wait());
                    break;
                case State.Shoot:
                    StartCoroutine(_Shoot());
                    break;
                case State.HoldAttack:
                    StartCoroutine(_HoldAttack());
                    break;
                case State.Hold:
                    StartCoroutine(_Hold());
                    break;
            }

            m_State = inState;
        }


        IEnumerator _Hide()
        {
            yield break;
        }

        /// <summary>
        /// Undoes what Awake hid: sound and renderer come back now, and the body collider only
        /// after the entrance has played through.
        /// </summary>
        IEnumerator _In()
        {
            m_AnimPlaySound.IsNoPlay = false;

            m_Animator.Play(m_StateNameIn, 0, 0.0f);

            m_Renderer.enabled = true;

            // Waits a frame so the state info reflects the clip just played, then waits until it
            // has played once fully.
            yield return null;

            yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

            //初回
            m_IsFirstWait = true;

            m_Body.enabled = true;

            _SetState(State.Wait);
        }

        IEnumerator _Wait()
        {
            m_TurnTimer = m_TurnTime;

            m_Animator.Play(m_StateNameWait, 0, 0.0f);

            var sec = m_IsFirstWait ? Random.Range(m_WaitTimeRangeFirst.x, m_WaitTimeRangeFirst.y) : Random.Range(m_WaitTimeRange.x, m_WaitTimeRange.y);
            m_IsFirstWait = false;

            yield return new WaitForSeconds(sec);

            //プレイヤーが攻撃範囲内にいたらそちらを優先する
            if (m_HoldStartArea.IsTouching(m_PlayerBody))
            {
                _SetState(State.HoldAttack);
            }
            else
            {
                _SetState(State.Shoot);
            }
        }

        IEnumerator _Shoot()
        {
            //プレイヤーを向いてから撃つ
            m_DirectionHandler.TurnToTarget( m_PlayerBody.transform.position);

            m_Animator.Play(m_StateNameShoot, 0, 0.0f);

            yield return null;

            yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

            _SetState(State.Wait);
        }

        IEnumerator _HoldAttack()
        {
            // The hold trigger is enabled only between the animation's MukadeHoldCollisionStart
            // and End calls. If it never touches the player, the state returns to Wait when the
            // clip ends.
            m_Animator.Play(m_StateNameHold, 0, 0.0f);

            yield return null;

            yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

            _SetState(State.Wait);
        }

        IEnumerator _Hold()
        {
            yield return StartCoroutine(CommonHold(m_HoldData));

            //死亡したら何もしない
            if (m_PlayerDeadAction.isDied)
            {
                yield break;
            }

            _SetState(State.Wait);
        }

        /// <summary>
        /// Called on every state change, so the hold trigger never stays on after its state is cut
        /// short.
        /// </summary>
        void ResetAll()
        {
            m_HoldArea.enabled = false;
        }

        protected override void SetupAll()
        {
            // The entry trigger reacts only while in Hide, so the entrance starts only from the
            // hidden state.
            m_InArea.OnTriggerStay2DAsObservable().Where(col => col.gameObject.layer == PLAYER_LAYER)
                .Where(_ => m_State == State.Hide)
                .Subscribe(_ =>
            {
                _SetState(State.In);
            }).AddTo(this.gameObject);


            _SetState(State.Hide);

            // Turns a grab into a hold only during HoldAttack, while the player is neither bound
            // nor dead. The switch stops the HoldAttack coroutine.
            m_HoldArea.OnTriggerStay2DAsObservable().Where(col => col.gameObject.layer == PLAYER_LAYER)
                .Where(_ => m_PlayerControler.isBinded == false && m_PlayerDeadAction.isDied == false)
                .Where(_ => m_State == State.HoldAttack)
                .Subscribe(_ =>
                {
                    _SetState(State.Hold);
                }).AddTo(this.gameObject);
        }

        public override void Awake()
        {
            base.Awake();

            m_AnimPlaySound = GetComponent<AnimPlaySound>();
            // Starts hidden: sound muted, sprite hidden and body collider off until _In restores
            // them.
            m_AnimPlaySound.IsNoPlay = true;

            m_Renderer = GetComponent<SpriteRenderer>();
            m_Renderer.enabled = false;

            m_Body.enabled = false;
        }

        public override void Update()
        {
            base.Update();

            // With m_TurnTime 0.5, the timer refills on every frame the facing check passes and
            // drains otherwise. The player must therefore stay behind it for 0.5 s straight before
            // it turns. The timer is also refilled when each wait begins.
            if(m_State == State.Wait)
            {
                var player_position = m_PlayerBody.transform.position;

                //ターン済みならタイマー制なのでタイマー更新
                if (m_DirectionHandler.IsAlreadyTurnTarget(player_position))
                {
                    m_TurnTimer = m_TurnTime;
                }
                else
                {
                    //向きが変わっていないならカウント
                    m_TurnTimer -= Time.deltaTime;
                }


                if (m_TurnTimer <= 0.0f)
                {
                    m_DirectionHandler.TurnToTarget(m_PlayerBody.transform.position);
                }
            }
        }

        void MukadeShoot()
        {
            // Faces the player again at fire time; the bullet then copies this facing through
            // SameDirection.
            m_DirectionHandler.TurnToTarget(m_PlayerBody.transform.position);

            var mukade_bullet = Instantiate(m_CommonBullet);

            var mukade_bullet_transform = mukade_bullet.transform;

            mukade_bullet_transform.SetParent(this.transform.parent);

            mukade_bullet_transform.position = m_OutPosition.position;

            mukade_bullet.GetComponentInChildren<Weapon>().SetOwner(GetComponent<WeaponOwner>());

            mukade_bullet.Setup();

            mukade_bullet.GetComponent<DirectionHandler>().SameDirection(m_DirectionHandler);

            //射線
            var vector = (Vector2)(m_PlayerBody.transform.position - m_OutPosition.position);

            //角度探索式における重力
            var gravity = mukade_bullet.GetComponent<Rigidbody2D>().gravityScale * Physics.gravity.y;

            //デフォルトの発射力
            var mag = m_ShootMag;

            //調整パラメータオンかつ指定された判定の中にいるなら
            if(m_UseDetailParameter && m_Collider2DUseDetail != null && m_Collider2DUseDetail.IsTouching(m_PlayerBody))
            {
                mag = m_ShootMagUseDetail;

                //プレイヤーとの距離で更に調整
                var vector_magnitude = vector.magnitude;

                //プレイヤーとの距離保存
                PlayerDistance = vector_magnitude;

                // Example: detail power 3.2, start distance 4, rate 0.5 and a player 6 away give
                // 3.2 + 2 × 0.5 = 4.2. At 12 away, 7.2 is capped to m_MaxMag 6. Below the start
                // distance the detail power is used unchanged.
                if (vector_magnitude > m_StartDistance)
                {
                    mag = Mathf.Min(m_MaxMag,mag + ((vector_magnitude - m_StartDistance) * m_AddRate));
                }
            }

            CurrentMag = mag;
            
            //角度検索での計算
            mukade_bullet.GetComponent<Rigidbody2D>().velocity = CommonUtillity.SearchDegVector(mag, 90.0f, 0.0f, vector, gravity, 2.5f, true, m_ShootAllowDist);
        }

        void MukadeHoldCollisionStart()
        {
            m_HoldArea.enabled = true;
        }

        void MukadeHoldCollisionEnd()
        {
            m_HoldArea.enabled = false;
        }
    }
}
