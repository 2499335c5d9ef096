/*
 * Drives the player's hammer attack. Attack raises the attacking flag and queues an animation
 * request. The next Update plays the body and hammer attack states with a swing sound and
 * sometimes a voice. Later Updates end the attack once the body Animator leaves both attack states
 * or the player is damaged or dead. Nothing runs until NotifyManagerSetupEnded has cached the
 * components and spawned the hammer, and facing stays bound through the DirectionHandler while
 * attacking.
 */
using System;
using NORROVIO_Extension;
using Sirenix.OdinInspector;
using UnityEngine;
using UniRx;

[RequireComponent(typeof(GroundChecker))]
[RequireComponent(typeof(Animator))]
public class HammerAction : MonoBehaviour , ISequenceObserver
{
    /// <summary>
    /// Backing store of isAttacking, public so other code can observe when an attack starts and
    /// ends.
    /// </summary>
    public ReactiveProperty<bool> isAttackingRxProp = new ReactiveProperty<bool>();
    public bool isAttacking {
        get {
            return isAttackingRxProp.Value;
        }
        private set {
            isAttackingRxProp.Value = value;
        }
    }

    public GameObject hammerObject,hammerObjectEasy;
    public GroundChecker groundChecker { get; private set; }
    public Animator animator { get; private set; }
    public Animator hammerAnimator { get; private set; }

    public AudioClip swingAudioClip;
    public AudioClip[] arrayVoice;

    public HammerRestriction hammerRestriction { get; private set; }

    public DirectionHandler directionHandler { get; private set; }

    DeadAction _deadAction;
    DamagedAction _damageAction;

    bool _callAnimation;
    bool m_IsSetupEnded;

    /// <summary>
    /// Refused before setup and when HammerRestriction denies; the animation itself is deferred to
    /// the next Update through _callAnimation.
    /// </summary>
    public void Attack()
    {
        if (!m_IsSetupEnded) {
            return;
        }

        if (hammerRestriction != null && !hammerRestriction.Permit()) {
            return;
        }

        isAttacking = true;
        _callAnimation = true;
        _BindHandle(true);
    }

    /// <summary>
    /// Setup callback; m_IsSetupEnded is set last so Attack and Update stay inert until every
    /// cached reference and the hammer instance exist.
    /// </summary>
    public void NotifyManagerSetupEnded()
    {
        groundChecker = GetComponent<GroundChecker>();
        animator = GetComponent<Animator>();
        UpdateHammer();
        hammerRestriction = GetComponent<HammerRestriction>();

        directionHandler = GetComponent<DirectionHandler>();

        _deadAction = GetComponent<DeadAction>();
        _damageAction = GetComponent<DamagedAction>();
        m_IsSetupEnded = true;
    }

    /// <summary>
    /// Spawns the hammer prefab for the current difficulty under this object. When it replaces one,
    /// the new instance copies the old one's local position, scale and rotation before the old one
    /// is destroyed, so a mode change keeps the pose.
    /// </summary>
    public void UpdateHammer()
    {
        var oldAnimator = hammerAnimator;
        var managerObject = Finder.GetManager<DataManager>();

        var hammer = hammerObject;
        if (managerObject.IsEasyMode) {
            hammer = hammerObjectEasy;
        }

        hammerAnimator = Instantiate(hammer).GetComponent<Animator>();
        hammerAnimator.gameObject.transform.parent = transform;
        hammerAnimator.gameObject.transform.localPosition = Vector3.zero;
        hammerAnimator.gameObject.transform.localScale = Vector3.one;
        hammerAnimator.gameObject.transform.localRotation = Quaternion.identity;

        if (oldAnimator != null) {
            hammerAnimator.gameObject.transform.localPosition = oldAnimator.transform.localPosition;
            hammerAnimator.gameObject.transform.localScale = oldAnimator.transform.localScale;
            hammerAnimator.gameObject.transform.localRotation = oldAnimator.transform.localRotation;
            Destroy(oldAnimator.gameObject);
        }
    }

    /// <summary>
    /// Without a DirectionHandler, facing is never locked.
    /// </summary>
    void _BindHandle(bool bind)
    {
        if (directionHandler == null) {
            return;
        }

        directionHandler.bindDireciton = bind;
    }

    void Update()
    {
        if (!m_IsSetupEnded) {
            return;
        }

        // Runs once per Attack. The end check in _ResumeCheck only starts on later frames, which
        // gives the Animator a frame to enter the attack state before that state is tested.
        if (_callAnimation) {
            // Animatorのステートを反応させるためにここに書いた。
            if (groundChecker.isFoothold) {
                hammerAnimator.Play("marrylborn_stand");
                animator.Play("labiane_attack1");
            } else {
                hammerAnimator.Play("marrylborn_stand");
                animator.Play("labiane_jump_attack");
            }

            // ここでSE再生

            var soundManager = Finder.GetManager<SoundManager>();

            // 攻撃中に割り込ませない。
            soundManager.PlaySE(SOUND_TYPE.SE , swingAudioClip , () =>
            {
                return (!isAttacking);
            });

            // Random.value lies in 0..1, so a voice clip is added on roughly one swing in ten,
            // picked from any index of arrayVoice.
            if(UnityEngine.Random.value >= 0.9f)
            {
                soundManager.PlaySE(SOUND_TYPE.VOICE, arrayVoice[UnityEngine.Random.Range(0, arrayVoice.Length)], () =>
                {
                    return (!isAttacking);
                });
            }

            _callAnimation = false;
        } else {
            _ResumeCheck();
        }
    }

    /// <summary>
    /// Ends the attack when any of three conditions holds: the body Animator on layer 0 is in
    /// neither attack state, DamagedAction reports damage, or DeadAction reports death. The hammer
    /// then gets its idle trigger and facing is released.
    /// </summary>
    void _ResumeCheck()
    {
        if (!isAttacking) {
            return;
        }

        bool resume = false;

        var IsName1 = animator.GetCurrentAnimatorStateInfo(0).IsName("labiane_attack1");
        var IsName2 = animator.GetCurrentAnimatorStateInfo(0).IsName("labiane_jump_attack");
        if (!(IsName1 || IsName2)) {
            resume = true;
        }

        if (_damageAction != null && _damageAction.isDamaged) {
            resume = true;
        }

        if(_deadAction != null && _deadAction.isDied) {
            resume = true;
        }

        if (resume) {
            hammerAnimator.SetTrigger("idle");
            isAttacking = false;
            _BindHandle(false);
        }
    }
}
