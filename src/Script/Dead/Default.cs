/*
 * Default death process. If a SceneChangeAndDead sits on the same object, a new one is created
 * under DamageManager with its parameters and executed. Otherwise the coroutine plays the death
 * motion, shows the dead UI and raises game over one second later. The static
 * ExecCoroutine_GameOver finds the player by the "Player" tag, waits for landing, and plays the
 * animation and voice. It then waits for the animation to end unless redFlashSoon is set.
 */
using System.Collections;
using UnityEngine ;
using UnityEngine .UI ;
using System.Collections.Generic ;

namespace DeadProcess
{

    /// <summary>
    /// 死ぬときのデフォルトの処理。
    /// 死亡モーション→即死亡になる
    /// </summary>
    public class Default : ProcessBase
    {
        public string animationName = "dead";
        public bool redFlashSoon = false;

        public SceneChangeAndDead m_SceneChangeAndDead = null;

        protected override void OnStartProcess()
        {
            // The field is overwritten from GetComponent on every start, so any inspector value is
            // replaced.
            this.m_SceneChangeAndDead = this.GetComponent<SceneChangeAndDead>();
            if(this.m_SceneChangeAndDead != null)
            {
                var go = new GameObject("SceneChangeAndDead").AddComponent<SceneChangeAndDead>();;
                go.transform.parent = Finder.GetManager<DamageManager>().transform;
                go.param = this.m_SceneChangeAndDead.param;
                go.Exection();    
            }
            else
            {
                StartCoroutine(this._ExecCoroutine_GameOver());
            }
        }

        IEnumerator _ExecCoroutine_GameOver()
        {
            yield return StartCoroutine(ExecCoroutine_GameOver(this.animationName, this.redFlashSoon));
			// With redFlashSoon false, the dead UI appears 0.3 s after the animation ends; with
			// true, it appears as soon as the animation starts.
			if (!redFlashSoon) {
				yield return new WaitForSeconds (0.3f);
			}

			uiManager.SetDeadUI (true);
			
			yield return new WaitForSeconds (1.0f);
			playerManager.RiseGameOver ();
        }

        public static IEnumerator ExecCoroutine_GameOver(string animationName, bool redFlashSoon = false)
        {
			GameObject player = GameObject.FindGameObjectWithTag ("Player");
			Animator _playerAnimator  = player.GetComponent<Animator> ();
			GroundChecker _groundChecker = player.GetComponent<GroundChecker> () ;
            BindedAction bindAct = player.GetComponent<BindedAction>();
            DeadAction _deadAction = player.GetComponent<DeadAction>();
            SoundManager _soundManager = Finder.GetManager<SoundManager>();

            // 空中だったら地面につくまで待つ
            if (!_groundChecker.isFoothold && !bindAct.isBinded)
            {
				// While the player is airborne and not bound, the "damaged" bool holds a hit pose
				// until GroundChecker reports footing. A bound player skips this wait.
				_playerAnimator.SetBool ("damaged", true);
				while (!_groundChecker.isFoothold) {
					yield return null;
				}
			}
			_playerAnimator.SetBool ("damaged", false);

			// 死亡モーション

			_playerAnimator.Play ( animationName );
			if ( _deadAction != null && _deadAction.deadVoice != null ) {
                _soundManager.PlaySE(SOUND_TYPE.VOICE, _deadAction.deadVoice);
			}

			// すぐ赤くする時はここでおしまい
			if (redFlashSoon) {
				yield break;
			}

			// 本来の死亡待ち
			yield return null;
			// The frame skipped just before lets the Animator enter the death state, so
			// normalizedTime here belongs to that animation.
			while (_playerAnimator.GetCurrentAnimatorStateInfo (0).normalizedTime < 1.0f)
				yield return null;
        }
    }
}
