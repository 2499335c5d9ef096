/*
 * Drives the rear half of the slug boss as a coroutine state machine. Once battle starts it waits
 * until the player touches the shoot area, pauses a random delay, plays a one- or three-shot
 * animation and loops back. A death reported by the dead action disables the damage collider,
 * plays the dead animation and waits out the respawn time. Unless the parent boss is dead, it then
 * plays a grow animation with a respawn hitbox. Every transition goes through _SetState, which
 * stops running coroutines first so state routines never overlap.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UniRx;
using UniRx.Triggers;


public class SlugBossBackward : EnemyBase
{
	public enum State
	{
		EventIdle,
		Wait,
		Shoot,
		Dead,
		Respawn,
	}


	[Sirenix.OdinInspector.LabelText("ダメージを受けるコライダ")]
	public Collider2D						m_DamageCollider;

	[Sirenix.OdinInspector.LabelText("ナメクジ弾を打ち出す場所")]
	public Collider2D						m_ShootArea;

	[Sirenix.OdinInspector.LabelText("射出前待機時間")]
	[Sirenix.OdinInspector.MinMaxSlider(0.0f, 15.0f)]
	public Vector2							m_BeforeBulletTime;

	/// <summary>
	/// Percent chance, 0 to 100, that a volley uses the three-shot animation.
	/// </summary>
	[Sirenix.OdinInspector.LabelText("3発攻撃の割合")]
	[Range(0.0f, 100.0f)]
	public float							m_Shoot3Rate;

	[Sirenix.OdinInspector.LabelText("弾の元")]
	public Slug_Bullet						m_SlugBulletOriginal;

	[Sirenix.OdinInspector.LabelText("弾の発射位置")]
	public Transform						m_SlugShootPoint;

	[Sirenix.OdinInspector.LabelText("初速")]
	public float							m_ShootInitMag;

	[Sirenix.OdinInspector.LabelText("復活までの時間")]
	public float							m_RepawnTime;

	[Sirenix.OdinInspector.LabelText("親")]
	public SlugBoss							m_SlugBoss;

	[Sirenix.OdinInspector.LabelText("復活ダメージ")]
	public Collider2D						m_RespawnAttak;

	/// <summary>
	/// Last state recorded by _SetState; ForceDead reads it so a second death is ignored.
	/// </summary>
	private State							m_State;



	protected override void SetupAll()
	{
		// 死んだら
		m_DeadAction.isDiedUxProp
			.Where(isDead => isDead)
			.Subscribe(_ => _SetState(State.Dead));

		// 復活攻撃判定に接触
		m_RespawnAttak
			.OnTriggerEnter2DAsObservable()
			.Subscribe(_ => m_SlugBoss.ResumePlayerPosition());


		_ResetCollider();
	}


	private void _SetState(State inState)
	{
		// A death arriving mid-shot ends _Shot here before _Died starts.
		StopAllCoroutines();

		// StartCoroutine cannot run on an inactive or disabled behaviour, so this returns early
		// and m_State keeps its old value.
		if (!isActiveAndEnabled)
		{
			return;
		}

		// EventIdle has no case: it only stops coroutines and records the state, leaving the part
		// passive.
		switch (inState)
		{
			case State.Wait:	StartCoroutine(_Wait());	break;
			case State.Shoot:	StartCoroutine(_Shot());	break;
			case State.Dead:	StartCoroutine(_Died());	break;
			case State.Respawn: StartCoroutine(_Respawn());	break;
		}

		m_State = inState;
	}


	public void StartBossEvent()
	{
		_SetState(State.EventIdle);
	}

	public void StartBattle()
	{
		_SetState(State.Wait);
	}

	public void ForceDead()
	{
		if (m_State == State.Dead)
		{
			return;
		}

		_SetState(State.Dead);
	}


	private System.Collections.IEnumerator	_Wait()
	{
		m_Animator.Play("b_wait");
		yield return null;

		yield return new WaitUntil(() => m_ShootArea.IsTouching(m_PlayerBody));

		_SetState(State.Shoot);
	}


	private System.Collections.IEnumerator	_Shot()
	{
		// Float Random.Range picks a delay between the slider's min (x) and max (y), for example 2
		// to 5 seconds.
		yield return new WaitForSeconds(Random.Range(m_BeforeBulletTime.x, m_BeforeBulletTime.y));

		// With m_Shoot3Rate at 30, Random.value 0.25 gives 25 <= 30 and plays b_shoot3. A rate of
		// 100 always passes.
		if (Random.value * 100.0f <= m_Shoot3Rate)
			m_Animator.Play("b_shoot3");
		else
			m_Animator.Play("b_shoot");
		// Waiting one frame lets GetCurrentAnimatorStateInfo report the newly played clip instead
		// of the previous one.
		yield return null;
		yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

		_SetState(State.Wait);
	}


	private System.Collections.IEnumerator	_Died()
	{
		m_DamageCollider.enabled = false;

		// Lets the clip playing at the moment of death finish before the dead animation starts.
		yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);
		m_Animator.Play("b_dead");

		yield return null;
		yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

		// The do-while waits at least one frame, even when m_RepawnTime is zero or negative.
		var timer = m_RepawnTime;
		do
		{
			yield return null;
			timer -= Time.deltaTime;
		}
		while (timer > 0.0f);

		// No respawn once the parent boss is dead; the coroutine ends and the state stays Dead.
		if (m_SlugBoss.isDead)
		{
			yield break;
		}

		_SetState(State.Respawn);
	}


	private System.Collections.IEnumerator	_Respawn()
	{
		m_RespawnAttak.enabled = true;
		m_DamageCollider.enabled = false;
		m_Animator.Play("b_grow");
		yield return null;
		yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

		m_RespawnAttak.enabled = false;
		// The damage collider comes back only after the grow animation and the dead-action resume,
		// so the part cannot be hit while regrowing.
		m_DeadAction.Resume();
		m_DamageCollider.enabled = true;
		_SetState(State.Wait);
	}


	private void	_ResetCollider()
	{
		m_RespawnAttak.enabled = false;
		m_ShootArea.enabled = true;
	}


	/// <summary>
	/// Spawns one bullet from the prefab at the shoot point and parents it beside this part rather
	/// than under it. It sets the bullet's m_InitMag before calling Setup.
	/// </summary>
	public void	SlugBoss_B_Shot()
	{
		Slug_Bullet bullet = GameObject.Instantiate(m_SlugBulletOriginal);

		bullet.transform.position = m_SlugShootPoint.position;
		bullet.transform.parent = transform.parent;

		bullet.m_InitMag = m_ShootInitMag;
		bullet.Setup();
	}

}
