/*
 * Runs a hidden caster that appears when the player touches m_Collider2D, then loops: it plays
 * "hold", places the magic animator on the ground under the player and waits for both animations
 * to end. The body's "stone_s" event starts the magic's "shoot", and the magic's own events switch
 * its collider on and off. A player hit stops the loop, runs CommonHold and restarts the loop. On
 * death the magic is frozen on its first shoot frame, and its "dead" event applies m_DeadWeapon
 * damage to the player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using Sirenix.OdinInspector;

public class PriestHide : EnemyBase
{
	public enum State
	{
		Wait,
		Attack,
		Dead,
	}
	State m_State = State.Wait;
	[LabelText("攻撃開始地点")]
	public Collider2D m_Collider2D;
	[LabelText("魔法参照")]
	public Animator m_MagicAnim;
	[LabelText("魔法の地面からのオフセット")]
	public float m_OffsetMagicPosY = 0.0f;
	[LabelText("魔法のコライダ")]
	public Collider2D m_MagicCollider;
	[LabelText("ホールド")]
	public HoldData m_HoldData;
	[LabelText("死亡攻撃")]
	public Weapon m_DeadWeapon;
	[LabelText("体のあたり判定")]
	public Collider2D m_Body;

	public override void Awake()
	{
		base.Awake();
	}
	public override void Update()
	{
		base.Update();
	}

	protected override void SetupAll()
	{
		m_DeadAction.isDiedUxProp
			.Where(isOn => isOn)
			.Subscribe(_ =>
			{
				StopAllCoroutines();
				StartCoroutine(_Dead());
			});
		var vaeList = GetComponent<VariousAnimEvent>();
		vaeList.vaeStringFuncProp.Where(name => name == "stone_s")
			.Subscribe(name => 
			{
				m_MagicAnim.enabled = true;
				m_MagicAnim.Play("shoot", 0, 0.0f);
		});
		var vae = m_MagicAnim.GetComponent<VariousAnimEvent>();
		vae.vaeStringFuncProp.Where(name => name == "attack_s")
			.Subscribe(name =>
			{
				m_MagicCollider.enabled = true;
			});
		vae.vaeStringFuncProp.Where(name => name == "attack_e")
			.Subscribe(name =>
			{
				m_MagicCollider.enabled = false;
			});
		vae.vaeStringFuncProp.Where(name => name == "dead")
			.Subscribe(name =>
			{
				StopAllCoroutines();
				m_DamageManager.CalcDamage(m_PlayerControler.GetComponent<AttackTarget>(), m_DeadWeapon, 1.0f);
			});
		m_MagicCollider.OnTriggerEnter2DAsObservable()
			.Where(collider => collider.gameObject.layer == PLAYER_LAYER)
			.Subscribe(_ =>
			{
				StopAllCoroutines();
				StartCoroutine(_StartHold());
			});
		// The body and the magic collider stay off until the player arrives and the magic's attack
		// event fires.
		m_Body.gameObject.SetActive(false);
		m_MagicCollider.enabled = false;
		StartCoroutine(_Init());
	}
	IEnumerator _Init()
	{
		yield return new WaitUntil(() => m_Collider2D.IsTouching(m_PlayerBody));
		m_Body.gameObject.SetActive(true);
		m_Animator.Play("in", 0, 0.0f);
		// ステートの書き込み待ち
		yield return null;
		yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);
		StartCoroutine(_Wait());
	}
	IEnumerator _Wait()
	{
		while (true)
		{
			m_Animator.Play("hold", 0, 0.0f);
			// Casts 5 units down from the player onto the Ground layer; with no hit, hit2d.point
			// stays at zero, so the magic sits at height m_OffsetMagicPosY.
			var hit2d = Physics2D.Linecast(m_PlayerBody.transform.position, m_PlayerBody.transform.position - Vector3.up * 5.0f, 1 << LayerMask.NameToLayer("Ground"));
			var pos = m_PlayerBody.transform.position.x * Vector3.right + (hit2d.point.y + m_OffsetMagicPosY) * Vector3.up;
			m_MagicAnim.transform.position = pos;
			yield return null;
			// The next round starts only after both the body and the magic animations reach their
			// end.
			while (m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
			{
				yield return null;
			}
			while (m_MagicAnim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
			{
				yield return null;
			}
		}
	}
	IEnumerator _StartHold()
	{
		// The collider goes off first so the same contact cannot start a second hold.
		m_MagicCollider.enabled = false;
		yield return CommonHold(m_HoldData);
		m_MagicAnim.enabled = false;
		m_MagicAnim.Play("shoot", 0, 0.0f);
		// Updating with zero time applies the first shoot frame at once, leaving the magic frozen
		// there while disabled.
		m_MagicAnim.Update(0.0f);
		m_MagicAnim.enabled = false;
		StartCoroutine(_Wait());
	}
	IEnumerator _Dead()
	{
		m_MagicCollider.enabled = false;
		m_MagicAnim.Play("shoot", 0, 0.0f);
		m_MagicAnim.Update(0.0f);
		m_MagicAnim.enabled = false;
		m_Animator.Play("dead", 0, 0.0f);
		yield break;
	}
}
