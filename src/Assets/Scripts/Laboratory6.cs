/*
 * Runs a scripted scene in which the player must kill a slug, then loads the "Laboratory5" scene.
 * NotifyManagerSetupEnded starts the _GameOver coroutine. It locks player control, waits for the
 * player to land, fades in, then unlocks control. A UniRx subscription on the slug's death flag
 * plays the death sound and mask animation and sets a local flag. The coroutine polls that flag,
 * waits, and fades out the BGM and grid before changing scene.
 */
using NORROVIO.Camera.PostProcess;
using NORROVIO_UI;
using Enemy.Laboratory;
using Sirenix.OdinInspector;
using UnityEngine;
using UniRx;

/// <summary>
/// 実験6。ナメクジ死亡後Laboratory5へ遷移。
/// </summary>
public class Laboratory6 : MonoBehaviour, ISequenceObserver
{
	/// <summary> ナメクジ </summary>
	[LabelText("ナメクジ")]
	public HolySlug		m_HolySlug		= null;

	/// <summary> 死亡SE </summary>
	[LabelText("死亡時SE")]
	public AudioClip	m_AudioClip		= null;

	/// <summary> プレイヤの動けるようになるまでの時間 </summary>
	[LabelText("動けるまでの待ち")]
	public float		m_EnableMoveWait	= 1.0f;

	/// <summary> BossSlugのフェードイン等全ての処理が終わった後 </summary>
	public void NotifyManagerSetupEnded()
	{
		StartCoroutine( _GameOver() );
	}

	/// <summary> Enemyが死亡したのでゲームオーバー </summary>
	private System.Collections.IEnumerator _GameOver()
	{
		// Set on the manager before anything else, so the fade-in is the explicit FadeIn call
		// below, made only once the player is grounded.
		Finder.GetManager<SequenceManager>().manualFadeIn = true;

		// プレイヤの移動を無効化
		GameObject player = GameObject.FindGameObjectWithTag( "Player" );
		PlayerControler playerCtrl = player.GetComponent<PlayerControler>();
		var playerDeletgatable = player.GetComponent<DelegatableControl>();
		// Input stays locked from here until m_EnableMoveWait seconds after FadeIn starts.
		playerDeletgatable.delegated = true;

		var uiManager			= Finder.GetManager<UIManager>();
		var transitionManager	= Finder.GetManager<TransitionManager>();
		var sequenceManager		= Finder.GetManager<SequenceManager>();
		var soundManager		= Finder.GetManager<SoundManager>();

		GroundChecker groundChecker = playerCtrl.GetComponent<GroundChecker>();

		// Skips one frame before the first isGround check. If the player never lands, the
		// coroutine waits here forever.
		yield return null;
		yield return new WaitUntil( () => groundChecker.isGround );
		transitionManager.uiTrasition.fadeInTime = 2.0f;
		Finder.GetManager<TransitionManager>().FadeIn();
		yield return new WaitForSeconds( m_EnableMoveWait );

		// プレイヤの移動を有効化
		playerDeletgatable.delegated = false;

		// Guiマスク
		bool dead = false;
		// The Where filter drops false values, so only a death sets the captured dead flag. The
		// WaitUntil below polls that flag.
		m_HolySlug.GetComponent<DeadAction>().isDiedUxProp
			.Where( isDead => isDead )
			.Subscribe( _ => {
				dead = true;
				soundManager.PlaySE( SOUND_TYPE.SE, m_AudioClip );
				uiManager.UiLabine.maskAnimator.SetBool( "dead", true );
				uiManager.UiLabine.maskAnimator.Play( "DeadMask", 0, 0.0f );
			});

		// 待ち
		yield return new WaitUntil( () => dead );
		// With the defaults, the fades start 3 seconds after the death event fires.
		yield return new WaitForSeconds( m_WaitAfterSlugDied );

		// bgmをフェードアウト
		Finder.GetManager<SoundManager>().FadeOutBGM( 2.0f );

		// グリッドフェードアウト
		var glid = GameObject.FindWithTag( "UICamera" ).GetComponent<Glid>();
		// Scales the UI transition Animator's playback. m_GlidWait is the fixed wait before the
		// scene change, so it has to cover the darkening at this speed.
		Finder.GetScriptWithTag<UI_Transition>("UI").GetComponent<Animator>().speed = m_UiGlidFadeOut;
		glid.FadeOut();
		yield return new WaitForSeconds( m_GlidWait );
		// シーンをフェードアウト
		sequenceManager.ChangeScene( "Laboratory5" );
	}

	/// <summary> ナメクジ死亡後の待ち </summary>
	[LabelText("ナメクジ死亡後")] public float m_WaitAfterSlugDied = 3.0f;

	/// <summary> Glidをフェードアウトするアニメーションの速度 </summary>
	[LabelText("Glidのフェードアウト")] public float m_UiGlidFadeOut = 1.0f;

	/// <summary> Glidによる暗転時間。uiTrasitionの暗転時間に依存 </summary>
	[LabelText("Glid待ち")] public float m_GlidWait = 0.5f;
}
