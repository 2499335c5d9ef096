/*
 * Runs the boss-room intro as a coroutine, started once scene setup is reported through
 * ISequenceObserver. When the EndBossEvent save flag is set, a short path opens the curtain and
 * starts the BGM and the battle. It then puts the player at the continue point and fades in once
 * the player is grounded. Otherwise the full scene plays: the player walks in under script
 * control, the camera eases over, the curtain opens and the baby cries with a camera shake. After
 * that, control returns, the battle starts and the flag is set, so later runs take the short path.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Sirenix.OdinInspector;
using Effekseer;


// ビレッジのボス
public class VillageBoss : MonoBehaviour, ISequenceObserver
{
	[LabelText("赤ちゃん")]
	public BabyDan m_BabyDan;
	[LabelText("カーテン")]
	public Animator m_CurtainAnimator;
	[LabelText("イベント開始位置")]
	public Collider2D m_BeginEventCollision;
	[LabelText("立ち止まる位置")]
	public Collider2D m_MoveEndCollision;
	[LabelText("立ち止まってからカーテンアニメ再生まで")]
	public float m_WaitPlayCurtain;
	[LabelText("カメラ参照")]
	public CameraTransform m_CameraTrans;
	[LabelText("カメラの移動先")]
	public Transform m_CameraMovePosition;
	[LabelText("カメラ移動時間")]
	public float m_CameraMoveTime;
	[LabelText("カーテンのSE")]
	public AudioClip m_AudioClipCurtain;
	[LabelText("カーテン空いて泣くまで")]
	public float m_WaitTimeBeforeCry;
	[LabelText("赤ちゃんの泣き声SE")]
	public AudioClip m_AudioClipBabyCry;
	[LabelText("泣いてるときのカメラの揺れ")]
	public ShakeCameraParam m_ShakeCameraParam;
	[LabelText("泣きモーションのあとの待ち時間")]
	public float m_CryEndTime;
	[LabelText("コンティニュー時の開始位置")]
	public Transform m_ContinuePosition;
	[LabelText("BGM")]
	public AudioClip m_BGM;

	protected PlayerControler m_PlayerControler;
	protected Collider2D m_PlayerBody;

	void Awake()
	{
		// Needs an object tagged Player that has a PlayerControler and a child named body carrying
		// a Collider2D. The event colliders test for touches against that body collider.
		m_PlayerControler = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControler>();
		m_PlayerBody = m_PlayerControler.transform.Find("body").GetComponent<Collider2D>();
	}

	#region ISequenceObserver
	public void NotifyManagerSetupEnded()
	{
		StartCoroutine(_VillageBoss());
	}
	#endregion

	IEnumerator _VillageBoss()
	{
		var babyAnimator = m_BabyDan.GetComponent<Animator>();
		var dataManager = Finder.GetManager<DataManager>();
		var soundManager = Finder.GetManager<SoundManager>();
		var trasitionManager = Finder.GetManager<TransitionManager>();
		var manualFadeIn = dataManager.saveData.IsFlag(FlagID.EndBossEvent);

		// On the short path, manualFadeIn is set on the SequenceManager before the first yield,
		// and this coroutine calls FadeIn itself once the player has landed.
		if (manualFadeIn)
		{
			var sequenceManager = Finder.GetManager<SequenceManager>();
			sequenceManager.manualFadeIn = true;
		}

		yield return new WaitUntil(() => { return m_BabyDan.IsSetupComplete; });

		if (dataManager.saveData.IsFlag(FlagID.EndBossEvent))
		{
			m_CurtainAnimator.Play("curtain_open", 0, 0.0f);

			// BGM 再生
			soundManager.PlaySE(SOUND_TYPE.BGM, m_BGM);
			m_BabyDan.StartBattle();

			// Casting to Vector2 drops the continue point's z, and the player's own z is added
			// back. For example, a point at (10, 2, 5) with player z -1 gives (10, 2, -1).
			m_PlayerControler.transform.position = (Vector3)(Vector2)m_ContinuePosition.transform.position + Vector3.forward * m_PlayerControler.transform.position.z; ;

			// 接地するまで待つ
			yield return null;

			var groundChecker = m_PlayerControler.GetComponent<GroundChecker>();

			yield return new WaitUntil(() => { return groundChecker.isGround; });

			trasitionManager.FadeIn();

		}
		else
		{

			m_CurtainAnimator.Play("default", 0, 0.0f);

			yield return new WaitUntil(() => { return m_BeginEventCollision.IsTouching(m_PlayerBody); });

			// Marks the player's control as delegated, then walks the player at its own moveSpeed
			// until the stop collider is touched.
			m_PlayerControler.GetComponent<DelegatableControl>().delegated = true;
			m_PlayerControler.GetComponent<MoveAction>().Move(m_PlayerControler.moveSpeed);

			yield return new WaitUntil(() => { return m_MoveEndCollision.IsTouching(m_PlayerBody); });

			m_PlayerControler.GetComponent<MoveAction>().Move(0.0f);

			// カメラ移動
			var after_pos = (Vector2)m_CameraMovePosition.position;
			var befor_pos = m_CameraTrans.position;

			float time = 0;

			m_CameraTrans.GetComponent<DelegatableControl>().delegated = true;

			while (time < m_CameraMoveTime)
			{
				// Sine ease-out: at half of m_CameraMoveTime the rate is sin(π/4) ≈ 0.71. The loop
				// can end before the rate reaches 1, so the camera is set to the exact target
				// after it.
				var rate = Mathf.Sin((time / m_CameraMoveTime) * Mathf.PI * 0.5f);
				m_CameraTrans.position = Vector2.Lerp(befor_pos, after_pos, rate);
				yield return null;
				time += Time.deltaTime;
			}

			m_CameraTrans.position = after_pos;

			// カーテンアニメ再生
			yield return new WaitForSeconds(m_WaitPlayCurtain);
			m_CurtainAnimator.Play("curtain_open", 0, 0.0f);
			// One frame passes after Play so the animator is in the new state before its
			// normalizedTime is checked.
			yield return null;
			soundManager.PlaySE(SOUND_TYPE.SE, m_AudioClipCurtain);

			yield return new WaitWhile(() => m_CurtainAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

			// 赤ちゃん泣き声
			yield return new WaitForSeconds(m_WaitTimeBeforeCry);
			soundManager.PlaySE(SOUND_TYPE.SE, m_AudioClipBabyCry);
			GameObject.FindWithTag("MainCamera").GetComponent<ShakeCamera>().CallShake(ShakeCamera.TypeShake.NORMAL, m_ShakeCameraParam);
			babyAnimator.Play("cry");
			yield return null;

			yield return new WaitWhile(() => babyAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);
			yield return new WaitForSeconds(m_CryEndTime);

			// BGM 再生
			soundManager.PlaySE(SOUND_TYPE.BGM, m_BGM);

			m_PlayerControler.GetComponent<DelegatableControl>().delegated = false;
			m_CameraTrans.GetComponent<DelegatableControl>().delegated = false;

			m_BabyDan.StartBattle();
			dataManager.saveData.SetFlag(FlagID.EndBossEvent, true);
		}
	}
}
