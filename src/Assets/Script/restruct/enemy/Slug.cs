using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using Sirenix.OdinInspector;
using UnityEngine.Serialization;

/// <summary>
/// なめくじ
/// </summary>
public class Slug : EnemyBase
{
	public enum State
	{
		Idle, // 待機
		WaitStuck, // 張り付き状態を待つ
		StuckDamage, // 吸着状態での被弾
		Move, // 移動
		Spawn, // 出現時
		Jump, // ジャンプ
        Wait,//　待機
		Attack, // 攻撃
		Think, // 思考中
		Damage, // 被弾中
		PlayerDied, // プレイヤーが死亡した
	}

	[LabelText("張り付き状態で開始するかどうか")]
	public bool m_IsStuckStart = false;

	[LabelText("移動開始範囲")]
	public Collider2D m_MoveStartArea;

	[LabelText("ジャンプ攻撃エリア")]
	public Collider2D m_JumpStartArea;

	[LabelText("移動スピード")]
	public float m_MoveSpeed = 0f;

	[LabelText("攻撃後の待機時間")]
	[MinMaxSlider(0, 5)]
	public Vector2 m_ThinkTime = new Vector2(0, 0);

	[LabelText("攻撃エリア")]
	public Collider2D m_AttackArea;

	[LabelText("攻撃コリジョン(通常)")]
	public Collider2D m_AttackCollider;

	[LabelText("攻撃コリジョン(落下)")]
	public Collider2D m_AttackColliderJump;

	[LabelText("落下速度")]
	public float m_FallMag = 0f;
	[LabelText("落下角度")]
	public float m_Angle = 0f;
	[LabelText("初回一時的判定オフ")]
	public float m_FirstOffbodyTime = 0f;

	[LabelText("死亡食事")]
	public bool m_DeadEat = true;

	State m_State;

	float m_AttackTimer;
	int m_AnimCount;

	[LabelText("矢を持ってるか")]
	public bool m_IsSpawnArrow;

	[LabelText("アイテム")]
	public SupplyArrow m_SupplyArrow;

	[LabelText("アイテム発生場所")]
	public Transform m_SupplyPosition;

	[LabelText("アイテム速度")]
	public Vector2 m_VelocitySupply;

    bool m_isFirstJump = true;

    public override void Awake()
	{
		base.Awake();
		// 吸着状態からならkinematicにしておく
		if(m_IsStuckStart == true)
		{
			m_RigidbodyControler.mode = Rigidbody2D_Controler.Mode.Fly;
        }
    }

    // ナメクジSlugを侵食していく処理
    protected override void SetupAll()
    {
        // 今のナメクジの親を待避する
        Transform parentTransform = transform.parent;
        // ナメクジの名前を待避待避する
        string parentName = transform.parent.name;
        // 親の親に付け替え、親の名前を引き継ぐ
        transform.parent = transform.parent.parent;
        name = parentName;
        // ナメクジの親（なめくじに侵食される側）をここで削除する
        Destroy(parentTransform.gameObject);
        // ジャンプ攻撃開始判定を親につなげ直し有効化する
        m_JumpStartArea.transform.parent = transform;
        m_JumpStartArea.enabled = true;

        int playerLayer = LayerMask.NameToLayer("PlayerBody");
        // プレイヤー判定と攻撃開始判定域が重なったら攻撃開始
        m_AttackArea.OnTriggerEnter2DAsObservable()
			.Where(collider => collider.gameObject.layer == playerLayer)
			.Subscribe(_ =>
			{
				_SetState(State.Attack);
			});

		// 攻撃を受けたらひるむ　吸着中は専用のステートへ
		m_DamagedAction.isDamagedUxProp
			.Where(isDamaged => isDamaged)
			.Where(_ => m_State != State.WaitStuck)
			.Subscribe(_ =>
			{
				_SetState(State.Damage);
			});

		// 吸着中の被弾はひるまず無敵時間をオンにする
		m_DamagedAction.isDamagedUxProp
			.Where(isDamaged => isDamaged)
			.Where(_ => m_State == State.WaitStuck)
			.Subscribe(_ =>
			{
				_SetState(State.StuckDamage);
			});

		// 死んだら矢おいとく
		m_DeadAction.isDiedUxProp.Where(isDead => isDead)
									.Where(_ => m_IsSpawnArrow)
									.Subscribe(_ =>
									{
										_CreateArrow();
									});

		m_AttackTimer = -1;
		_ResetCollider();
		if(m_IsStuckStart == true)
		{
			_SetState(State.WaitStuck);
		}
		else
		{
			_SetState(State.Idle);
		}
	}

	// コリジョンを初期位置に戻す
	void _ResetCollider()
	{
		m_AttackCollider.enabled = false;
		m_AttackColliderJump.enabled = false;

		m_RigidbodyControler.mode = Rigidbody2D_Controler.Mode.Ground;
		m_RigidbodyControler.UnUseUnityRigidbody2D();

		// 地面接触判定の取得
		var collideList = GetComponentInChildren<GroundPoint>().GetComponents<Collider2D>();
		// 有効
		foreach (var c in collideList)
		{
			c.enabled = true;
		}
	}

	// 更新
	public override void Update()
	{
        base.Update();
        if (IsSetupComplete == false)
        {
            return;
        }

        _CheckPlayerDeadState();
	}

	void _CheckPlayerDeadState()
	{
		if (m_PlayerDeadAction.isDied == false)
		{
			return;
		}
		if (m_State != State.Idle && m_State != State.Move && m_State != State.Think)
		{
			return;
		}
		// すでに捕食モードだったら何もしない
		if (m_State == State.PlayerDied)
		{
			return;
		}
		// 死亡食事しない設定なら何もしない
		if (m_DeadEat == false)
		{
			return;
		}
		// それ以外のモードだったら、欲を抑えられず食べに行く
		m_AttackTimer = -1;
		_SetState(State.PlayerDied);
	}

	// ステート設定
	void _SetState(State inState)
	{
		StopAllCoroutines();

		// 攻撃コリジョン停止
		_ResetCollider();

		// すでに死んでいたら変更処理を行わない
		if (isActiveAndEnabled == false)
		{
			return;
		}
		if (m_DeadAction.isDied == true)
		{
			return;
		}

		// ステート変更
		switch (inState)
		{
			// 待機
			case State.Idle:
				StartCoroutine(_Idle());
				break;
			// 吸着待機
			case State.WaitStuck:
				StartCoroutine(_WaitStuck());
				break;
			// ジャンプ
			case State.Jump:
				StartCoroutine(_Jump());
				break;
			// 出現
			case State.Spawn:
				StartCoroutine(_Spawn());
				break;
			// 移動
			case State.Move:
				// プレイヤー方向へ
				m_Animator.Play("walk");
				m_DirectionHandler.TurnToTarget(m_PlayerBody.transform.position);
				// 移動不可だったら待機
				if (m_MoveAction.MoveUseDirection(m_MoveSpeed) == false)
				{
					_SetState(State.Wait);
					return;
				}
				break;
			// 移動不可時の待機
			case State.Wait:
				StartCoroutine(_Wait());
				break;
			// 攻撃
			case State.Attack:
				StartCoroutine(_Attack());
				break;
			// 思考中
			case State.Think:
				StartCoroutine(_Think());
				break;
			// 被弾
			case State.Damage:
				StartCoroutine(_Damage());
				break;
			// 吸着時の被弾
			case State.StuckDamage:
				StartCoroutine(_StuckDamage());
				break;
				// プレイヤーの死亡
			case State.PlayerDied:
				StartCoroutine(_PlayerDead());
				break;

		}

		m_State = inState;
	}

	// 待機
	IEnumerator _Idle()
	{
		m_Animator.Play("stay");
		// プレイヤーが攻撃可能領域に入ったら移動
		yield return new WaitUntil(() => m_MoveStartArea.IsTouching(m_PlayerBody));

		_SetState(State.Move);
	}

	// 一定時間待機
	IEnumerator _Wait()
	{
		m_Animator.Play("stay");
		// ランダムな時間待機してから移動
		yield return new WaitForSeconds(Random.Range(m_ThinkTime.x, m_ThinkTime.y));

		_SetState(State.Move);
	}

	// 攻撃
	IEnumerator _Attack()
	{
		m_Animator.Play("attack");
		// 移動待機
		m_MoveAction.MoveUseDirection(0.0f);

		yield return null;
		// アニメーション終了まで待機
		yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1);

		m_AttackTimer = Random.Range(m_ThinkTime.x, m_ThinkTime.y);
		_SetState(State.Think);
	}
#if UNITY_EDITOR
	void OnDrawGizmosSelected()
	{
		DirectionHandler dir = GetComponent<DirectionHandler>();

		// 移動量
		float fallSpeedX = -m_FallMag * Mathf.Sin(m_Angle * Mathf.Deg2Rad);

		// 落下速度
		float fallSpeedY = -m_FallMag * Mathf.Cos(m_Angle * Mathf.Deg2Rad);

		fallSpeedX *= -dir.directionValue;

		for (float i = 0.0f; i < 1.5f; i += 0.05f)
		{
			// 水平移動
			float newX = fallSpeedX * i + transform.position.x;
			// 垂直移動
			float newY = 0.5f * Physics2D.gravity.y * i * i + fallSpeedY * i + transform.position.y;

			// 色を変える
			Gizmos.color = Color.green;
			// 軌道を描画
			Gizmos.DrawSphere(new Vector3(newX, newY, 0), 0.05f);
		}
	}
#endif
	// 思考中
	IEnumerator _Think()
	{
		m_Animator.Play("stay");
		yield return new WaitForSeconds(m_AttackTimer);
		// 方向転換して再度攻撃チェック
		_SelectState();
	}

	// 被弾
	IEnumerator _Damage()
	{
		m_Animator.Play("stay");
		// ダメージ終了まで待機
		yield return new WaitWhile(() => m_DamagedAction.isDamaged == true);
		// 方向転換して再度攻撃チェック
		_SelectState();
	}

	// 張り付き被弾
	IEnumerator _StuckDamage()
	{
		m_Animator.Play("stay");
		m_DamagedAction.programableInvincibble = true;
		// 回転をロック
		transform.localRotation = Quaternion.identity;
		// ダメージ終了まで待機
		yield return new WaitWhile(() => m_DamagedAction.isDamaged == true);
		// 着地するまで待機
		yield return new WaitUntil(() => m_GroundChecker.isGround);

		// 地面についたら方向転換して再度攻撃チェック
		m_DamagedAction.programableInvincibble = false;

		_SelectState();
	}

	// 張り付き待機
	IEnumerator _WaitStuck()
	{
		// 移動不可、停止
		m_RigidbodyControler.mode = Rigidbody2D_Controler.Mode.Fly;
		m_Animator.Play("stuck");

		// プレイヤーが対象に接触するまで待機
		yield return new WaitUntil(() => m_JumpStartArea.IsTouching(m_PlayerBody));
		// ジャンプ開始
		_SetState(State.Jump);
	}

	// ジャンプ開始の猶予時間
	IEnumerator _OffBodyCoroutine()
	{
		var gc = GetComponentInChildren<GroundPoint>();
		// 話かせるコリジョン全て取得
		Collider2D[] coli = gc.GetComponents<Collider2D>();
		foreach(var c in coli)
		{
			// オフ
			c.enabled = false;
		}
		// 指定の時間停止
		yield return new WaitForSeconds(m_FirstOffbodyTime);
		// コリジョンオン
		foreach (var c in coli)
		{
			// オン
			c.enabled = true;
		}
	}

	// ジャンプ
	IEnumerator _Jump()
	{
		// ジャンプアニメーション
		m_Animator.Play("jump");
		// コリジョン判定をジャンプ攻撃に変更
		m_AttackColliderJump.enabled = true;

		// 角度を直す
		transform.localRotation = Quaternion.identity;
		// kinematicを解除し再稼働 ジャンプ攻撃
		m_RigidbodyControler.mode = Rigidbody2D_Controler.Mode.Ground;
		m_RigidbodyControler.SetUseUnityRigidbody2D();


		// 自分の向いている方向にジャンプする
		float dir = m_DirectionHandler.isRight ? 1 : -1;
		GetComponent<Rigidbody2D>().velocity = new Vector2(dir * m_FallMag * Mathf.Sin(m_Angle * Mathf.Deg2Rad), -m_FallMag * Mathf.Cos(m_Angle * Mathf.Deg2Rad));
		GetComponent<Rigidbody2D>().isKinematic = false;
		// 初めてのジャンプかつ猶予時間がある
		if (m_isFirstJump == true && m_FirstOffbodyTime > 0)
		{
			// ジャンプ1回だけ
			m_isFirstJump = false;
			// ジャンプ後一時的に当たり判定を無効にする
			yield return StartCoroutine(_OffBodyCoroutine());
		}


		yield return null;
		// 地面についたら着地処理
		yield return new WaitWhile(() => m_GroundChecker.isGround == false);
		// コリジョン判定をジャンプ攻撃からもとに戻す
		m_AttackColliderJump.enabled = false;
		// Idle
		_SetState(State.Idle);
	}

	// 出現
	IEnumerator _Spawn()
	{
		m_RigidbodyControler.SetUseUnityRigidbody2D();
		GetComponent<Rigidbody2D>().isKinematic = true;
		// 蠢く
		m_Animator.Play("slug_wakeup", 0, 0f);

		yield return null;
		yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1);

		m_RigidbodyControler.UnUseUnityRigidbody2D();
		_SetState(State.Jump);
    }

    // 出現処理
    public void SpawnJump()
    {
        _SetState(State.Spawn);
    }

    // 攻撃判定をオンにする
	public void Slug_Attack()
	{
		m_AttackCollider.enabled = true;
	}

	// 攻撃判定をオフにする
	public void Slug_AttackEnd()
	{
		m_AttackCollider.enabled = false;
	}

	// 思考中
	void _SelectState()
	{
		// 攻撃可能領域にプレイヤーがいるなら攻撃
		if (m_AttackArea.IsTouching(m_PlayerBody))
		{
			m_AttackTimer = Random.Range(m_ThinkTime.x, m_ThinkTime.y);
			_SetState(State.Attack);
		}
		// いないなら移動
		else
		{
			_SetState(State.Move);
		}
	}

	// 矢生成
	void _CreateArrow()
	{
		// 矢を生成
		var arrow = Instantiate(m_SupplyArrow);
		arrow.transform.position = m_SupplyPosition.position;
		arrow.transform.parent = transform.parent;
		arrow.GetComponent<Rigidbody2D>().velocity = m_VelocitySupply;

		if (m_DirectionHandler.isRight)
		{
			arrow.transform.localScale = new Vector3(-1, 1, 1);
		}
	}

	IEnumerator _PlayerDead()
	{

		// プレイヤー方向へ
		m_Animator.Play("walk");
		m_DirectionHandler.TurnToTarget(m_PlayerBody.transform.position);
		// 移動不可だったら待機
		m_MoveAction.MoveUseDirection(m_MoveSpeed);

		m_MoveAction.isMoveDoneProp.Where(isOK => isOK == false)
									.Subscribe(_ =>
									{
										m_Animator.Play("stay");
									});

		yield return new WaitUntil(() => m_AttackArea.IsTouching(m_PlayerControler.m_EatingPoint));

		var singleton = m_PlayerBindedAction.isBinded ? m_PlayerBindedAction.binder.GetComponent<Slug>() : null;

		// 噛ませるスラグが設定されていなかった場合、自分で更新
		if (singleton == null)
		{
			m_PlayerControler.BindVisible(gameObject, true);
			singleton = this;
		}
		// 噛ませるスラグは増加させる
		singleton.m_AnimCount++;
		int myCount = singleton.m_AnimCount;

		// 最大数を超えていたら終了
		if (singleton.m_AnimCount > 3)
		{
			m_Animator.Play("stay");
			m_MoveAction.Move(0);
			yield break;
		}

		// 体の判定をオフ
		SetEnableBody(false);

		// Eat処理が終わるまで移動処理を行わないことで見た目を合わせる
        yield return new WaitForSeconds(m_PlayerControler.eatingWidth / m_MoveSpeed);

		m_MoveAction.Move(0);
		// playerManger確認を待つためにplayerManagerを取得
		var playerManger = Finder.GetManager<PlayerManager>();

		// playerManagerが食事開始アニメーションが終わったと連絡が来るまで待機
		yield return new WaitUntil(() => playerManger.applyEatAnimation);

		//　アニメーションを食べられている体制に変更
        singleton.m_Animator.Play(string.Format("hold_loop{0}", singleton.m_AnimCount));

		// 二撃目かつ固まっている個体の場合
		if (myCount > 1)
		{
			gameObject.SetActive(false);
		}
		else
		{
			m_MoveAction.Move(0);
			m_PlayerControler.Visible(false);
		}

		
    }
}
