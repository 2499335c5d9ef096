/*
 * Controls one tentacle of the boss as a small coroutine state machine. StartTenta runs the attack
 * animation and then returns to Wait. If the player enters the hold area during it, _Hold grabs
 * the player while _HoldMove drags the tentacle along the ground to EatingPosX and then signals
 * isAchieveEatingProp. After ForceEndTenta sets its flag, _SetState ignores every request.
 */
using System;
using System.Collections;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using Sirenix.OdinInspector;

/// <summary>
/// スプリングホノールの触手
/// </summary>
public class SpringTenta : EnemyBase
{
	public enum State
	{
		Wait,
		TentaAttack,
		Hold,
		EndTenta,
	}

	[LabelText("根っこ")]
	public Transform		m_NodePoint;
	[LabelText("ホールドエリア")]
	public Collider2D m_HoldArea;
	[LabelText("ホールドデータ")]
	public HoldData m_HoldData;
	[LabelText("ホールド後移動前待機時間")]
	public float			m_PrevMoveTime;
	[LabelText("食事スピード")]
	public float			m_SpeedX;

	public float EatingPosX { get; set; }

	public Subject<bool>	isAchieveEatingProp = new Subject<bool>();
	
	private float					m_NodePointOffset;
	private State					m_State;
	private bool m_IsEndBoss;


	public float posX => transform.position.x;
	public bool IsWait => m_State == State.Wait;
	public bool IsHold => m_State == State.Hold;

	protected override void SetupAll()
	{
		base.SetupAll();

		// Vertical offset from the root node to this transform, so that SetX can put the root on
		// the ground at any X.
		m_NodePointOffset = transform.position.y - m_NodePoint.transform.position.y;

		m_HoldArea
			.OnTriggerEnter2DAsObservable()
			.Where(collider => collider.gameObject.layer == PLAYER_LAYER)
			.Where(_ => !m_IsEndBoss)
			.Where(_ => m_State == State.TentaAttack)
			.Subscribe(collider => {
				_SetState(State.Hold);
			});
	}

	private void _SetState(State inState)
	{
		if (m_IsEndBoss)
		{
			return;
		}
		StopAllCoroutines();

		m_State = inState;
		// Wait has no coroutine of its own; the owner polls IsWait to learn that the attack has
		// finished.
		switch (inState)
		{
		case State.TentaAttack:
			StartCoroutine(_TentaAttack());
			break;
		case State.Hold:
			StartCoroutine(_Hold());
			break;
		case State.EndTenta:
			StartCoroutine(_EndTenta());
			break;
		}
	}

	private void _ResetCollider()
	{
		m_HoldArea.enabled = false;
	}

	public void StartTenta()
	{
		_SetState(State.TentaAttack);
	}

	public void EndTenta()
	{
		_SetState(State.EndTenta);
	}

	private IEnumerator _TentaAttack()
	{
		m_HoldArea.enabled = false;
		m_Animator.Play("hold_attack", 0, 0);
		yield return null;
		yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);
		m_Animator.Play("hold_end", 0, 0);
		yield return null;
		yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);

		_SetState(State.Wait);
	}
	
	private IEnumerator _EndTenta()
	{
		m_Animator.Play("hold_end", 0, 0);
		yield return null;
		yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);

		_SetState(State.Wait);
	}

	public void SetX(float x)
	{
		var newPos = transform.position;
		newPos.x = x;
		//	地面の高さを測ります
		//	高さを検知
		Vector2 from = newPos + Vector3.up;
		Vector2 to = newPos - Vector3.up * 5.0f;

		// Casts against the Ground layer from one unit above to five units below the target X, and
		// places the root node on the hit point.
		var hit = Physics2D.Linecast(from, to, 1 << LayerMask.NameToLayer("Ground"));

		newPos.y = hit.point.y + m_NodePointOffset;

		transform.position = newPos;
	}

	private IEnumerator _Hold()
	{
		// CommonHold runs alongside _HoldMove. When it ends with the player alive, the tentacle
		// retracts through EndTenta; otherwise it stays in Hold.
		var coroutine = StartCoroutine(CommonHold(m_HoldData, null, true, false, false));
		StartCoroutine(_HoldMove());
		yield return coroutine;

		if (m_PlayerDeadAction.isDied)
		{
			yield break;
		}

		_SetState(State.EndTenta);
	}

	private IEnumerator _HoldMove()
	{
		float fromPos = posX;
		float toPos = EatingPosX;
		var distance = Mathf.Abs(fromPos - toPos);

		// Example: a distance of 6 at m_SpeedX 3 gives 2 seconds. per rises from 0 to 1 as timer
		// counts down, and the final SetX snaps exactly to the target.
		var timeMax = distance / m_SpeedX;
		float timer = timeMax;

		yield return new WaitForSeconds(m_PrevMoveTime);

		while (timer >= 0f)
		{
			float per = 1.0f - timer / timeMax;
			SetX(Mathf.Lerp(fromPos, toPos, per));
			yield return null;

			timer -= Time.deltaTime;
		}
		SetX(toPos);

		isAchieveEatingProp.OnNext(true);
	}

	public void StartHold()
	{
		// Within this class, StartHold is the only place that enables the hold area; _TentaAttack
		// and EndHold disable it.
		m_HoldArea.enabled = true;
	}

	public void EndHold()
	{
		m_HoldArea.enabled = false;
	}

	//	ボス死後
	public void ForceEndTenta()
	{
		m_IsEndBoss = true;

		if (m_State == State.Hold)
		{
			m_Animator.Play("hold_end", 0, 0);
			m_PlayerControler.Bind_Release();
			StopAllCoroutines();
		}
	}
}
