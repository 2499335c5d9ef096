/*
 * Death by the eye beam. The player's physics are switched to Unity's Rigidbody2D, made kinematic
 * and halted, saving is forbidden, and the dead UI is shown at once. The coroutine then plays
 * "labiane_beam_dead" from its start and waits for it to finish and for m_DeadEndTime more
 * seconds. Finally it fades out through the UI camera's Glid component and, half a second later,
 * changes scene to "go_eye1" with "right" instead of raising game over.
 */
using UnityEngine;
using System.Collections.Generic;
using NORROVIO.Camera.PostProcess;
using Sirenix.OdinInspector;

namespace DeadProcess {
    public class NightMareEyeDead : ProcessBase {

        [SerializeField, LabelText("死亡後の待機時間")]
        public float m_DeadEndTime = 2.0f;

        public Animator marderAnimator { get; private set; } // プレイヤーに付いているアニメータ

        protected override void OnStartProcess()
        {
            StartCoroutine(this._ExecCoroutine_GameOver());
        }

        System.Collections.IEnumerator _ExecCoroutine_GameOver()
        {
            var _Glid = GameObject.FindWithTag( "UICamera" ).GetComponent<Glid>();

            var controler = this.playerControler.GetComponent<Rigidbody2D_Controler>();
            var rigidbody = this.playerControler.GetComponent<Rigidbody2D>();

            controler.SetUseUnityRigidbody2D();

            rigidbody.isKinematic = true;
            rigidbody.velocity = Vector2.zero;


            var animator = this.playerControler.GetComponent<Animator>();
            var sequenceManager = Finder.GetManager<SequenceManager>();
            // 死んでいるので、セーブ禁止にしておく
            sequenceManager.SetDefiniteDead();

            this.uiManager.SetDeadUI(true);

            // 最後に魔眼の設定を入れる
            // ビームモーションに当たったときの動き
            animator.Play ("labiane_beam_dead", 0, 0f );
            yield return null;

            // 移行回収されるまでの間時間がかかるで待つ
            yield return new WaitWhile(
                () => animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

            // 数刻待つ
            yield return new WaitForSeconds(this.m_DeadEndTime);
			_Glid.FadeOut ();
            yield return new WaitForSeconds(0.5f);

            sequenceManager.ChangeScene("go_eye1", "right");
        }
    }
}
