/*
 * Plays a villager game-over scene that starts dark and is revealed by a fade-in done here rather
 * than by the sequence manager. The coroutine binds the player and sets manualFadeIn. It turns off
 * the player's DamageWaitVoice, blocks input, sets the portrait and records the game over with
 * PlayerManager. After half a second it ends loading and plays the sound animation to its end. It
 * then fades in over m_FadeInTime, resets the transition speed and holds for m_AfterFadeInTime.
 * Only at the very end does it hand the fade flag and input back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using NORROVIO.Camera.PostProcess;

using Sirenix.OdinInspector;

/***************************************************
 * @brief 村人のゲームオーバーシーケンス 鉄格子
 * 村人でゲームオーバーした時の牢獄シーンの演出をする
 ****************************************************/
public class GoVillagerFeCage : MonoBehaviour, ISequenceObserver
{
	#region フィールド

	/********************************
	 * フェードインにかける時間を格納する場所
	 ********************************/
	[LabelText("フェードインにかかる時間")]
	public float m_FadeInTime = 5f;

	/********************************
	 * SEの再生に使用するアニメーター
	 ********************************/
	[LabelText("SEの再生用のAnimator")]
	public Animator m_AnimatorSound;

	/********************************
	 * 立ち絵の格納場所
	 ********************************/
	[LabelText("立ち絵")]
	public Sprite m_Sprite;

	/********************************
	 * フェードイン後の入力待ち時間を格納する場所
	 ********************************/
	[LabelText("フェードイン後の入力時間")]
	public float m_AfterFadeInTime;

	#endregion

	#region externメソッド

	/********************************
	 * 準備終了通知
	 ********************************/
	public void NotifyManagerSetupEnded()
	{
		// Each call starts a separate run of the sequence, so a second notification would run two
		// overlapping sequences on the same managers.
		StartCoroutine(_GameOver());
	}

	#endregion

	#region privateメソッド

	/********************************
	 * ゲームオーバー演出
	 ********************************/
	private IEnumerator _GameOver()
	{
		/////////////////
		// ゲームオーバーの前提を定義
		/////////////////

		//観測開始
		var player = GameObject.FindWithTag("Player");
		var playerControler = player.GetComponent<PlayerControler>();
		// The player is bound to this object before the first yield, so the binding is in place
		// for the whole sequence.
		playerControler.Bind(gameObject, false);

		//ポストエフェクトのオブジェクト取得
				{
					var postEffectFeTrg = GameObject.FindWithTag("UICamera");
					var scr = postEffectFeTrg.GetComponent<Glid>();
				}
		var sequenceManager = Finder.GetManager<SequenceManager>();
		//フェードインのみ遷移であることを通知
		sequenceManager.manualFadeIn = true;

		var inputManager = Finder.GetManager<InputManager>();
		var transitionManager = Finder.GetManager<TransitionManager>();
		var uiManager = Finder.GetManager<UIManager>();
		var playerManager = Finder.GetManager<PlayerManager>();

		//入力、村人の絶命音を無効化
		{
			// The result is used without a null check, so the player object needs a
			// DamageWaitVoice component.
			var voice = player.GetComponent<DamageWaitVoice>();
			voice.enabled = false;
			// Input stays ignored for every wait below, including the fade-in and the hold after
			// it.
			inputManager.ignoreInput = true;
		}

		//立ち絵設定、ゲームオーバーカウンタの記録
		uiManager.UiLabine.SetDeadSprite(m_Sprite);
		// Sprite and game-over record are set while the screen is still dark, before the fade-in
		// shows the scene.
		playerManager.RiseGameOver();

		/////////////////
		// ゲームオーバーの前提を定義完了
		/////////////////

		//しばらく間を置く
		yield return new WaitForSeconds(0.5f);

		//フェードアウト未実施の遷移となるためloadingEndの実施は必要
		transitionManager.LoaddingEnd();

		//SEを再生する
		m_AnimatorSound.Play("go_sound", 0, 0f);

		//1フレ待たない限りisPlayingがtrueにならない
		yield return null;

		//sound再生中
		yield return new WaitWhile(()=>{ 	return m_AnimatorSound.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f;});

		//フェードインの遷移速度を変更
		transitionManager.uiTrasition.fadeInTime = m_FadeInTime;

		//速度指定してフェードイン
		transitionManager.FadeIn();

		//１フレ待たないとisPlayingがtrueにならない
		yield return null;

		//遷移中
		yield return new WaitWhile(()=>{ 	return transitionManager.isPlayingAnimation;});

		//補正してから遷移
		transitionManager.uiTrasition.ResetSpeed();

		//ゲームオーバー死体を表示したまま待つ
		yield return null;
		// m_AfterFadeInTime has no default value, so unless the inspector sets it, the sequence
		// ends one frame after the fade-in finishes.
		yield return new WaitForSeconds(m_AfterFadeInTime);

		//終了処理
		sequenceManager.manualFadeIn = false;
		// Both flags are restored only when the coroutine reaches its end; if the object is
		// deactivated mid-sequence, input stays ignored and manualFadeIn stays set.
		inputManager.ignoreInput = false;
	}

	#endregion
}
