/*
 * Player death process configured from the inspector. OnStartProcess chooses the Animator (the
 * assigned one, else the weapon owner's) and forbids saving through SequenceManager. It then stops
 * horizontal movement, either at once or when an ongoing jump lands, pauses the behaviour player
 * unless it opts out, and starts the game-over coroutine. That coroutine plays the start animation
 * (or only hides the player's sprites), any extra animations and the loop animation. It then
 * either spawns a SceneChangeAndDead or shows the dead UI and raises game over one second later.
 * Mode decides whether each animation value is a bool parameter, a trigger or a state name.
 */
using System.Collections;
using UnityEngine ;
using System.Collections.Generic ;
using Sirenix.OdinInspector;
using UniRx;

namespace DeadProcess {
	
	public class AnimationAndGameOver : ProcessBase
	{
		public enum Mode 
		{
			boolean,
			trigger,
			name,
		}

		/// <summary>
		/// AllEnd shows the dead UI after every animation and the optional m_BeforeRedFlashTime
		/// wait. StartRedflashBeforeLoop shows it right after the start animation, before the loop
		/// animation begins.
		/// </summary>
		public enum GameOverTiming
		{
			AllEnd,
			StartRedflashBeforeLoop
		}

		public Mode mode ;

		[SerializeField ,LabelText ("開始アニメ")]
		public string animValue ;

		[SerializeField, LabelText("追加開始アニメ")]
		public bool m_IsAdditiveAnimValue = false;

		[SerializeField, LabelText("追加アニメ一覧"), EnableIf("m_IsAdditiveAnimValue")]
		public string[] m_AdditiveAnimValue;

		[SerializeField, LabelText("アニメ後のLoopアニメ(フラッシュ後)")]
		public string animValueEnd ;

		public Animator marderAnimator { get; private set; } // プレイヤーに付いているアニメータ

		public AudioClip deadVoice;

		public AudioClip deadVoice_Loop;
		[SerializeField, LabelText("アニメとフラッシュの間の時間")]
		public float m_BeforeRedFlashTime;
		[SerializeField, LabelText("ジャンプしてる間移動継続フラグ")]
		public bool m_MoveWhileJump;

		[SerializeField, LabelText("シーンチェンジフラグ")]
		public bool m_ChangeScene;

		[SerializeField, LabelText("シーンチェンジ時のパラメータ"), EnableIf("m_ChangeScene")]
		public SceneChangeAndDead.Param m_SceneChangeParam;

		[SerializeField, LabelText("死亡時デフォルトボイス使う")]
		public bool m_UseDefaultDeadVoice;

		[SerializeField, LabelText("再生アニメータ")]
		public Animator m_MarderAnimator = null;

		[SerializeField, LabelText("ゲームオーバー演出")]
		public GameOverTiming m_GameOverTiming = GameOverTiming.AllEnd;

		protected override void OnStartProcess ()
		{
			if (this.m_MarderAnimator == null) {
			this.marderAnimator = this.weaponOwner.GetComponent<Animator>(); 
			}
			else
			{
				this.marderAnimator = this.m_MarderAnimator;
			}
			var moveAction = this.weaponOwner.GetComponent<MoveAction>();
			var jumpAction = this.weaponOwner.GetComponent<JumpAction>();

			// 確実な死亡だからセーブ禁止セット
			var manager = Finder.GetManager<SequenceManager>();
			manager.SetDefiniteDead();

			if (moveAction != null) {
				// With the flag set and the player mid-jump, movement carries on until the jump's
				// reactive flag reports false, and only then is it set to zero.
				if (this.m_MoveWhileJump && jumpAction != null && jumpAction.isJumping) {
				jumpAction.isJumpingRxProp.Subscribe((isJump) => {
					if (!isJump) 
					{
						moveAction.Move(0.0f);	
					}
				});
				}
				else
				{
					moveAction.Move(0.0f);
				}
			}

			if (this.behaviourPlayer != null && !behaviourPlayer.dontPauseByPlayerDead)
				this.behaviourPlayer.pause = true;

			StartCoroutine(this._ExecCoroutine_GameOver());
		}

		IEnumerator _ExecCoroutine_GameOver()
		{
			// With no start animation, the sprites are hidden at once and neither death voice
			// plays.
			if (!string.IsNullOrEmpty(this.animValue)) {
				yield return StartCoroutine(_MainAnimation());
			}
			else
			{
				var sprites = this.playerControler.GetComponentsInChildren<SpriteRenderer>();
				foreach(var i in sprites)
				{
					i.enabled = false;
				}
			}

			if (m_GameOverTiming == GameOverTiming.StartRedflashBeforeLoop)
			{
				uiManager.SetDeadUI(true);
			}

			if (!string.IsNullOrEmpty (this.animValueEnd)) {
				switch (this.mode) {
				case Mode.boolean:
					this.marderAnimator.SetBool (animValueEnd, true);
					break;
				case Mode.trigger:
					this.marderAnimator.SetTrigger (animValueEnd);
					break;
				case Mode.name:
					this.marderAnimator.Play (animValueEnd);
					break;
				}
			}

			// Default.ExecCoroutine_GameOver plays DeadAction.deadVoice only when it is non-null,
			// so clearing it here silences that voice.
			if(!m_UseDefaultDeadVoice)
				this.playerControler.GetComponent<DeadAction> ().deadVoice = null;

			// The pre-flash delay applies only in AllEnd mode.
			if (m_GameOverTiming == GameOverTiming.AllEnd && m_BeforeRedFlashTime > 0.0f)
			{
				yield return new WaitForSeconds(m_BeforeRedFlashTime);
			}

			// On a scene change, this coroutine neither shows the dead UI in AllEnd mode nor
			// raises game over. The new object is parented under DamageManager and given the
			// configured parameters.
			if (m_ChangeScene)
			{
				var go = new GameObject("SceneChangeAndDead").AddComponent<SceneChangeAndDead>();;
				go.transform.parent = Finder.GetManager<DamageManager>().transform;
				go.param = this.m_SceneChangeParam;
				go.Exection();
			}
			else
			{
				if (m_GameOverTiming == GameOverTiming.AllEnd)
				{
					uiManager.SetDeadUI(true);
				}
				yield return new WaitForSeconds(1.0f);
				playerManager.RiseGameOver();
			}
		}

		IEnumerator _MainAnimation ()
		{

			switch (this.mode) {
			case Mode.boolean:
				this.marderAnimator.SetBool (animValue, true);
				break;
			case Mode.trigger:
				this.marderAnimator.SetTrigger (animValue);
				break;
			case Mode.name:
				this.marderAnimator.Play (animValue);
				break;
			}

			var sprites = this.playerControler.GetComponentsInChildren<SpriteRenderer>();
			foreach(var i in sprites)
			{
				i.enabled = false;
			}
			// One frame passes before the voice and another before polling, so normalizedTime is
			// read from the newly entered state rather than the previous one.
			yield return null ;
			if (this.deadVoice != null) {
                soundManager.PlaySE(SOUND_TYPE.VOICE, this.deadVoice);
            }

			yield return null ;
			while (this.marderAnimator.GetCurrentAnimatorStateInfo (0).normalizedTime < 1.0f)
				yield return null;

			// Blank entries are skipped. Every extra value is sent in the same frame, then the
			// coroutine waits a frame and until the current state finishes.
			if (m_IsAdditiveAnimValue && m_AdditiveAnimValue != null && m_AdditiveAnimValue.Length > 0)
			{
				foreach(var i in this.m_AdditiveAnimValue)
				{
					if (!string.IsNullOrWhiteSpace(i))
					{
						switch (this.mode) {
							case Mode.boolean:
								this.marderAnimator.SetBool (i, true);
								break;
							case Mode.trigger:
								this.marderAnimator.SetTrigger (i);
								break;
							case Mode.name:
								this.marderAnimator.Play (i);
								break;
						}
					}
				}
				yield return null;
				yield return new WaitWhile(()=> this.marderAnimator.GetCurrentAnimatorStateInfo (0).normalizedTime < 1.0f);
			}

			// The loop voice plays after all animations end, whether or not extra animations ran.
			if (this.deadVoice_Loop != null) {
                soundManager.PlaySE(SOUND_TYPE.VOICE, this.deadVoice_Loop);
			}


			yield break;
		}
	}
}
