/*
 * Sets the MentionLaboratoryEnd save flag. After 1.5 seconds it waits for the player's body
 * collider to touch the elevator area, then starts the elevator animation. From then on,
 * LateUpdate carries the player with the elevator by its per-frame height change whenever the
 * player is not jumping. Once the elevator moves down, it also lowers the player's jump speeds to
 * 80% of their values when the ride began.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

using Sirenix.OdinInspector;

public class Laboratory1 : MonoBehaviour, ISequenceObserver
{
	#region フィールド

	[LabelText("エレベータ起動範囲")]
	public Collider2D m_ElevatorArea;
	[LabelText("エレベータアニメ")]
	public Animator m_ElevatorAnim;

	private PlayerControler m_PlayerControler;

	private float m_AnimatorPositionY;
	private bool m_IsStartFollowElevator;

	private float m_JumpSpeedInit;
	private float m_JumpSpeedSustain;
	#endregion

	#region メソッド

	public void NotifyManagerSetupEnded()
	{
		Finder.GetManager<DataManager>().saveData.SetFlag(FlagID.MentionLaboratoryEnd, true);
		StartCoroutine(ExecCoroutine());
	}

	/// <summary>コルーチンで実行する処理</summary>
	private IEnumerator ExecCoroutine()
	{
		var player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControler>();
		var playerBody = player.transform.Find("body").GetComponent<Collider2D>();
		m_PlayerControler = player;

		yield return new WaitForSeconds(1.5f);
		yield return new WaitUntil(() => m_ElevatorArea.IsTouching(playerBody));

		m_ElevatorAnim.Play("elevator_start");
		m_AnimatorPositionY = m_ElevatorAnim.transform.position.y;
		m_IsStartFollowElevator = true;
		// The reduced jump speeds are worked out once, at ride start, and applied by LateUpdate
		// only on frames where the elevator moves down.
		m_JumpSpeedInit = m_PlayerControler.jumpSpeedInit * 0.8f;
		m_JumpSpeedSustain = m_PlayerControler.jumpSpeedSustain * 0.8f;
	}

	/// <summary>
	/// LateUpdate runs after the animator has moved the elevator this frame, so the height read
	/// here is the current one.
	/// </summary>
	private void LateUpdate()
	{
		if (!m_IsStartFollowElevator)
		{
			return;
		}

		// Height change since the last frame. For example, an elevator at 3.0 that was at 3.2
		// gives moveY -0.2, and a grounded player is moved down 0.2.
		var moveY = m_ElevatorAnim.transform.position.y - m_AnimatorPositionY;
		if (moveY < 0f)
		{
			m_PlayerControler.jumpSpeedInit = m_JumpSpeedInit;
			m_PlayerControler.jumpSpeedSustain = m_JumpSpeedSustain;
		}
		if (!m_PlayerControler.GetComponent<JumpAction>().isJumping)
		{
			m_PlayerControler.transform.Translate(0, moveY, 0);
		}

		m_AnimatorPositionY = m_ElevatorAnim.transform.position.y;
	}

	#endregion
}
