/*
 * Death process for a player-only animation. It finds the player by tag, forbids saving, sets
 * delegation on the player's control and stops movement. The coroutine plays m_AnimName from the
 * start, waits for it to end, shows the dead UI, starts m_AnimNameEnd, and raises game over after
 * one second. A blank name skips its step, so with both names blank the UI appears immediately.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;

namespace DeadProcess {
    public class PlayerAnimationAndGameOver : ProcessBase {
        [SerializeField, LabelText("死ぬ前アニメ")]
        public string m_AnimName;
        [SerializeField, LabelText("死んだ後アニメ")]
        public string m_AnimNameEnd;

        private PlayerControler m_PlayerControler;
        private PlayerManager m_PlayerManager;
        private UIManager m_UIManager;

        protected override void OnStartProcess ()
        {

            this.m_PlayerControler = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControler>();

            // 死んでいるので、セーブ禁止にしておく
            var sequenceManager = Finder.GetManager<SequenceManager>();
            sequenceManager.SetDefiniteDead();

            // プレイヤーの動作を失くす
            this.m_PlayerControler.GetComponent<DelegatableControl>().delegated = true;
            this.m_PlayerControler.GetComponent<MoveAction>().Move(0.0f);

            this.m_PlayerManager = Finder.GetManager<PlayerManager>();
            this.m_UIManager = Finder.GetManager<UIManager>();

            this.StartCoroutine(this._ExecCoroutine_GameOver());
        }

        IEnumerator _ExecCoroutine_GameOver ()
        {
            var amin = this.m_PlayerControler.GetComponent<Animator>();
			// 死亡時アニメがあるなら開始
			if (!string.IsNullOrWhiteSpace(this.m_AnimName))
			{
            	// Playing at normalized time 0 restarts the state even if it is already playing,
            	// and the next frame lets normalizedTime reflect it.
            	amin.Play(this.m_AnimName, 0, 0.0f);
	            yield return null;
				// 移行回収されるまでの間時間がかかるで待つ
            while (amin.GetCurrentAnimatorStateInfo (0).normalizedTime < 1.0f)
                yield return null;
			}

            // もういろいろやったので死亡扱い
            Finder.GetManager<SequenceManager>().SetDefiniteDead();

            // 次された時の処理
            m_UIManager.SetDeadUI( true );

			
			if (!string.IsNullOrWhiteSpace(this.m_AnimNameEnd))
			{
 	           amin.Play(this.m_AnimNameEnd, 0, 0.0f);
			}


            // m_AnimNameEnd is not waited on; game over follows after a fixed second whatever the
            // clip's length.
            yield return new WaitForSeconds( 1.0f );
            Finder.GetManager<PlayerManager>().RiseGameOver();
        }
    }
}
