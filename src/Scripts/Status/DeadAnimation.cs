/*
 * Plays a character's death once DeadAction reports it, advancing a state machine in Update and
 * exposing actionEnd when everything has finished. With deadOnGround set, a death in mid-air first
 * waits in Fall until the GroundChecker finds a foothold. Otherwise the Rigidbody2D is taken out
 * of physics and the death plays at once. Animator mode plays a named state or the dead trigger
 * and ends when the body animation and any effect finish. ProgramAnim mode fades all child sprites
 * in a coroutine that sets ActEnd itself, and the optional effect prefab is created hidden in
 * Awake and shown when death starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DeadAnimation : MonoBehaviour {
    public enum State {
        Idle,
        Fall,
        Dead,
        ActEnd,
    }
    public enum Mode
    {
        Animator,
        ProgramAnim,
    }

    public bool deadOnGround;
    public GameObject effect;
    public Vector2 effectOffset;
    public bool useDeadAnimationName;
    public string deadAnimationName = "dead";

    public float m_ProgramableAnimTime = 0.2f;
    public Mode m_Mode;

    public DeadAction deadAction { get; private set; }
    public Animator animator { get; private set; }
    public GroundChecker groundChecker { get; private set; }
    public State state { get; private set; }
    public GameObject effectInst { get; private set; }
    public Animator effectInstAnim { get; private set; }
    public ParticleSystem effectInstParticle { get; private set; }
    /// <summary>
    /// True from the first step of death onward, through Fall, Dead and ActEnd.
    /// </summary>
    public bool isPlayingDeadAnimation {
        get { return state != State.Idle; }
    }

    public bool actionEnd {
        get { return state == State.ActEnd; }
    }

    private DamagedAnimation _damagedAnimation;
    private void Awake() {
        deadAction = GetComponent<DeadAction>();
        animator = GetComponent<Animator>();
        groundChecker = GetComponent<GroundChecker>();
        _damagedAnimation = GetComponent<DamagedAnimation>();

        // The effect is instantiated once and parented at effectOffset, then stays inactive until
        // _PlayDeadAnimation shows it.
        if (effect != null) {
            effectInst = Instantiate(effect);
            effectInstAnim = effectInst.GetComponent<Animator>();
            effectInstParticle = effectInst.GetComponent<ParticleSystem>();
            effectInst.transform.parent = transform;
            effectInst.transform.localPosition = effectOffset;
            effectInst.gameObject.SetActive(false);
        }

        state = State.Idle;
    }

    private void Update() {
        switch (state) {
            case State.Idle: {
                    if (deadAction.isDied) {
                        // A GroundChecker is needed for the airborne case; without one,
                        // deadOnGround has no effect and the death plays where the character is.
                        if (deadOnGround && groundChecker != null && !groundChecker.isFoothold) {
                            // The damaged trigger is sent only if a DamagedAnimation is attached,
                            // and the Rigidbody2D is left simulated on this path.
                            if (_damagedAnimation != null) {
                                animator.SetTrigger("damaged");
                            }
                            state = State.Fall;
                        } else {
                            var rigid = GetComponent<Rigidbody2D>();
                            if(rigid != null) {                       
                                rigid.isKinematic = true;
                                rigid.simulated = false;
                            }

                            _PlayDeadAnimation();
                            state = State.Dead;
                        }
                    }
                    break;
                }
            case State.Fall: {
                    if (groundChecker != null && groundChecker.isFoothold) {
                        _PlayDeadAnimation();
                        state = State.Dead;
                    }
                    break;
                }
            case State.Dead: {
                    // In ProgramAnim mode the coroutine sets ActEnd, so this state has nothing to
                    // check.
                    if (m_Mode == Mode.ProgramAnim)
                    { break; }
                    // Death ends only when every part present is finished: the body's base-layer
                    // state and the effect animator have reached normalized time 1, and the effect
                    // particle system has stopped.
                    bool checkEnd = true;

                    if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f) {
                        checkEnd = false;
                    }
                    if (effectInstAnim != null) {
                        if (effectInstAnim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f) {
                            checkEnd = false;
                        }
                    }
                    if (effectInstParticle != null) {
                        if (effectInstParticle.isPlaying) {
                            checkEnd = false;
                        }
                    }

                    if (checkEnd)
                    {
                        state = State.ActEnd;
                    }
                    break;
                }
        }
    }

    private void _PlayDeadAnimation() {

        if (m_Mode == Mode.ProgramAnim)
        {
            StartCoroutine(_ProgramableDeadAnimation());
        }
        else if (useDeadAnimationName) {
            animator.Play(deadAnimationName);
        } else {
            animator.SetTrigger("dead");
        }

        if (effectInst != null) {
            effectInst.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Fades the alpha of every child SpriteRenderer linearly from 1 to 0: with
    /// m_ProgramableAnimTime 0.2, the alpha is 0.5 after 0.1 s. A zero or negative duration skips
    /// the loop, and the final pass sets alpha to exactly 0 before marking ActEnd.
    /// </summary>
    private IEnumerator _ProgramableDeadAnimation()
    {
        var sprites = GetComponentsInChildren<SpriteRenderer>();
        for (float t = 0; t < m_ProgramableAnimTime; t+=Time.deltaTime)
        {
            for (int i = 0; i < sprites.Length; ++i)
            {
                var col = sprites[i].color;
                col.a = Mathf.Lerp(1.0f, 0, t / m_ProgramableAnimTime);
                sprites[i].color = col;
            }

            yield return null;
        }


        for (int i = 0; i < sprites.Length; ++i)
        {
            var col = sprites[i].color;
            col.a = 0;
            sprites[i].color = col;
        }

        state = State.ActEnd;
    }
}
