/*
 * Drives one boss arm as a small state machine: it follows the player sideways within a range
 * around an anchor, draws a weighted random attack, plays that attack's ready and strike
 * animations, and can hide, reappear or die on command. Awake creates a MoveRoot, puts the arm
 * under it, and subscribes to the two weak points and to the string events "on", "off",
 * "OnInvincible" and "OffInvincible", which switch attack colliders, weak-point colliders and the
 * obstacle. A parent calls Setup, then StartFirstAttack, and later StopAttack and
 * StartSecondAttack. Update works out death each frame and drives the Move state, while every
 * other state runs as a coroutine that _SetState stops before it enters the next state.
 */
using System;
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;
using Random = UnityEngine.Random;
#pragma warning disable 1591

namespace Enemy.Farm
{
	public class BigPigArm : MonoBehaviour
	{
		[Sirenix.OdinInspector.LabelText("フェード時間")]
		public float m_FadeTime = 1f;

		/// <summary>
		/// Per-phase tuning. StartFirstAttack or StartSecondAttack copies one instance into
		/// m_CurrentAttack, and Move and ExtractAttack read from it.
		/// </summary>
		[Serializable]
		public class Data
		{
			/// <summary>
			/// x is the lower and y the upper bound in seconds, passed to the float Random.Range
			/// each time Move is entered.
			/// </summary>
			[Sirenix.OdinInspector.LabelText("待機時間")]
			[Sirenix.OdinInspector.MinMaxSlider(0, 5, true)]
			public Vector2 m_WaitTime = default;

			/// <summary>
			/// When true, ExtractAttack leaves the attack drawn last out of both the total and the
			/// walk.
			/// </summary>
			[Sirenix.OdinInspector.LabelText("ひとつ前と同じ攻撃はしない")]
			public bool m_IgnorePrevAttack = false;

			/// <summary>
			/// Weights are relative, not percentages: with 1, 1 and 2 the cleaver gets half of the
			/// draws.
			/// </summary>
			[Sirenix.OdinInspector.LabelText("叩きつけ重み")]
			public int m_StompRate = 1;

			[Sirenix.OdinInspector.LabelText("連続叩きつけ重み")]
			public int m_StompBarrageRate = 1;

			[Sirenix.OdinInspector.LabelText("払い重み")]
			public int m_CleaverBarrageRate = 1;
		}

		/// <summary>状態</summary>
		private enum State
		{
			/// <summary>(必要無いけど親から制御したいので用意)なにもしない</summary>
			Idle,

			/// <summary>死亡</summary>
			Dead,

			/// <summary>移動</summary>
			Move,

			/// <summary>単発叩きつけ</summary>
			Stomp,

			/// <summary>連続叩きつけ</summary>
			StompBarrage,

			/// <summary>払い</summary>
			Cleaver,

			/// <summary>攻撃停止</summary>
			StopAttack,

			/// <summary>第2回戦の開始</summary>
			StartSecondAttack,
		}

		/// <summary>
		/// Update writes this every frame from both weak points, and the Awake subscription turns
		/// the first true into the Dead state; OnDead exposes the same stream.
		/// </summary>
		private readonly ReactiveProperty<bool> m_IsDead = new ReactiveProperty<bool>();
		public bool IsDead { get { return m_IsDead.Value; } }
		public IObservable<bool> OnDead { get { return m_IsDead; } }


		[Space]

		[Sirenix.OdinInspector.LabelText("腕アニメータ親")]
		public Animator m_AnimatorParent = null;

		[Sirenix.OdinInspector.LabelText("腕アニメータ子供")]
		public Animator m_Animator = null;

		[Sirenix.OdinInspector.BoxGroup("アニメーション名(子供)")]
		[Sirenix.OdinInspector.LabelText("待機")]
		public string m_WaitStateName = null;

		[Sirenix.OdinInspector.BoxGroup("アニメーション名(子供)")]
		[Sirenix.OdinInspector.LabelText("叩きつけ準備")]
		public string m_StompReadyStateName = null;

		[Sirenix.OdinInspector.BoxGroup("アニメーション名(子供)")]
		[Sirenix.OdinInspector.LabelText("単発叩きつけ")]
		public string m_StompStateName = null;

		[Sirenix.OdinInspector.BoxGroup("アニメーション名(子供)")]
		[Sirenix.OdinInspector.LabelText("連続叩きつけ")]
		public string m_StompBarrageStateName = null;

		[Sirenix.OdinInspector.BoxGroup("アニメーション名(子供)")]
		[Sirenix.OdinInspector.LabelText("払い準備")]
		public string m_CleaverReadyStateName = null;

		[Sirenix.OdinInspector.BoxGroup("アニメーション名(子供)")]
		[Sirenix.OdinInspector.LabelText("払い")]
		public string m_CleaverStateName = null;

		[Sirenix.OdinInspector.BoxGroup("アニメーション名(親)")]
		[Sirenix.OdinInspector.LabelText("死亡")]
		public string m_DeadStateName = null;

		[Sirenix.OdinInspector.BoxGroup("アニメーション名(親)")]
		[Sirenix.OdinInspector.LabelText("隠れる")]
		public string m_HideStateName = null;

		[Sirenix.OdinInspector.BoxGroup("アニメーション名(親)")]
		[Sirenix.OdinInspector.LabelText("現れる")]
		public string m_AppearStateName = null;

		[Sirenix.OdinInspector.LabelText("弱点1")]
		public DeadAction m_WeekPointDeadAction01 = null;
		[Sirenix.OdinInspector.LabelText("弱点2")]
		public DeadAction m_WeekPointDeadAction02 = null;

		[Sirenix.OdinInspector.BoxGroup("移動関係")]
		[Sirenix.OdinInspector.LabelText("座標起点")]
		public Transform m_MoveAnchorTransform = null;
		/// <summary>
		/// Cached in Awake; the movement range and the return point are both measured from this x.
		/// Outside play mode the gizmo code refreshes it.
		/// </summary>
		private Vector3 m_MoveAnchorPosition = default;

		/// <summary>
		/// Created in Awake and made the arm's parent, so movement moves this root and the arm
		/// follows.
		/// </summary>
		[Sirenix.OdinInspector.LabelText("移動起点")]
		Transform m_MoveRoot = null;

		/// <summary>
		/// Each frame the root moves deltaTime / this of the remaining gap: 0.5 at 60 fps covers
		/// about 3.3% per frame. A value of zero gives an instant snap.
		/// </summary>
		[Sirenix.OdinInspector.BoxGroup("移動関係")]
		[Sirenix.OdinInspector.LabelText("この秒数あれば近づける (毎フレーム評価)")]
		[Range(0f, 2f)]
		public float m_DeltaLerpTime = 1f;

		/// <summary>
		/// Negated and scaled by lossyScale.x, while the inner range is scaled but not negated; min
		/// and max of the two make the range valid for either sign. Outer 2, inner 1, scale 1 gives
		/// anchor −2 to anchor +1.
		/// </summary>
		[Sirenix.OdinInspector.BoxGroup("移動関係")]
		[Sirenix.OdinInspector.LabelText("外方向移動範囲")]
		[Range(-3, 5)]
		public float m_OuterMoveAreaX = 0;

		[Sirenix.OdinInspector.BoxGroup("移動関係")]
		[Sirenix.OdinInspector.LabelText("中方向移動範囲")]
		[Range(0, 5)]
		public float m_InnerMoveAreaX = 0;

		/// <summary>
		/// Replaces only the outer range, and only while the drawn attack is StompBarrage.
		/// </summary>
		[Sirenix.OdinInspector.BoxGroup("移動関係(連続)")]
		[Sirenix.OdinInspector.LabelText("外方向移動範囲")]
		[Range(0, 5)]
		public float m_OuterMoveBarrageAreaX = 0;

		/// <summary>
		/// Added to the player's x, times scale, before clamping; the gizmo subtracts it instead.
		/// </summary>
		[Sirenix.OdinInspector.BoxGroup("移動関係")]
		[Sirenix.OdinInspector.LabelText("オフセットX")]
		[Range(-5, 5)]
		public float m_OffsetX = 0;

		[Sirenix.OdinInspector.BoxGroup("コリジョン")]
		[Sirenix.OdinInspector.LabelText("単発叩きつけ")]
		public Collider2D m_StompAttackCollision = null;

		[Sirenix.OdinInspector.BoxGroup("コリジョン")]
		[Sirenix.OdinInspector.LabelText("連続叩きつけ")]
		public Collider2D m_StompBarrageAttackCollision = null;

		[Sirenix.OdinInspector.BoxGroup("コリジョン")]
		[Sirenix.OdinInspector.LabelText("払い")]
		public Collider2D m_CleaverAttackCollision = null;

		[Sirenix.OdinInspector.BoxGroup("コリジョン")]
		[Sirenix.OdinInspector.LabelText("障害物")]
		public GameObject m_CollisionObject = null;

		[Space]
		// 弱点
		DamagedAction m_WeekPointDamage01 = null;
		DamagedAction m_WeekPointDamage02 = null;
		// 弱点コリジョン
		Collider2D m_WeekPointCollider2D01 = null;
		Collider2D m_WeekPointCollider2D02 = null;

		// 敵の最初の行動の値
		[Sirenix.OdinInspector.LabelText("1回目")]
		public Data m_FirstAttack = default;

		// 敵の2番目の行動の値
		[Sirenix.OdinInspector.LabelText("2回目")]
		public Data m_SecondAttack = default;

		// 敵の行動の値
		private Data m_CurrentAttack = default;


		// 状態
		private State m_State = default;
		/// <summary>
		/// Set when Move is entered, and read again by ExtractAttack as the previous attack before
		/// it is replaced. It starts as Idle, so the first draw excludes nothing.
		/// </summary>
		private State m_AttackState = default;
		// 敵の行動時間
		private float m_AttackTimer = default;

		/// <summary>
		/// Assigned only in Setup; UpdateMoveState dereferences it, so Setup must run before Move
		/// is entered.
		/// </summary>
		private PlayerControler m_PlayerController = null;

		public void Awake()
		{
			// The state guard keeps a second true from restarting the death coroutine.
			m_IsDead.Where(isDead => isDead)
				.Where(_ => m_State != State.Dead)
				.Subscribe(_ => _SetState(State.Dead))
				.AddTo(this.gameObject);

			// Must be read before the root is placed and the arm is reparented below.
			m_MoveAnchorPosition = m_MoveAnchorTransform.position;


			// The root is placed at the anchor under the arm's old parent, and then the arm is
			// moved under it. Setting Transform.parent keeps world position, so the arm does not
			// jump.
			m_MoveRoot = new GameObject("MoveRoot").transform;

			m_WeekPointDamage01 = m_WeekPointDeadAction01.GetComponent<DamagedAction>();
			m_WeekPointDamage02 = m_WeekPointDeadAction02.GetComponent<DamagedAction>();
			m_WeekPointCollider2D01 = m_WeekPointDamage01.GetComponentInChildren<Collider2D>();
			m_WeekPointCollider2D02 = m_WeekPointDamage02.GetComponentInChildren<Collider2D>();

			this.m_WeekPointDeadAction01.isDiedUxProp
				.Where(isDead => isDead)
				.Subscribe(_ =>
				{
					this.m_WeekPointCollider2D01.enabled = false;
				})
				.AddTo(this.gameObject);

			this.m_WeekPointDeadAction02.isDiedUxProp
				.Where(isDead => isDead)
				.Subscribe(_ =>
				{
					this.m_WeekPointCollider2D02.enabled = false;
				})
				.AddTo(this.gameObject);

			Transform thisParent = this.transform;

			this.m_MoveRoot.parent = thisParent.parent;
			this.m_MoveRoot.position = this.m_MoveAnchorPosition;

			thisParent.parent = this.m_MoveRoot;


			// Enables only the collider of the attack now playing; in any other state the event
			// has no effect.
			this.m_Animator.GetComponent<VariousAnimEvent>().vaeStringFuncProp
				.Where(label => label == "on")
				.Subscribe(_ =>
				{
					switch (m_State)
					{
						case State.Stomp:
							this.m_StompAttackCollision.enabled = true;
							break;
						case State.StompBarrage:
							this.m_StompBarrageAttackCollision.enabled = true;
							break;
						case State.Cleaver:
							this.m_CleaverAttackCollision.enabled = true;
							break;
					}
				}).AddTo(this.gameObject);

			// 弱点部分を少し無敵にする。
			this.m_Animator.GetComponent<VariousAnimEvent>().vaeStringFuncProp
				.Where(label => label == "OnInvincible")
				.Subscribe(_ =>
				{
					this.SetWeekPointEnable(false);
					this.m_CollisionObject.SetActive(false);
				}).AddTo(this.gameObject);

			// Restores the weak points and the obstacle; weak points that are already dead stay
			// off.
			this.m_Animator.GetComponent<VariousAnimEvent>().vaeStringFuncProp
				.Where(label => label == "OffInvincible")
				.Subscribe(_ =>
				{
					this.SetWeekPointEnable(true);
					this.m_CollisionObject.SetActive(true);
				}).AddTo(this.gameObject);


			this.m_Animator.GetComponent<VariousAnimEvent>().vaeStringFuncProp
				.Where(label => label == "off")
				.Subscribe(_ =>
				{
					this.OffAllAttackCollision();
				}).AddTo(this.gameObject);

			// The child animator drives the arm until a hide, appear or death animation turns the
			// parent on.
			this.m_AnimatorParent.enabled = false;

			// Idle starts nothing, but the call still resets colliders and stops coroutines.
			this._SetState(State.Idle);
		}

		public void Setup()
		{
			// シーンを読み込むごとに取得する必要がある。
			m_PlayerController =
				GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControler>();

		}

		private  void Update()
		{
			// Recomputed whatever the state, so death begins on the first frame both weak points
			// report dead, even mid-attack.
			this.m_IsDead.Value = this.m_WeekPointDeadAction01.isDied && this.m_WeekPointDeadAction02.isDied;

			switch (this.m_State)
			{
				case State.Move:
					this.UpdateMoveState();
					break;
			}
		}

		private void _SetState(State inState)
		{
			// Stopping first keeps an older attack coroutine from later calling _SetState(Move)
			// over the new state.
			this.StopAllCoroutines();

			this.OffAllAttackCollision();

			this.m_State = inState;

			switch (inState)
			{
				case State.Dead:
					this.StartCoroutine(this._Dead());
					break;

				case State.Move:
					this.m_Animator.Play(this.m_WaitStateName, 0, 0);
					// ExtractAttack must run before m_AttackState is overwritten. It also needs
					// m_CurrentAttack, which is set by StartFirstAttack or StartSecondAttack.
					m_AttackState = this.ExtractAttack();
					m_AttackTimer = Random.Range(this.m_CurrentAttack.m_WaitTime.x, this.m_CurrentAttack.m_WaitTime.y);
					break;

				case State.Stomp:
					this.StartCoroutine(this._Stomp());
					break;

				case State.StompBarrage:
					this.StartCoroutine(this._StompBarrage());
					break;

				case State.Cleaver:
					this.StartCoroutine(this._Cleaver());
					break;

				case State.StopAttack:
					this.StartCoroutine(this._StopAttack());
					break;

				case State.StartSecondAttack:
					this.StartCoroutine(this._StartSecondAttack());
					break;

			}
		}

		/// <summary>
		/// Also makes the obstacle and live weak points active again, so any state change ends an
		/// invincible window.
		/// </summary>
		private void OffAllAttackCollision()
		{
			this.m_StompAttackCollision.enabled = false;
			this.m_StompBarrageAttackCollision.enabled = false;
			this.m_CleaverAttackCollision.enabled = false;
			this.m_CollisionObject.SetActive(true);
			this.SetWeekPointEnable(true);
		}

		/// <summary>単発叩きつけ</summary>
		private IEnumerator _Stomp()
		{
			// アニメーションを再生

			this.m_Animator.Play(this.m_StompReadyStateName, 0, 0);

			// One frame is skipped so the state info reflects the newly played clip. Otherwise a
			// finished earlier clip, with normalizedTime ≥ 1, could end the wait at once.
			yield return null;
			yield return new WaitWhile(() => this.m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);

			this.m_Animator.Play(this.m_StompStateName, 0, 0);

			yield return null;
			yield return new WaitWhile(() => this.m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);


			// Back to Move, which draws the next attack and a new wait time.
			this._SetState(State.Move);
		}

		/// <summary>連続叩きつけ</summary>
		private IEnumerator _StompBarrage()
		{
			this.m_Animator.Play(this.m_StompReadyStateName, 0, 0);

			yield return null;
			yield return new WaitWhile(() => this.m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);

			this.m_Animator.Play(this.m_StompBarrageStateName, 0, 0);

			yield return null;
			yield return new WaitWhile(() => this.m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);


			this._SetState(State.Move);
		}

		/// <summary>払い</summary>
		private IEnumerator _Cleaver()
		{
			this.m_Animator.Play(this.m_CleaverReadyStateName, 0, 0);

			yield return null;
			yield return new WaitWhile(() => this.m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);


			this.m_Animator.Play(this.m_CleaverStateName, 0, 0);

			yield return null;
			yield return new WaitWhile(() => this.m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);


			this._SetState(State.Move);
		}

		/// <summary>
		/// Leaves the arm in StopAttack with its weak points and obstacle off; only
		/// StartSecondAttack or death changes the state afterwards.
		/// </summary>
		private IEnumerator _StopAttack()
		{
			this.SetWeekPointEnable(false);
			m_CollisionObject.SetActive(false);

			// アニメーションしない場合があるため。
			this.m_Animator.Play(this.m_WaitStateName, 0, 0);
			// こうしないと表示が戻る。
			this.m_Animator.enabled = false;
			this.m_AnimatorParent.enabled = true;

			// ここで所属部分はしっぽを巻いて隠れる

			this.m_AnimatorParent.Play(m_HideStateName, 0, 0);

			yield return null;
			yield return new WaitWhile(() => this.m_AnimatorParent.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);

			// Disabling the parent animator keeps the final hidden pose.
			this.m_AnimatorParent.enabled = false;
		}

		private IEnumerator _StartSecondAttack()
		{
			this.SetWeekPointEnable(false);
			this.m_CollisionObject.SetActive(false);
			this.m_Animator.enabled = false;
			this.m_Animator.Play(this.m_WaitStateName, 0, 0);
			// A zero-time manual update applies the wait pose at once, although the animator is
			// disabled, before the parent animation starts.
			this.m_Animator.Update(0);

			this.m_AnimatorParent.enabled = true;
			this.m_AnimatorParent.Play(m_AppearStateName, 0, 0);

			yield return null;
			yield return new WaitWhile(() => this.m_AnimatorParent.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);

			this.m_AnimatorParent.enabled = false;
			// The child animator gets control back and Move resumes with the second-phase data.
			this.m_Animator.enabled = true;

			this._SetState(State.Move);
		}

		/// <summary>死亡</summary>
		private IEnumerator _Dead()
		{
			// The parent stays enabled on the death clip and no later state is entered; the attack
			// colliders were already cleared by _SetState.
			this.m_AnimatorParent.enabled = true;
			this.m_AnimatorParent.Play(m_DeadStateName, 0, 0);

			this.m_Animator.enabled = false;
			this.m_CollisionObject.SetActive(false);
			yield break;
		}

		// プレイヤーの位置に合わせて移動する
		private void UpdateMoveState()
		{
			bool canAttack = false;

			// Despite the name it keeps the sign: a mirrored arm has a negative value, which flips
			// the range and the side that is clamped.
			float absScale = this.transform.lossyScale.x;

			// 移動起点
			Vector3 moveAnchorPosition = this.m_MoveAnchorPosition;

			// 左側のボスでこの移動範囲が初期値だとめり込む。
			float areaX = m_OuterMoveAreaX * absScale * -1f;
			float areaX2 = m_InnerMoveAreaX * absScale;
			
			// Anchor x 10, outer 2, inner 1: scale 1 gives 8 to 11, and scale −1 gives 9 to 12.
			float minArea = moveAnchorPosition.x + Mathf.Min(areaX, areaX2);
			float maxArea = moveAnchorPosition.x + Mathf.Max(areaX, areaX2);


			// プレイヤーの位置
			float playerX = m_PlayerController.transform.position.x;

			// 連続叩きつけの場合は移動範囲を狭くする
			if (m_AttackState == State.StompBarrage)
			{
				float areaX3 = m_OuterMoveBarrageAreaX * absScale * -1f;
				
				minArea = moveAnchorPosition.x + Mathf.Min(areaX3, areaX2);
				maxArea = moveAnchorPosition.x + Mathf.Max(areaX3, areaX2);
			}

			// 本体の位置
			Vector3 bodyPosition = this.m_MoveRoot.position;

			// 腕の動く位置
			float armPositionX = 0;

			// オフセットを足す
			playerX += this.m_OffsetX * absScale;

			// Only one side is clamped. With a range of 8 to 11 and positive scale, a player at 5
			// is pulled to 8 and can be attacked, while a player at 13 stays out of range, so the
			// arm heads back to the anchor at 10.
			if (0 <= absScale)
			{
				// スケール正
				if (playerX < minArea)
				{
					playerX = minArea;
				}
			}
			else
			{
				// スケール負
				if (maxArea < playerX)
				{
					playerX = maxArea;
				}
			}

			// 【プレイヤーの位置】【妥当に移動できる範囲】によって勝手に入れ替わる注意。

			// 攻撃できる位置かどうか判定
			if (minArea <= playerX && playerX <= maxArea)
			{
				// プレイヤーと同じ位置
				armPositionX = playerX;

				// 攻撃可能な位置にいる。
				canAttack = true;
			}
			else
			{
				// プレイヤーの位置が腕では移動できない範囲だったので、起点に戻る
				armPositionX = moveAnchorPosition.x;
			}

			// Only x follows the player; y and z stay at the root's current values.
			Vector3 newArmPosition = new Vector3(armPositionX, bodyPosition.y, bodyPosition.z);

			// 追いかける
			float timeRate = 1f;

			// Near zero or negative values keep timeRate 1, so the root snaps.
			if (!Mathf.Approximately(this.m_DeltaLerpTime, 0f))
			{
				if (0 < this.m_DeltaLerpTime)
				{
					timeRate = Time.deltaTime / this.m_DeltaLerpTime;
				}
			}

			// あっさり追い付く
			this.m_MoveRoot.transform.position = Vector3.Lerp(bodyPosition, newArmPosition, timeRate);

			// 攻撃できる状態に遷移。

			// 射程外だったら攻撃させない
			if (m_AttackState == State.StompBarrage)
			{
				// For the barrage only, the root's position after the lerp must itself be inside
				// the range, within 0.01; while it is still travelling the attack waits.
				if (
					this.m_MoveRoot.transform.position.x < minArea - 0.01f ||
					maxArea + 0.01f < this.m_MoveRoot.transform.position.x)
				{
					canAttack = false;
				}
			}


			// The timer counts down only on frames where an attack is allowed, so time spent out
			// of range does not count.
			if (canAttack)
			{
				this.m_AttackTimer -= Time.deltaTime;

				if (this.m_AttackTimer <= 0)
				{
					this.m_AttackTimer = Random.Range(this.m_CurrentAttack.m_WaitTime.x, this.m_CurrentAttack.m_WaitTime.y);
					this._SetState(this.m_AttackState);
				}
			}
		}

		/// <summary>
		/// Weighted draw. With weights 1, 1 and 2, the ignore flag on and Stomp last, total is 3
		/// and num is 0 to 2 (the integer upper bound is excluded): 0 gives StompBarrage, and 1 or
		/// 2 gives Cleaver. If the total is 0, no branch matches and the previous attack is
		/// returned.
		/// </summary>
		private State ExtractAttack()
		{
			// 抽選対象の総数を求める
			int total = 0;

			if (!m_CurrentAttack.m_IgnorePrevAttack || this.m_AttackState != State.Stomp)
			{
				total += this.m_CurrentAttack.m_StompRate;
			}

			if (!m_CurrentAttack.m_IgnorePrevAttack || this.m_AttackState != State.StompBarrage)
			{
				total += this.m_CurrentAttack.m_StompBarrageRate;
			}

			if (!m_CurrentAttack.m_IgnorePrevAttack || this.m_AttackState != State.Cleaver)
			{
				total += this.m_CurrentAttack.m_CleaverBarrageRate;
			}

			// 実際の抽選対象の値 → ターゲットがわかる
			int num = Random.Range(0, total);

			// Each eligible attack is checked in turn and its weight subtracted, so num falls into
			// the matching slice of the total.
			if (!m_CurrentAttack.m_IgnorePrevAttack || this.m_AttackState != State.Stomp)
			{
				if (num < this.m_CurrentAttack.m_StompRate)
				{
					// 抽選対象が攻撃回数以下 → select1選択
					return State.Stomp;
				}
				else
				{
					// 攻撃回数を減らして、次のターゲットへ
					num -= this.m_CurrentAttack.m_StompRate;
				}
			}

			if (!m_CurrentAttack.m_IgnorePrevAttack || this.m_AttackState != State.StompBarrage)
			{
				if (num < this.m_CurrentAttack.m_StompBarrageRate)
				{
					// 抽選対象が攻撃回数以下 → select1選択
					return State.StompBarrage;
				}
				else
				{
					// 攻撃回数を減らして、次のターゲットへ
					num -= this.m_CurrentAttack.m_StompBarrageRate;
				}
			}

			if (!m_CurrentAttack.m_IgnorePrevAttack || this.m_AttackState != State.Cleaver)
			{
				if (num < this.m_CurrentAttack.m_CleaverBarrageRate)
				{
					// 抽選対象が攻撃回数以下 → select1選択
					return State.Cleaver;
				}
			}

			return this.m_AttackState;
		}

		public void StopAttack()
		{
			this._SetState(State.StopAttack);
		}

		/// <summary>
		/// Plays the wait pose and enters Move with the first-phase data, which also draws the
		/// first attack.
		/// </summary>
		public void StartFirstAttack()
		{
			this.m_CurrentAttack = this.m_FirstAttack;
			this.m_Animator.Play(this.m_WaitStateName, 0, 0);
			this._SetState(State.Move);
		}

		/// <summary>
		/// Plays the wait pose only; state, timers and colliders do not change.
		/// </summary>
		public void DisplayWait()
		{
			this.m_Animator.Play(this.m_WaitStateName, 0, 0);
		}

		/// <summary>
		/// The data is switched before the state, so the Move entered after the appear animation
		/// draws with the second-phase weights.
		/// </summary>
		public void StartSecondAttack()
		{
			this.m_CurrentAttack = this.m_SecondAttack;

			// ジャンプで戻ってくるアニメーション
			this._SetState(State.StartSecondAttack);
		}

		/// <summary>
		/// Enabling never revives a dead weak point, while disabling turns both off.
		/// </summary>
		private void SetWeekPointEnable(bool isEnabled)
		{
			if (isEnabled)
			{
				this.m_WeekPointCollider2D01.enabled = !this.m_WeekPointDeadAction01.isDied;
				this.m_WeekPointCollider2D02.enabled = !this.m_WeekPointDeadAction02.isDied;
			}
			else
			{
				this.m_WeekPointCollider2D01.enabled = false;
				this.m_WeekPointCollider2D02.enabled = false;
			}
		}

		/// <summary>
		/// Green shows the normal follow range and red the narrower barrage range, both around the
		/// anchor. Red is drawn 0.005 wider and slightly shorter so that matching edges stay
		/// visible.
		/// </summary>
		void OnDrawGizmosSelected()
		{
			Gizmos.color = Color.green;

			// 上下はどうでも良い
			float maxY = 0;

			if (!Application.isPlaying)
			{
				// 遊ぶためにシーンを使っている時は値が変わるのを想定しない
				this.m_MoveAnchorPosition = this.m_MoveAnchorTransform.position;
			}

			float minX = default;
			float maxX = default;

			float minY = -1;
			maxY = 1;

			float absScale = this.transform.lossyScale.x;

			// 左側のボスでこの移動範囲が初期値だとめり込む。
			float areaX = m_OuterMoveAreaX * absScale * -1f;
			float areaX2 = m_InnerMoveAreaX * absScale;
			minX = Mathf.Min(areaX, areaX2);
			maxX = Mathf.Max(areaX, areaX2);

			DrawRect();

			// -------------------------
			// 攻撃範囲(赤色)
			Gizmos.color = Color.red;

			// 上下はどうでも良い
			minY = -0.99f;
			maxY = 0.99f;

			float areaX3 = m_OuterMoveBarrageAreaX * absScale * -1f;
			minX = Mathf.Min(areaX3, areaX2) - 0.005f;
			maxX = Mathf.Max(areaX3, areaX2) + 0.005f;

			DrawRect();


			// The local function reads minX, maxX, minY and maxY when it is called, so each call
			// draws the values set just before it.
			void DrawRect()
			{
				Vector3 origin = m_MoveAnchorPosition;

				// 左上
				var point1 = new Vector3(minX - m_OffsetX, maxY) + origin;
				// 右上
				var point2 = new Vector3(maxX - m_OffsetX, maxY) + origin;
				// 左下
				var point3 = new Vector3(minX - m_OffsetX, minY) + origin;
				// 右下
				var point4 = new Vector3(maxX - m_OffsetX, minY) + origin;


				Gizmos.DrawLine(point1, point2);
				Gizmos.DrawLine(point2, point4);
				Gizmos.DrawLine(point4, point3);
				Gizmos.DrawLine(point3, point1);
			}
		}
	}
}
