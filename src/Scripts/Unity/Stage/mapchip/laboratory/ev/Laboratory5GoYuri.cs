/*
 * When setup ends, plays m_AnimationName, binds the player and shows m_SpriteAfter as the dead
 * portrait. It then waits for any running transition to finish, then for m_WaitInputAfter seconds,
 * then for a key press. Finally it sets a 2-second fade-out, raises a silent game over and changes
 * the scene to Laboratory6.
 */
using Sirenix.OdinInspector;
using System.Collections;
using UnityEngine;

public class Laboratory5GoYuri : MonoBehaviour, ISequenceObserver
{
    [LabelText("アニメ名")]
    public string m_AnimationName = "yuri_go2";

    [LabelText("ラビアン")]
    public Animator m_Animator;

    /// <summary>
    /// Seconds waited after the transition ends before a key press is accepted.
    /// </summary>
    [LabelText("ゲームオーバー")]
    public float m_WaitInputAfter = 3.0f;

    [LabelText("立ち絵(後)")]
    public Sprite m_SpriteAfter;
    public void NotifyManagerSetupEnded()
    {
        StartCoroutine(_GameOver());
    }

    private IEnumerator _GameOver()
    {
        var player = GameObject.FindGameObjectWithTag("Player");
        var playerController = player.GetComponent<PlayerControler>();

        var uiMgr = Finder.GetManager<UIManager>();

        TransitionManager transitionMgr = Finder.GetManager<TransitionManager>();
        PlayerManager playerMgr = Finder.GetManager<PlayerManager>();
        SequenceManager sequenceMgr = Finder.GetManager<SequenceManager>();
        InputManager inputMgr = Finder.GetManager<InputManager>();
        SoundManager soundMgr = Finder.GetManager<SoundManager>();
        m_Animator.Play(m_AnimationName, 0, 0.0f);

        //プレイヤーを拘束せざるを得ない
        playerController.Bind(this.gameObject);
        uiMgr.UiLabine.SetDeadSprite(m_SpriteAfter);
        yield return null;

        yield return new WaitWhile(() => transitionMgr.isPlayingAnimation);
        yield return new WaitForSeconds(m_WaitInputAfter);
        yield return new WaitUntil(() => inputMgr.anyKeyDown);

        //フェードアウト開始
        transitionMgr.uiTrasition.fadeOutTime = 2.0f;
        // fadeOutTime is set before RiseSilentGameOver and ChangeScene, and all three run in the
        // same frame.
        playerMgr.RiseSilentGameOver();
        sequenceMgr.ChangeScene("Laboratory6", string.Empty);
    }
}
