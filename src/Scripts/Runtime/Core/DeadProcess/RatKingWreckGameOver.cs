/*
 * Game-over sequence started from OnStartProcess as a coroutine. It plays the killer's hold
 * animation to its end and shows the dead UI. It then fades the UI grid effect and the screen
 * transition out, plays a second animation while the screen is dark, and sets the stand sprite.
 * After that it fades back in with a third animation and, after a final wait, raises game over on
 * PlayerManager.
 */
using QuickStart_PlayerSystem;
using Sirenix.OdinInspector;
using System.Collections;
using UnityEngine;

namespace DeadProcess
{
    public class RatKingWreckGameOver : ProcessBase
    {
        /// <summary>
        /// The three strings are state names played on layer 0 of the weapon owner's Animator.
        /// </summary>
        [LabelText("赤フラ前アニメーション")]
        public string m_HoldEnd = "hold_end";
        [LabelText("暗転時アニメーション")]
        public string m_HoldGo1 = "hold_go1";
        [LabelText("明転時")]
        public string m_HoldGo2 = "hold_go2";
        [LabelText("赤フラ後の待機時間")]
        public float m_AfterRedFlashWait = 1.0f;
        /// <summary>
        /// The two fade values are used as speeds for the UI transition Animator, not as durations:
        /// 2.0 plays the fade twice as fast, and 0.5 plays it half as fast.
        /// </summary>
        [LabelText("Glidのフェードアウト")]
        public float m_UiGlidFadeOut = 1.0f;
        [LabelText("Glidのフェードイン")]
        public float m_UiGlidFadeIn = 1.0f;
        [LabelText("Glid待ち")]
        public float m_GlidWait = 0.5f;
        [LabelText("フェードあけからGameOverまで")]
        public float m_GameOverWait = 2.0f;
        [LabelText("立ち絵")]
        public Sprite m_StandSprite;

        protected override void OnStartProcess()
        {
            StartCoroutine(this._ExecCoroutine_GameOver());
        }

        private IEnumerator _ExecCoroutine_GameOver()
        {
            var murderAnimator = weaponOwner.GetComponent<Animator>();
            var transitionManager = Finder.GetManager<TransitionManager>();
            yield return null;
            murderAnimator.Play(m_HoldEnd, 0, 0);
            // The frame skipped after Play lets GetCurrentAnimatorStateInfo report the new state,
            // so the wait is not ended by the previous state's time.
            yield return null;
            // normalizedTime reaches 1.0 at the end of the first pass through the state, so this
            // also ends for a looping state.
            yield return new WaitWhile(() => murderAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);
            uiManager.SetDeadUI(true);
            yield return new WaitForSeconds(m_AfterRedFlashWait);
            var glid = GameObject.FindWithTag("UICamera").GetComponent<NORROVIO.Camera.PostProcess.Glid>();
            var uiTrasitionAnimator = Finder.GetScriptWithTag<NORROVIO_UI.UI_Transition>("UI").GetComponent<Animator>();
            // The Animator's own speed is saved so it can be restored after each fade.
            var defaultSpeed = uiTrasitionAnimator.speed;
            uiTrasitionAnimator.speed = m_UiGlidFadeOut;
            glid.FadeOut();
            // The grid effect fades first, and the screen transition starts m_GlidWait seconds
            // later.
            yield return new WaitForSeconds(m_GlidWait);
            transitionManager.FadeOut();
            yield return null;
            // Polled every frame until TransitionManager reports its animation is done; the speed
            // is put back only after that.
            while (transitionManager.isPlayingAnimation)
            {
                yield return null;
            }
            uiTrasitionAnimator.speed = defaultSpeed;
            murderAnimator.Play(m_HoldGo1);
            yield return null;
            yield return new WaitWhile(() => murderAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);
            // The stand sprite is set only after the dark-screen animation finishes, before the
            // fade back in.
            uiManager.UiLabine.SetDeadSprite(m_StandSprite);
            murderAnimator.Play(m_HoldGo2);
            transitionManager.FadeIn();
            uiTrasitionAnimator.speed = m_UiGlidFadeIn;
            glid.FadeIn();
            yield return null;
            while (transitionManager.isPlayingAnimation)
            {
                yield return null;
            }
            uiTrasitionAnimator.speed = defaultSpeed;
            yield return new WaitForSeconds(m_GameOverWait);
            // Game over is raised m_GameOverWait seconds after the fade in completes.
            playerManager.RiseGameOver();
        }
    }
}
