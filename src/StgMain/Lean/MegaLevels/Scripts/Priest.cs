/*
 * Drives a priest enemy whose stingers each turn their own "attack" child collider on at their
 * "Start" animation event and off at "End". Once the player touches m_Collider2D, or StartBattle
 * is called, it replays its attack animation endlessly at random intervals. Its own death plays
 * "dead", and the player's death stops the loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using Sirenix.OdinInspector;

public class Priest : EnemyBase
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
	[LabelText("棘")]
	public VariousAnimEvent[] m_StingerArray;
	[LabelText("待機時間")]
	public Vector2 m_WaitTime = new Vector2(1.0f, 2.0f);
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
		for (int i = 0; i < m_StingerArray.Length; i++)
		{
			var vae = m_StingerArray[i];
			var attack = vae.transform.Find("attack").GetComponent<Collider2D>();
			attack.enabled = false;
			vae.vaeStringFuncProp.Subscribe(
				name =>
				{
					switch (name)
					{
						case "Start": attack.enabled = true; break;
						case "End": attack.enabled = false; break;
					}
				});
		}

		m_DeadAction.isDiedUxProp
			.Where(isOn => isOn)
			.Subscribe(_ => 
			{
				StopAllCoroutines();
				StartCoroutine(_Dead());
			});
		m_PlayerDeadAction.isDiedUxProp
			.Where(isDead => isDead)
			.Subscribe(isDead =>
			{
				StopAllCoroutines();
			});

		// Flags each stinger's PriestEdge to play its spawn animation whenever it is enabled
		// later.
		for (int i = 0; i < m_StingerArray.Length; i++)
		{
			m_StingerArray[i].GetComponent<PriestEdge>().playSpawnAnimation = true;
		}

		StartCoroutine(_Wait());
	}
	public void StartBattle()
	{
		StartCoroutine(_Attack());
	}
	IEnumerator _Wait()
	{
		if (m_Collider2D == null)
		{
			yield break;
		}

		yield return new WaitUntil(() => m_Collider2D.IsTouching(m_PlayerBody));

		StartCoroutine(_Attack());
	}
	IEnumerator _Attack()
	{
		while (true)
		{
			// Random pause between m_WaitTime.x and m_WaitTime.y, which is 1 to 2 seconds by
			// default.
			yield return new WaitForSeconds(Random.Range(m_WaitTime.x,m_WaitTime.y));

			// One frame lets the Animator switch to "attack" before its normalizedTime is read.
			m_Animator.Play("attack", 0, 0.0f); yield return null;
			yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

		}
	}
	IEnumerator _Dead()
	{

		m_Animator.Play("dead", 0, 0.0f);
		yield break;
	}
}
