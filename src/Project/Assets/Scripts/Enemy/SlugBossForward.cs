/*
 * Drives the front half of the slug boss with the same coroutine state machine as the rear half.
 * In Idle it waits for the player to touch the eat area, pauses a random time, plays the eat
 * animation and re-enters Idle. Head_Down and Head_Up switch the head colliders between the
 * lowered attack set and the raised default. Every _SetState call stops coroutines and restores
 * that default before starting the next routine. Death and respawn use the same timer, parent
 * check and respawn hitbox as the rear half.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using UnityEngine.Serialization;
using UniRx;
using UniRx.Triggers;


public class SlugBossForward : EnemyBase
{
	public enum State
	{
		EventIdle,
		Idle,
		EatAttack,
		Dead,
		Respawn,
	}


	[Sirenix.OdinInspector.LabelText("丸のみ攻撃をする範囲")]
	public Collider2D		m_EatArea;

	[Sirenix.OdinInspector.LabelText("丸のみ前待機時間")]
	[Sirenix.OdinInspector.MinMaxSlider(0.0f, 5.0f)]
	public Vector2			m_EatWait;

	[Sirenix.OdinInspector.LabelText("下げてる時のあたり判定")]
	public Collider2D		m_DownHead;

	[Sirenix.OdinInspector.LabelText("上げてる時のあたり判定")]
	public Collider2D		m_UpHead;

	[Sirenix.OdinInspector.LabelText("攻撃判定")]
	public Collider2D		m_HeadAttack;

	[Sirenix.OdinInspector.LabelText("復活までの時間")]
	public float			m_RepawnTime;

	[Sirenix.OdinInspector.LabelText("復活ダメージ")]
	public Collider2D		m_RespawnAttak;

	[Sirenix.OdinInspector.LabelText("親")]
	public SlugBoss			m_SlugBoss;



	private State			m_State;


	protected override void SetupAll()
	{
		// Runs before the subscriptions so the respawn hitbox starts disabled.
		_ResetCollider();


		// 死んだら
		m_DeadAction.isDiedUxProp
			.Where(isDead => isDead)
			.Subscribe(_ => _SetState(State.Dead));

		// 復活攻撃判定に接触
		m_RespawnAttak
			.OnTriggerEnter2DAsObservable()
			.Subscribe(_ => m_SlugBoss.ResumePlayerPosition());
	}



	private void	_ResetCollider()
	{
		m_UpHead.enabled = true;
		m_DownHead.enabled = false;
		m_HeadAttack.enabled = false;
		m_RespawnAttak.enabled = false;
	}


	private void	_SetState(State inState)
	{
		StopAllCoroutines();

		// Because colliders reset on every transition, a death while the head is down also
		// switches off the head attack.
		_ResetCollider();

		switch (inState)
		{
			// EventIdle and EatAttack start no routine here, so the boss stays still until another
			// state is set.
			case State.Idle:		StartCoroutine(_Idle());		break;
			case State.EatAttack:	StartCoroutine(_EatAttack());	break;
			case State.Dead:		StartCoroutine(_Died());		break;
			case State.Respawn:		StartCoroutine(_Respawn());		break;
		}

		m_State = inState;
	}

	

	public void StartBossEvent()
	{
		_SetState(State.EventIdle);
	}


	public void StartBattle()
	{
		_SetState(State.Idle);
	}


	public void ForceDead()
	{
		if (m_State == State.Dead)
		{
			return;
		}

		_SetState(State.Dead);
	}


	private System.Collections.IEnumerator	_Idle()
	{
		m_Animator.Play("f_wait");

		yield return new WaitUntil(() => m_EatArea.IsTouching(m_PlayerBody));
		yield return new WaitForSeconds(Random.Range(m_EatWait.x, m_EatWait.y));

		// Playing from normalized time 0 restarts f_eat even when it is already the current state.
		m_Animator.Play("f_eat", 0, 0.0f);
		yield return null;
		yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);
		// Re-entering Idle replays f_wait and re-arms the eat-area check.
		_SetState(State.Idle);
	}

	private System.Collections.IEnumerator	_EventIdle()
	{
		yield break;
	}


	private System.Collections.IEnumerator	_EatAttack()
	{
		yield break;
	}


	private System.Collections.IEnumerator	_Died()
	{
		// Lets the current clip finish before the dead animation replaces it.
		yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

		// _ResetCollider had just re-enabled the raised head, so all three head colliders are
		// turned off for the dead body.
		m_HeadAttack.enabled = false;
		m_DownHead.enabled = false;
		m_UpHead.enabled = false;

		m_Animator.Play("f_dead");

		yield return null;
		yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

		// The do-while waits at least one frame, even with a zero or negative respawn time.
		var timer = m_RepawnTime;
		do
		{
			yield return null;
			timer -= Time.deltaTime;
		}
		while (timer > 0.0f);

		if (m_SlugBoss.isDead)
		{
			yield break;
		}

		_SetState(State.Respawn);
	}


	private System.Collections.IEnumerator	_Respawn()
	{
		m_RespawnAttak.enabled = true;
		m_DownHead.enabled = false;
		m_UpHead.enabled = false;
		m_Animator.Play("f_grow");
		yield return null;
		yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

		// Returning to Idle goes through _SetState, which turns the raised-head collider back on.
		m_DeadAction.Resume();
		m_RespawnAttak.enabled = false;
		_SetState(State.Idle);
	}


	/// <summary>
	/// Stays in effect until Head_Up or the next state change calls _ResetCollider.
	/// </summary>
	public void	Head_Down()
	{
		m_HeadAttack.enabled = true;
		m_DownHead.enabled = true;
		m_UpHead.enabled = false;
	}


	public void	Head_Up()
	{
		_ResetCollider();
	}
}
