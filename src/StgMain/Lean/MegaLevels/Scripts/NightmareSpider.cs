/*
 * Runs a spider enemy that hangs on a thread, where the thread is the distance of a SpringJoint2D
 * and each behaviour is a coroutine started by _SetState. The normal cycle is HoldAttack (drop on
 * the thread, then retract in two stages), then BulletAttack (lob two bullets), then HoldAttack
 * again, with each coroutine ending by setting the next state. If the player enters the hold
 * trigger during a drop, the state switches to Hold, which holds the player, retracts and goes on
 * to BulletAttack. Death switches to Dead, and the "NighimareBack" animation event then reels the
 * body up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using System;
using UniRx;
using UniRx.Triggers;

public class NightmareSpider : EnemyBase
{
	public enum State
	{
		Wait,
		HoldAttack,
		Hold,
		BulletAttack,
		Dead,
	}
	[LabelText("蜘蛛アニメータ")]
	public Animator m_SpiderAnimator = null;
	[LabelText("ぶら下がっている剛体")]
	public Rigidbody2D m_MainRigidbody = null;
	SpriteRenderer		m_SpriteRenderer = null;
	/// <summary>
	/// Thread length read from the spring joint in SetupAll; HoldAttack and BulletAttack reset the
	/// joint to it before each round.
	/// </summary>
	float m_ThreadLengthMax;
	[LabelText("プレイヤーに近く時間")]
	public float m_ClosePlayerTime = 10.0f;
	[LabelText("接近前待機(座標記憶)")]
	public float m_CloseInitTime = 1.0f;
	[LabelText("接近したあと待機")]
	public float m_CloseWait = 1.0f;
	[LabelText("追尾速度")]
	public float m_HormingSpeed = 1.0f;
	[LabelText("戻る時間1")]
	public float m_BackTime1 = 1.0f;
	[LabelText("結果の長さ")]
	public float m_Back1Length = 1.0f;
	[LabelText("一段階目と二段階目の待ち時間")]
	public float m_Back1To2Wait = 10.0f;
	[LabelText("戻る時間2")]
	public float m_BackTime2 = 1.0f;
	[LabelText("結果の長さ")]
	public float m_Back2Length = 1.0f;

	[LabelText("バネ")]
	public SpringJoint2D m_SpringJoint2D;
	[LabelText("拘束エリア")]
	public Collider2D m_Collider2dHold;

	[LabelText("死亡引き込み速度")]
	public float m_BackSpeed = 1.0f;

	[LabelText("拘束データ")]
	public HoldData m_HoldData;

	[LabelText("弾")]
	public GameObject m_Bullet;
	[LabelText("射出位置")]
	public Transform m_ShotPosition;
	[LabelText("弾と弾のインターバル")]
	public float m_BulletInterval = 1.0f;

	[LabelText("打ち終わったあとの待機時間")]
	public float m_BulletEndTime = 1.0f;

	[LabelText("ボス戦")]
	public Sanctuary10 m_Sanctuary;

	State				m_State = State.Wait;
	/// <summary>
	/// The first HoldAttack drops where the spider already hangs; every later one first jumps to
	/// the player's recorded x and follows the player during the drop.
	/// </summary>
	bool				m_IsFirstAttack = true;
	float				m_PlayerBeforePositionX = 0;
	/// <summary>
	/// Both positions are captured once in SetupAll; BulletAttack snaps back to the first and
	/// always spawns bullets at the second.
	/// </summary>
	Vector3 m_DefaultPosition;
	Vector3 m_DefaultShotPosition;
	protected override void SetupAll()
	{
		base.SetupAll();
		m_IsFirstAttack			= true;
		m_SpriteRenderer		= m_MainRigidbody.GetComponent<SpriteRenderer>();
		m_SpriteRenderer.enabled = false;

		m_DefaultPosition = transform.position;
		m_DefaultShotPosition = m_ShotPosition.transform.position;

		// The hold trigger is enabled only inside HoldAttack around _CloseToX, because _SetState
		// disables it on every state change; a player touch there starts Hold unless the player is
		// already flagged as damaged.
		m_Collider2dHold.OnTriggerEnter2DAsObservable()
			.Where(collider => collider.gameObject.layer == PLAYER_LAYER)
			.Where(_ => !m_PlayerDamagedAction.isDamaged)
			.Subscribe(collider =>
			{
				_SetState(State.Hold);
			});
		m_SpiderAnimator.GetComponent<DeadAction>().isDiedUxProp
			.Where(isDead => isDead)
			.Subscribe(isDead =>
			{
				_SetState(State.Dead);
			});

		m_ThreadLengthMax = m_SpringJoint2D.distance;

		var vaeList = m_SpiderAnimator.GetComponent<VariousAnimEvent>();
		vaeList.vaeStringFuncProp.Where(name => name == "NighimareBack")
			.Subscribe(name =>
			{
				Nightmare_Back();
			});

	}
	public void StartBattle()
	{
		m_SpriteRenderer.enabled = true;
		_SetState(State.HoldAttack);
	}
	//----------------------------------------------------
	// ■ ステート設定
	//----------------------------------------------------
	void _SetState(State inState)
	{
		StopAllCoroutines();
		m_Collider2dHold.enabled = false;
		// Dead has no case here, so setting it only stops the coroutines and disables the hold
		// trigger.
		switch (inState)
		{
			case State.Wait:
				StartCoroutine(_Wait());
				break;
			case State.HoldAttack:
				StartCoroutine(_HoldAttack());
				break;
			case State.BulletAttack:
				StartCoroutine(_BulletAttack());
				break;
			case State.Hold:
				StartCoroutine(_Hold());
				break;
		}
		m_State = inState;
	}
	//----------------------------------------------------
	// ■ 拘束する
	//----------------------------------------------------
	IEnumerator _Hold()
	{
		m_MainRigidbody.simulated = false;
		yield return CommonHold(m_HoldData, (knockBackAction => knockBackAction.transform.position.y > -0.25f));
		if (m_PlayerDeadAction.isDied)
		{
			yield break;
		}
		yield return new WaitForSeconds(0.2f);

		m_MainRigidbody.simulated = true;
		yield return StartCoroutine(_YMove(m_Back2Length, m_BackTime2));

		_SetState(State.BulletAttack);
	}
	//----------------------------------------------------
	// ■ 弾を打つ
	//----------------------------------------------------
	IEnumerator _BulletAttack()
	{
		m_MainRigidbody.simulated = false;
		transform.position = m_DefaultPosition;
		m_SpringJoint2D.distance = m_ThreadLengthMax;

		for (int i = 0; i < 2; i++)
		{
			if (i != 0)
			{
				yield return new WaitForSeconds(m_BulletInterval);
			}
			var bulletObject = Instantiate(m_Bullet);
			bulletObject.name = "bullet" + i;
			bulletObject.GetComponentInChildren<Weapon>().SetOwner(m_SpiderAnimator.GetComponent<WeaponOwner>());
			bulletObject.GetComponent<Arrow>().isIgnoreEvent = m_Sanctuary.IgnoreArrowEvent;
			bulletObject.GetComponent<CommonBullet>().Setup();
			bulletObject.GetComponent<CommonBullet>().isIgnoreEvent = m_Sanctuary.IgnoreArrowEvent;
			var bodyRigidBody = bulletObject.GetComponent<Rigidbody2D>();
			bodyRigidBody.simulated = true;
			bodyRigidBody.isKinematic = false;

			// Aim runs from the fixed spawn point to the player's current position, with the
			// bullet's gravityScale applied to the vertical gravity value.
			var vec = (m_PlayerBody.transform.position - m_DefaultShotPosition);
			var gravity = bodyRigidBody.gravityScale * Physics.gravity.y;
			bodyRigidBody.velocity = CommonUtillity.SearchDegVector(1.5f, 90.0f, 0.0f, vec, gravity, 2.5f, false);

			bulletObject.transform.parent = this.transform.parent;
			bulletObject.transform.position = m_DefaultShotPosition;
		}

		yield return new WaitForSeconds(m_BulletEndTime);

		_SetState(State.HoldAttack);

	}
	IEnumerator _HoldAttack()
	{
		m_SpringJoint2D.distance = m_ThreadLengthMax;

		// Player x is sampled before the m_CloseInitTime wait, so the drop targets where the
		// player stood at that moment.
		m_PlayerBeforePositionX = m_PlayerBody.transform.position.x;

		yield return new WaitForSeconds(m_CloseInitTime);

		bool isHorming = false;
		if (m_IsFirstAttack)
		{
			m_IsFirstAttack = false;
		}
		else
		{ 
			isHorming = true;

			// Keeps the default height and takes the recorded x: a default of (5, 3, 0) and a
			// player x of -2 give (-2, 3, 0).
			var addPos = m_DefaultPosition;
			addPos.x = m_PlayerBeforePositionX;
			transform.position = addPos;
		}

		m_Collider2dHold.enabled = true;
		yield return StartCoroutine(_CloseToX(isHorming));
		m_Collider2dHold.enabled = false;

		yield return new WaitForSeconds(m_CloseWait);

		// Retracts in two steps: to m_Back1Length over m_BackTime1, a pause of m_Back1To2Wait,
		// then to m_Back2Length over m_BackTime2.
		yield return StartCoroutine(_YMove(m_Back1Length, m_BackTime1));
		yield return new WaitForSeconds(m_Back1To2Wait);
		yield return StartCoroutine(_YMove(m_Back2Length, m_BackTime2));

		_SetState(State.BulletAttack);
	}
	//----------------------------------------------------
	// ■ 糸の長さから
	//----------------------------------------------------
	IEnumerator _CloseToX(bool isHorming)
	{
		// Physics on lets the spring joint drop the body; when homing, the anchor moves sideways
		// toward the player's x at m_HormingSpeed per second, for at least one frame and until the
		// elapsed time passes m_ClosePlayerTime.
		m_MainRigidbody.simulated = true;
		m_SpiderAnimator.Play("drop_attack");
		float time = 0.0f;
		do
		{
			if (isHorming)
			{
				if (m_PlayerBody.transform.position.x > transform.position.x)
				{
					transform.Translate(Vector3.right * m_HormingSpeed * Time.deltaTime);
				}
				else
				{
					transform.Translate(Vector3.left * m_HormingSpeed * Time.deltaTime);
				}
			}
			time += Time.deltaTime;
			yield return null;
		} while (time <= m_ClosePlayerTime);

		m_SpiderAnimator.Play("wait");
	}
	IEnumerator _YMoveBySpeed(float length, float speed)
	{
		var fromLength = m_SpringJoint2D.distance;
		var toLength = length;
		// Duration comes from distance over speed: going from 6 to 2 at speed 2 takes 2 seconds.
		var timeMax = Mathf.Abs(toLength - fromLength) / speed;

		yield return _YMove(toLength, timeMax);
	}
	IEnumerator _YMove(float length, float timeMax)
	{
		float time = 0.0f;

		var fromLength = m_SpringJoint2D.distance;
		var toLength = length;

		do
		{
			// Sine ease-out: with timeMax 1 and time 0.5 the ratio becomes sin(pi/4), about 0.71,
			// so the thread is already 71% of the way there.
			var ratio = time / timeMax;
			ratio = Mathf.Sin(ratio * Mathf.PI * 0.5f);
			m_SpringJoint2D.distance = Mathf.Lerp(fromLength, toLength, ratio);
			time += Time.deltaTime;
			yield return null;
		} while (time <= timeMax);

		m_SpringJoint2D.distance = toLength;
	}
	IEnumerator _Wait()
	{
		yield break;
	}
	public override void Update()
	{
		base.Update();
	}

	//----------------------------------------------------
	// ■ 死亡時 animationから
	//----------------------------------------------------
	public void Nightmare_Back()
	{
		// Called from the animation event after death; it does not go through _SetState, so it
		// only turns physics on and reels the thread to m_Back2Length at m_BackSpeed.
		m_MainRigidbody.simulated = true;
		StartCoroutine(_YMoveBySpeed(m_Back2Length, m_BackSpeed));
	}
}
