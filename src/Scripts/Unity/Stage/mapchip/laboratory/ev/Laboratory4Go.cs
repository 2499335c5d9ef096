/*
 * Plays one of several staged death sequences once the stage managers report that setup has ended,
 * then raises game over. _GameOver reads the GAMEOVER_NAME stage string and picks the Data entry
 * whose m_DataName equals it, falling back to the first entry. It activates only that entry's
 * animator, clears the string and binds the player. It then runs the Mukade or Kaodango coroutine
 * on the entry; both drive the entry's animator through go1, go2 (and go3 for Kaodango), swap the
 * dead portrait and end with PlayerManager.RiseGameOver. With no entries at all, game over is
 * raised at once.
 */
using Sirenix.OdinInspector;
using System.Collections;
using UnityEngine;

/// <summary>
/// 研究所 死亡演出
/// </summary>
public class Laboratory4Go : MonoBehaviour, ISequenceObserver
{
    /// <summary>
    /// Selects which coroutine _GameOver runs for an entry; any value other than Mukade takes the
    /// Kaodango path.
    /// </summary>
    public enum ProcType {
        Kaodango, // ハーフゲロ顔ダンゴ
        Mukade, // クーロン脚
    }
    /// <summary>
    /// One selectable sequence; m_DataName is compared with the GAMEOVER_NAME stage string to
    /// choose the entry.
    /// </summary>
    [System.Serializable]
    public class Data
    {
        [LabelText("シーン情報")]
        public string m_DataName;

        [LabelText("アニメータ")]
        public Animator m_Animator;
        [LabelText("変更立ち絵")]
        public Sprite m_Sprite;

        [LabelText("変更立ち絵2")]
        public Sprite m_Sprite2;

        [LabelText("演出種類")]
        public ProcType m_ProcType;
        /// <summary>
        /// Read only by the Kaodango path, as the seconds between starting go3 and raising game
        /// over; the inspector shows it only for that type.
        /// </summary>
        [ShowIf("@m_ProcType == ProcType.Kaodango")]
        [LabelText("go3からゲームオーバーまでの時間")]
        public float m_BeforeGameOverTimeOnGo3;
    }

    public Data[] m_Datas;
    /// <summary>
    /// Read only by the Mukade path: seconds after go1 starts before any key press can end that
    /// stage.
    /// </summary>
    [LabelText("入力受付までの時間")]
    public float m_Go1_InputTime;
    private const HashConst.StageStringConst.ID GameOverNameID = HashConst.StageStringConst.ID.GAMEOVER_NAME;

    public void NotifyManagerSetupEnded()
    {
        // An inactive object starts nothing, so only an enabled sequence object runs after setup.
        if(this.gameObject.activeSelf)
        {
            StartCoroutine(_GameOver());
        }
    }

    /// <summary>
    /// ゲームオーバー演出
    /// </summary>
    /// <returns></returns>
    private IEnumerator _GameOver()
    {
        var stageHash = Finder.GetManager<DataManager>().StageHash;

        var gameOverName = stageHash.GetString(GameOverNameID);
        //なかった場合はいつも通り動く
        if (m_Datas == null || m_Datas.Length == 0)
        {
            Finder.GetManager<PlayerManager>().RiseGameOver();
            yield break;
        }

        // Fallback used when the name is empty or matches no entry.
        Data selectData = m_Datas[0];

        if (!string.IsNullOrEmpty(gameOverName))
        {
            // Example: entries A and B with gameOverName B deactivates A's animator object,
            // activates B's and selects B. If several entries match, each stays active and the
            // last one is selected; entries with a null animator are skipped and left as they are.
            for (int i = 0; i < m_Datas.Length; i++)
            {
                var data = m_Datas[i];
                if( data == null || data.m_Animator == null )
                {
                    continue;
                }

                //アニメーションさせる対象を絞る
                if (data.m_DataName == gameOverName)
                {
                    selectData = data;
                    data.m_Animator.gameObject.SetActive(true);
                    continue;
                }

                data.m_Animator.gameObject.SetActive(false);
            }
            // When nothing matched, the loop has deactivated every animator, so this re-enables
            // the fallback entry's.
            selectData.m_Animator.gameObject.SetActive(true);
        }

        // Cleared after use, so a later run with no new name skips the loop and takes the first
        // entry, with the animators left as the scene has them.
        stageHash.SetString(GameOverNameID, string.Empty);

        GameObject player = GameObject.FindGameObjectWithTag("Player");
        //プレイヤーを拘束せざるを得ない
        player.GetComponent<PlayerControler>().Bind(this.gameObject);

        var type = selectData.m_ProcType;
        if (type == ProcType.Mukade)
        {
            yield return StartCoroutine(MukadeProc(selectData));
        }
        else
        {
            yield return StartCoroutine(KaoDangoProc(selectData));
        }
    }


    /// <summary>
    /// 顔ダンゴ演出
    /// </summary>
    private IEnumerator KaoDangoProc(Data data)
    {
        //プレイヤーを拘束せざるを得ない
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        player.GetComponent<PlayerControler>().Bind(this.gameObject);

        UIManager uiMgr = Finder.GetManager<UIManager>();
        uiMgr.UiLabine.SetDeadSprite(data.m_Sprite);

        data.m_Animator.Play("go1");
        yield return null;

        // The frame yielded after Play lets the Animator switch to go1 before its state info is
        // polled; normalizedTime reaching 1.0 means the state has played through once.
        yield return new WaitWhile(()=> data.m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f );

        data.m_Animator.Play("go2");
        yield return null;
        yield return new WaitWhile(()=> data.m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f );

        // The portrait passed to PlayerManager and the dead UI are set only after go2 has
        // completed.
        Finder.GetManager<PlayerManager>().deadUI_Sprite = data.m_Sprite;
        uiMgr.SetDeadUI(true);

        data.m_Animator.Play("go3");
        // go3 itself is not waited on; the fixed m_BeforeGameOverTimeOnGo3 delay alone decides
        // when game over fires.
        yield return new WaitForSeconds(data.m_BeforeGameOverTimeOnGo3);

        Finder.GetManager<PlayerManager>().RiseGameOver();
    }

    /// <summary>
    /// 百足演出
    /// </summary>
    /// <returns></returns>
    private IEnumerator MukadeProc(Data data)
    {
        //プレイヤーを拘束せざるを得ない
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        player.GetComponent<PlayerControler>().Bind(gameObject);

        var transitionMgr = Finder.GetManager<TransitionManager>();
        var uiMgr = Finder.GetManager<UIManager>();
        var inputMgr = Finder.GetManager<InputManager>();
        var soundMgr = Finder.GetManager<SoundManager>();

        data.m_Animator.Play("go1");
        uiMgr.UiLabine.SetDeadSprite(data.m_Sprite);

        yield return new WaitForSeconds(m_Go1_InputTime);
        // Input is ignored until m_Go1_InputTime seconds have passed; after that, any key ends the
        // go1 stage.
        yield return new WaitUntil(() => inputMgr.anyKeyDown);

        //フェードアウト開始
        transitionMgr.uiTrasition.fadeOutTime = 2.0f;
        transitionMgr.FadeOut();
        // Voice and SE fade over 1.7 seconds, which fits inside the 2-second screen fade set just
        // above.
        soundMgr.FadeGroup(SOUND_TYPE.VOICE, SOUND_FADE.OUT, 1.7f);
        soundMgr.FadeGroup(SOUND_TYPE.SE, SOUND_FADE.OUT, 1.7f);

        //次フレーム
        yield return null;
        yield return new WaitWhile(() => transitionMgr.isPlayingAnimation);

        //フェードアウト後の準備
        transitionMgr.uiTrasition.ResetSpeed();

        // With the screen fully faded out, leftover SE and voice are stopped, and then both groups
        // faded earlier are resumed before go2 plays.
        soundMgr.StopAllSound(SOUND_TYPE.SE);
        soundMgr.StopAllSound(SOUND_TYPE.VOICE);
        soundMgr.ResumeFadeGroup(SOUND_TYPE.VOICE);
        soundMgr.ResumeFadeGroup(SOUND_TYPE.SE);

        //自動でフェードイン開始
        data.m_Animator.Play("go2");
        // go2 starts under the fade-in with the second portrait, m_Sprite2.
        uiMgr.UiLabine.SetDeadSprite(data.m_Sprite2);
        transitionMgr.uiTrasition.fadeInTime = 2.0f;
        transitionMgr.FadeIn();

        //次フレーム
        yield return null;
        yield return new WaitWhile(() => transitionMgr.isPlayingAnimation);

        //フェードイン後の準備
        transitionMgr.uiTrasition.ResetSpeed();

        //動画終了待機
        yield return new WaitWhile(()=> data.m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f );

        // Game over is raised only after go2 has played through once, which comes after the
        // fade-in has finished.
        Finder.GetManager<PlayerManager>().RiseGameOver();
    }
}
