/*
 * Runs a scripted cage scene when NotifyManagerSetupEnded is called. It applies a status ailment
 * to the player, records the lost weapon in stage data, plays an opening sound and fade-in, and
 * then lets the player walk until they lie down in the sleep area. If the player sleeps long
 * enough without a key press, a priest cutscene starts. In that scene, waking with any key before
 * the magic's "attack_s" event turns on the exit collider, while letting the event fire applies
 * the instant-kill weapon. The two coroutines share state through m_Dead, which an animation event
 * subscription sets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using NORROVIO.Camera.PostProcess;
using UniRx;
using UniRx.Triggers;

public class Cage1 :  MonoBehaviour, ISequenceObserver
{
    [LabelText("OpSound")]
    public Animator m_OpSoundAnimator = default;
    [LabelText("状態異常")]
    public CageStatus m_CageStatus = default;
    [LabelText("フェードインの時間")]
    public float m_FadeInTime = 4;
    [LabelText("スリープエリア")]
    public Collider2D m_SleepArea = default;
    /// <summary>
    /// Seconds the player must stay asleep, counted after the sleep-in animation ends, before the
    /// priest event starts; at 5 the event begins 5 s after the player is fully asleep.
    /// </summary>
    [LabelText("イベント開始時間")]
    public float m_EventStartTime = 5;
    [LabelText("神官アニメータ")]
    public Animator m_PriestAnimator = default;
    [LabelText("石")]
    public Animator m_Stone = default;
    [LabelText("魔法アニメータ")]
    public Animator m_MagicAnimator = default;
    [LabelText("即死武器")]
    public Weapon m_MustDieWeapon = default;
    [LabelText("出口コライダー")]
    public Collider2D m_ColliderChangeScene = default;
    [LabelText("神官登場前暗転間隔")]
    public float m_BeforePriestTime = 0.5f;
    [LabelText("神官登場明転時間")]
    public float m_PriestFadeInTIme = 4;
    protected PlayerControler m_PlayerControler = default;
    protected Collider2D m_PlayerBody = default;
    private MoveAction m_PlayerMoveAction = default;
    private SpriteRenderer m_SleepRenderer = default;
    private SequenceManager m_SequenceManager = default;
    private UIManager m_UiManager = default;
    private InputManager m_InputManager = default;
    private DirectionHandler m_PlayerDirection = default;
    private TransitionManager m_TransitionManager = default;
    private DamageManager m_DamageManager = default;
    private Glid m_Glid = null;
    /// <summary>
    /// Set by the magic animator's "attack_s" event and polled in PriestEvent; nothing resets it,
    /// so once true it stays true.
    /// </summary>
    private bool m_Dead = false;

    /// <summary>
    /// Caches the player components and managers, subscribes to animation events and only then
    /// starts ExecCoroutine, because every reference the coroutines use is filled here.
    /// </summary>
    public void NotifyManagerSetupEnded()
    {
        m_PlayerControler = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControler>();
        m_PlayerBody = m_PlayerControler.transform.Find("body").GetComponent<Collider2D>();
        m_PlayerMoveAction = m_PlayerControler.GetComponent<MoveAction>();
        m_PlayerControler.SetAdditiveStatus(m_CageStatus, null);
        m_SleepRenderer = m_SleepArea.GetComponent<SpriteRenderer>();
        m_SleepRenderer.enabled = true;
        Finder.GetManager<SequenceManager>().manualFadeIn = true;
        m_SequenceManager = Finder.GetManager<SequenceManager>();
        m_UiManager = Finder.GetManager<UIManager>();
        m_InputManager = Finder.GetManager<InputManager>();
        m_DamageManager = Finder.GetManager<DamageManager>();
        m_PlayerDirection = m_PlayerControler.GetComponent<DirectionHandler>();
        m_TransitionManager = Finder.GetManager<TransitionManager>();
        m_Glid = GameObject.FindWithTag("UICamera").GetComponent<Glid>();

        m_SleepRenderer.enabled = false;
        // Any "attack_s" event from the magic animator only marks the player as dead; PriestEvent
        // applies the damage itself.
        m_MagicAnimator.GetComponent<VariousAnimEvent>().vaeStringFuncProp.Subscribe((string animName) =>
        {
            if (animName == "attack_s")
            {
                m_Dead = true;
            }
        });
        // The priest's "StartStone" event activates the stone and restarts its "shoot" state from
        // time 0.
        m_PriestAnimator.GetComponent<VariousAnimEvent>().vaeStringFuncProp
            .Where((string name) => { return name == "StartStone"; })
            .Subscribe((string animName) =>
            {

                m_Stone.gameObject.SetActive(true);
                m_Stone.Play("shoot", 0, 0);
            });
        // Cage4NoPassage and EquipChecker read this flag; Cage4NoPassage clears it when the weapon
        // is picked up.
        Finder.GetManager<DataManager>().StageHash.SetBool(HashConst.StageBoolConst.ID.LOST_WEAPON, true);
        // The exit stays off until the player wakes up during the priest scene.
        m_ColliderChangeScene.enabled = false;
        StartCoroutine(ExecCoroutine());
    }

    /// <summary>
    /// Blocks input through the intro sound and fade-in, then polls for the sleep action. Only
    /// starting PriestEvent ends this loop.
    /// </summary>
    private IEnumerator ExecCoroutine()
    {
        m_TransitionManager.uiTrasition.LoadEnd();
        m_InputManager.ignoreInput = true;
        if (m_SequenceManager.firstInStage)
        {
            yield return null;
            // On the first entry to the stage, waits until the UI background animation reaches
            // normalizedTime 1.
            yield return new WaitWhile(() => { return m_UiManager.AnimatorBg.GetCurrentAnimatorStateInfo(0).normalizedTime < 1; });
        }

        m_OpSoundAnimator.Play("CageOpSound", 0, 0);
        // One frame is skipped after Play so that the state info reports the new state and not the
        // previous state's normalizedTime.
        yield return null;
        yield return new WaitWhile(() => { return m_OpSoundAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1; });
        m_TransitionManager.uiTrasition.fadeInTime = m_FadeInTime;
        m_TransitionManager.FadeIn();
        yield return null;
        yield return new WaitWhile(() => { return m_TransitionManager.isPlayingAnimation; });
        // Restores the transition speed that was changed for the m_FadeInTime fade.
        m_TransitionManager.uiTrasition.ResetSpeed();
        m_InputManager.ignoreInput = false;
        // Each frame, the sleep prompt shows only while the sleep area touches the player body,
        // and Attack inside the area starts sleeping.
        while (true)
        {
            var hit = m_SleepArea.IsTouching(m_PlayerBody);
            m_SleepRenderer.enabled = hit;
            if (hit && m_InputManager.GetButtonDown(InputValue.Attack))
            {
                m_SleepRenderer.enabled = false;
                m_PlayerControler.animator.Play("labiane_sleep_in", 0, 0);
                // Stops horizontal movement, locks control and faces the player right for the
                // sleep animation.
                m_PlayerMoveAction.Move(0.0f);
                m_PlayerControler.DisableMove = true;
                m_PlayerDirection.Right();
                yield return null;
                yield return new WaitWhile(() => { return m_PlayerControler.animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1; });
                // timer adds frame time. With m_EventStartTime at 5 and 60 fps, it reaches 5 after
                // about 300 frames unless a key wakes the player first.
                float timer = 0;
                while (true)
                {
                    timer += Time.deltaTime;
                    if (timer >= m_EventStartTime)
                    {
                        StartCoroutine(PriestEvent());
                        // Ending this coroutine here stops the sleep loop, so it does not run
                        // during or after the priest event.
                        yield break;
                    }
                    if (m_InputManager.anyKeyDown)
                    {
                        m_PlayerControler.animator.Play("labiane_sleep_out", 0, 0);
                        yield return null;
                        yield return new WaitWhile(() => { return m_PlayerControler.animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1; });
                        m_PlayerControler.DisableMove = false;
                        m_PlayerControler.animator.SetTrigger("default");
                        // Returns to the outer loop, so the player can walk and lie down again.
                        break;
                    }
                    yield return null;
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Fades out the Glid effect and the screen, restores HP, fades back in while the priest
    /// enters, then casts the magic and waits for a key press or the "attack_s" event.
    /// </summary>
    private IEnumerator PriestEvent()
    {
        m_Glid.FadeOut();
        // The screen fade starts 0.7 s after the Glid fade, and the next wait lasts until Glid
        // reports it has finished.
        yield return new WaitForSeconds(0.7f);
        m_TransitionManager.FadeOut();
        yield return new WaitWhile(() => { return m_Glid.exection; });
        m_Glid.Reset();
        m_PlayerControler.ResumeHP();
        yield return new WaitForSeconds(m_BeforePriestTime);
        m_TransitionManager.uiTrasition.fadeInTime = m_PriestFadeInTIme;
        m_TransitionManager.FadeIn();
        m_PriestAnimator.Play("cage_in", 0, 0);
        yield return null;
        yield return new WaitWhile(() => { return m_TransitionManager.isPlayingAnimation; });
        m_TransitionManager.uiTrasition.ResetSpeed();
        yield return new WaitWhile(() => { return m_PriestAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1; });
        m_PriestAnimator.Play("cage_magick", 0, 0);
        // A key is checked before m_Dead, so a key press in the same frame as the "attack_s" event
        // still wakes the player.
        while (true)
        {
            if (m_InputManager.anyKeyDown)
            {
                break;
            }
            else if (m_Dead)
            {
                // Applies the instant-kill weapon to the player's AttackTarget with a multiplier
                // of 1.0 and ends the event without enabling the exit.
                m_DamageManager.CalcDamage(m_PlayerControler.GetComponent<AttackTarget>(), m_MustDieWeapon, 1.0f);
                yield break;
            }
            yield return null;
        }
        // After waking, the player plays the sleep-out animation and the priest plays its surprise
        // state; when the player's animation ends, control and the exit collider come back on.
        m_PlayerControler.animator.Play("labiane_sleep_out", 0, 0);
        m_PriestAnimator.Play("cage_surprise", 0, 0);
        yield return null;
        yield return new WaitWhile(() => { return m_PlayerControler.animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1; });
        m_PlayerControler.DisableMove = false;
        m_ColliderChangeScene.enabled = true;
        m_PlayerControler.animator.SetTrigger("default");
    }
}
