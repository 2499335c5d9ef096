/*
 * Runs a room where a slug eats the player. Setup plays the room BGM, disables the player's
 * shooting and hammer, and sets the stand sprite. It also fades in and maps the slug's "ON" and
 * "OFF" animation events to enabling and disabling its damage collider. An endless coroutine waits
 * for the player to enter the attack range and plays hold_attack. Each frame until that animation
 * ends, it checks whether the damage collider touches the player. On contact the player is bound,
 * the hold and eye animations play, and the scene changes to Sanctuary10.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Sirenix.OdinInspector;

public class Sanctuary9 : MonoBehaviour, ISequenceObserver
{
    [LabelText("変更する開始時立ち絵")]
    public Sprite m_MainSprite;
    [LabelText("ナメクジの攻撃開始判定")]
    public Collider2D m_SlugAttackCollider;
    [LabelText("ナメクジの攻撃あたり判定")]
    public Collider2D m_SlugDamegeCollider;
    [LabelText("ナメクジ")]
    public Animator m_SlugAnimator;
    [LabelText("目")]
    public Animator m_NightmareEyeAnimator;
    [LabelText("BGMのフェードアウト時間")]
    public float m_BGMFadeTime = 2.0f;
    [LabelText("ダミールームBGM")]
    public AudioClip m_BGM;


    private SoundManager m_SoundManager;

    protected PlayerControler m_PlayerControler;
    protected Collider2D m_PlayerBody;

    public void NotifyManagerSetupEnded()
    {
        Finder.GetManager<SoundManager>().PlaySE(SOUND_TYPE.BGM, m_BGM);

        m_PlayerControler = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControler>();

        m_PlayerControler.DisableShoot = true;
        m_PlayerControler.DisableHammer = true;
        m_PlayerBody = m_PlayerControler.transform.Find("body").GetComponent<Collider2D>();
        Finder.GetManager<SequenceManager>().manualFadeIn = true;

        Finder.GetManager<UIManager>().UiLabine.SetDeadSprite(m_MainSprite);

        m_SoundManager = Finder.GetManager<SoundManager>();
        Finder.GetManager<TransitionManager>().FadeIn();

        // Any event string other than "ON" or "OFF" is ignored.
        m_SlugAnimator.GetComponent<VariousAnimEvent>().vaeStringFuncProp.Subscribe((name) =>
        {
            switch (name)
            {
                case "ON":
                    m_SlugDamegeCollider.enabled = true;
                    break;
                case "OFF":
                    m_SlugDamegeCollider.enabled = false;
                    break;
            }
        });

        StartCoroutine(ExecCoroutine());
    }

    // 攻撃の処理
    private IEnumerator ExecCoroutine()
    {
        // The damage collider stays off until the attack animation sends "ON".
        m_SlugDamegeCollider.enabled = false;
        m_SlugAnimator.Play("wait");
        // Each pass runs one attack, so after an attack misses the slug waits for the player to
        // enter range again.
        while (true)
        {
            yield return StartCoroutine(ExecCoroutineOneAttack());
        }
    }

    private IEnumerator ExecCoroutineOneAttack()
    {
        yield return new WaitUntil(() => { return m_SlugAttackCollider.IsTouching(m_PlayerBody); });
        m_SlugAnimator.Play("hold_attack");
        // A frame lets hold_attack start before its normalizedTime is checked.
        yield return null;

        while (true)
        {
            // 攻撃動作終了済み
            if (m_SlugAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                m_SlugAnimator.Play("wait");

                yield break;
            }

            // たべられるよ
            if (m_SlugDamegeCollider.IsTouching(m_PlayerBody))
            {
                m_SoundManager.FadeOutBGM(m_BGMFadeTime);

                m_PlayerControler.Bind(gameObject, false);
                m_SlugAnimator.Play("hold_start");
                // Waits until the hold reaches hold_loop3, then until that state has played once
                // through.
                yield return new WaitUntil(() => { return m_SlugAnimator.GetCurrentAnimatorStateInfo(0).IsName("hold_loop3"); });
                yield return new WaitWhile(() => { return m_SlugAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f; });

                m_NightmareEyeAnimator.Play("op");
                yield return null;

                yield return new WaitWhile(() => { return m_NightmareEyeAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f; });

                Finder.GetManager<SequenceManager>().ChangeScene("Sanctuary10", "right");
            }

            yield return null;
        }
    }

    public void AttackCollisionOn()
    {

    }
}
