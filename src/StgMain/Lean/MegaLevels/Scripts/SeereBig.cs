/*
 * Runs a hidden enemy that plays "in" when the player touches m_ColliderApeear, then waits for the
 * player to touch m_BindArea, which only BindArea_ON enables. The catch takes over the player's
 * control, marks the player dead and freezes this animator. Once the player is grounded, the
 * player's renderers are hidden and m_ActObject plays the capture in their place. After that
 * animation ends, the dead UI is shown with m_Sprite, and game over follows one second later.
 * MoveTest can optionally slide the light and eye toward the capture point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using UniRx;
using UniRx.Triggers;

public class SeereBig : EnemyBase
{
    [LabelText("出現ポイント")]
	public Collider2D m_ColliderApeear;
    [LabelText("拘束演出オブジェ")]
	public Animator   m_ActObject;
    [LabelText("拘束エリア")]
	public Collider2D m_BindArea;

    [LabelText("目の範囲")]
	public Vector2 m_EyeRange;
    [LabelText("光の範囲")]
	public Vector2 m_LightRange;

    [LabelText("目")]
	public SpriteRenderer m_Eye;
    [LabelText("光")]
	public SpriteRenderer m_Light;

    [LabelText("光の移動速度")]
	public float m_Speed = 10;

    [LabelText("追従移動テスト")]
	public bool		  m_MoveTest;

    [LabelText("死亡時Sprite")]
	public Sprite m_Sprite;


	protected override void SetupAll()
	{
		m_BindArea.enabled = false;
		StartCoroutine(_Hide());
	}

	IEnumerator _Hide()
	{
		m_ActObject.gameObject.SetActive(false);
		m_Animator.Play("hide");
		yield return new WaitUntil(() => m_ColliderApeear.IsTouching(m_PlayerBody));
		m_Animator.Play("in");
		yield return null;

		yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);
		m_Animator.Play("wait");

		yield return new WaitUntil(() => m_BindArea.IsTouching(m_PlayerBody));
		m_PlayerControler.GetComponent<DelegatableControl>().delegated = true;
		m_PlayerControler.GetComponent<MoveAction>().Move(0);
		Finder.GetManager<PlayerManager>().stateDead = true;
		m_Animator.enabled = false;

		var groundChecker = m_PlayerControler.GetComponent<GroundChecker>();

		//地面に着地
		var pos = m_PlayerBody.transform.position.x * Vector3.right + m_ActObject.transform.position.y * Vector3.up;
		m_ActObject.transform.position = pos;

		//初期化 とりあえず追いかけさせましょう
		if (m_MoveTest)
		{ 
			StartCoroutine(MoveTest());
		}

		yield return new WaitUntil(() => groundChecker.isGround);

		// Every renderer under the player is hidden so that only the capture object shows the
		// player.
		var renderArray = m_PlayerControler.GetComponentsInChildren<Renderer>();
		foreach (var render in renderArray)
		{
			render.enabled = false;
		}
		m_ActObject.gameObject.SetActive(true);

		// One frame lets the act object's animator start before its normalizedTime is read.
		yield return null;
		yield return new WaitWhile(() => m_ActObject.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);
		m_ActObject.Play("hold_end", 0, 0.0f);

		Finder.GetManager<PlayerManager>().deadUI_AnimationName = string.Empty;
		Finder.GetManager<PlayerManager>().deadUI_Sprite = m_Sprite;
		Finder.GetManager<SequenceManager>().SetDefiniteDead();
		Finder.GetManager<UIManager>().SetDeadUI(true);

		yield return new WaitForSeconds(1.0f);
		Finder.GetManager<PlayerManager>().RiseGameOver();
	}
	IEnumerator MoveTest()
	{
		//ライト
		var diffLight = m_ActObject.transform.position.x - m_Light.transform.position.x;
		// The eye moves in step with the light, scaled by the ratio of the range widths. A light
		// shift of 4 with EyeRange (0, 1) and LightRange (0, 4) moves the eye 1, over 4 / m_Speed
		// seconds, which is 0.4 at the default of 10.
		var diffEye	  = diffLight * (m_EyeRange.y - m_EyeRange.x) / (m_LightRange.y - m_LightRange.x);
		var timeMax = Mathf.Abs(diffLight / m_Speed);

		var fromLightX = m_Light.transform.position.x;
		var fromEyeX = m_Eye.transform.position.x;

		var time = 0.0f;
		while (time < timeMax)
		{
			var diffEyeX  = Mathf.Lerp(0.0f, diffEye, time / timeMax);
			var diffLightX = Mathf.Lerp(0.0f, diffLight, time / timeMax);

			m_Eye.transform.position = m_Eye.transform.position.y * Vector3.up + (fromEyeX + diffEyeX) * Vector3.right;
			m_Light.transform.position = m_Light.transform.position.y * Vector3.up + (fromLightX + diffLightX) * Vector3.right;

			yield return null;
			time += Time.deltaTime;
		}

		// The loop stops short of the end, so both positions are set to their exact targets last.
		m_Eye.transform.position = m_Eye.transform.position.y * Vector3.up + (fromEyeX + diffEye) * Vector3.right;
		m_Light.transform.position = m_Light.transform.position.y * Vector3.up + (fromLightX + diffLight) * Vector3.right;
	}

	public void BindArea_ON()
	{
		m_BindArea.enabled = true;
	}
	public void BindArea_OFF()
	{
		m_BindArea.enabled = false;
	}
}
