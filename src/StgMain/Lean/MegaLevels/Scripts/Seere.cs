/*
 * Runs a grab enemy that waits for the player to touch m_AttackArea, which is off at setup and
 * switched by ColliderOn and ColliderOff. It then plays "hold_attack" and slides toward the ground
 * point under the player, keeping its offset from m_BaseTrs. Finally it runs CommonHold and, if
 * the player survives, plays "dead" and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using UniRx;
using UniRx.Triggers;

public class Seere : EnemyBase
{
    [LabelText("攻撃開始のあたり判定")]
	public Collider2D m_AttackArea;
	public Transform m_BaseTrs;
	public HoldData m_HoldData = null;
	public float m_Speed = 10.0f;

	protected override void SetupAll()
	{
		m_AttackArea.enabled = false;
		StartCoroutine(_Wait());
	}
	IEnumerator _Wait()
	{
		yield return new WaitUntil(() => m_AttackArea.IsTouching(m_PlayerBody));
		m_Animator.Play("hold_attack");
		yield return null;
		yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

		var posFrom = m_BaseTrs.position;
		var posTo = GetPosTo();
		var offset = transform.position - m_BaseTrs.position;

		var length = Vector3.Distance(posFrom, posTo);

		// Travel time is the starting distance over speed: 5 units at a speed of 10 takes 0.5
		// seconds. The target is re-read every frame, but the time budget is not.
		var timeMax = length / m_Speed;
		var time = 0.0f;

		while (time < timeMax)
		{
			posTo = GetPosTo();
			transform.position = Vector3.Lerp(posFrom, posTo, time / timeMax) + offset;

			time += Time.deltaTime;
			yield return null;
		}

		yield return StartCoroutine(CommonHold(m_HoldData));
		if (m_PlayerDeadAction.isDied)
		{
			yield break;
		}

		m_Animator.Play("dead");
		yield return null;
		yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

		Destroy(gameObject);
	}
	Vector3 GetPosTo()
	{
		var hit2d = Physics2D.Linecast(m_PlayerBody.transform.position, m_PlayerBody.transform.position - Vector3.up * 5.0f, 1 << LayerMask.NameToLayer("Ground"));
		var pos = m_PlayerBody.transform.position.x * Vector3.right + hit2d.point.y * Vector3.up;
		return pos;
	}
	void ColliderOn()
	{
		m_AttackArea.enabled = true;
	}
	void ColliderOff()
	{
		m_AttackArea.enabled = false;
	}
}
