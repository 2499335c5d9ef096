/*
 * Runs a bow attack as a per-frame state machine: button state arrives through UpdateShootInput,
 * and Update starts a shot on a fresh press when ShootRestriction permits and stamina allows. It
 * then drives the character Animator and a separately instantiated bow Animator through setup,
 * aim, release and reset. Letting go while aiming fires an arrow along the line from the bow's
 * center child to the anchor child named after its current sprite. Each arrow costs one stamina
 * unless a data or debug manager grants unlimited arrows. Pause makes Update return immediately,
 * and Notify forces a release when control is delegated mid-shot.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UniRx;

[RequireComponent(typeof(ShootRestriction))]
public class ShootAction : MonoBehaviour, IPausable, IDelegatableObserver
{
    /// <summary>
    /// The flow is Idle, Setup_Init, Setup, Aim, Release, Resume, then Idle again. Setup skips to
    /// Resume if the button is released early.
    /// </summary>
    public enum State
    {
        Idle,
        Setup_Init,
        Setup,
        Aim,
        Release,
        Resume,
    }
    public DebugManager debugManager;
    public GameObject bowObject;
    public Animator animator { get; private set; }
    public Animator bowAnimator { get; private set; }

    public Arrow arrow;
    public float arrowSpeed;

    public AudioClip audioClipRelease;
    public AudioClip audioClipInit;
    public int stamina
    {
        get { return 1; }
    }
    public bool isShooting
    {
        get { return state != State.Idle; }
    }
    public ShootRestriction shootRestriction { get; private set; }

    public bool input { get; private set; }
    public bool prevInput { get; private set; }
    public Vector2 inputRawVec { get; private set; }

    public State state { get; private set; }
    public SoundManager soundManager { get; private set; }

    public bool isPause { get; private set; }
    private Stamina_Status _staminaStatus;
    public GameObject _root;

    /// <summary>
    /// prevInput takes the value from the previous call, so the press test in _updateInput sees a
    /// rising edge only if this runs once per frame.
    /// </summary>
    public void UpdateShootInput(bool inInput, Vector2 inRawVec) {
        prevInput = input;
        input = inInput;
        inputRawVec = inRawVec;
    }

    /// <summary>
    /// Returns to Idle immediately. The body animator is reset only when anim is true, but the bow
    /// always goes to idle.
    /// </summary>
    public void CancelShoot(bool anim)
    {
        if(anim)
        {
            animator.SetTrigger("default");
        }
        bowAnimator.SetTrigger("idle");
        state = State.Idle;
    }

    public void Pause() {
        isPause = true;
    }

    public void UnPause() {
        isPause = false;
    }

    private DataManager m_DataManager;
    private void Awake() {

        _root = GameObject.FindGameObjectWithTag("Root");

        // The bow comes from the bowObject prefab and is attached at this object's origin, so this
        // component owns bowAnimator.
        bowAnimator = Instantiate<GameObject>(bowObject).GetComponent<Animator>();
        animator = GetComponent<Animator>();
        _staminaStatus = GetComponent<Stamina_Status>();

        bowAnimator.gameObject.transform.parent = transform;
        bowAnimator.gameObject.transform.localPosition = Vector3.zero;

        shootRestriction = GetComponent<ShootRestriction>();
        state = State.Idle;
    }

    /// <summary>
    /// Both managers are looked up lazily and cached. The data manager's infinity flag wins,
    /// otherwise the debug manager's unlimitedArrow flag decides, and a missing manager counts as
    /// false.
    /// </summary>
    private bool UnlimitedArrow()
    {
        if (debugManager == null)
        {
            debugManager = Finder.GetManager<DebugManager>();
        }

        if (m_DataManager == null)
        {
            m_DataManager = Finder.GetManager<DataManager>();
        }

        if(m_DataManager != null && m_DataManager.IsInfinityArrow)
        {
            return true;
        }

        return debugManager != null && debugManager.unlimitedArrow;
    }
    private void _updateInput() {
        var permit = shootRestriction.Permit();
        // A shot starts only on the frame the button goes from up to down; holding it does not
        // retrigger.
        var chargeInput = input && !prevInput;

        if (!UnlimitedArrow()) {
            if (_staminaStatus.stamina < stamina) {
                chargeInput = false;
            }
        }

        if (chargeInput & permit && !isShooting) {
            state = State.Setup_Init;
        } else if (!permit && isShooting) {
            bowAnimator.SetTrigger("idle");
            state = State.Idle;
        }
    }

    /// <summary>
    /// Bow sprites whose names begin with anchor_ mark frames where a child transform of the same
    /// name gives the arrow's aim point.
    /// </summary>
    private static readonly Regex s_anchorRegex = new Regex(@"^anchor_");

    void Update() {

        if (isPause) { return; }

        _updateInput();

        bowAnimator.SetFloat("upper_rate", inputRawVec.y);

        switch (state) {
            case State.Idle:
                break;
            case State.Setup_Init: {
                    bowAnimator.SetTrigger("setup");
                    animator.SetTrigger("shoot");
                    state = State.Setup;
                    break;
                }
            case State.Setup: {
                    if (!input) {
                        state = State.Resume;
                        break;
                    }

                    // Once the bow animator leaves its setup state, the draw sound starts with a
                    // stop condition that turns true when the state is no longer Aim, and aiming
                    // begins.
                    if (!bowAnimator.GetCurrentAnimatorStateInfo(0).IsName("setup")) {
                        Finder.GetManager<SoundManager>().PlaySE(SOUND_TYPE.SE, audioClipInit, () => { return state != ShootAction.State.Aim; });
                        state = State.Aim;
                    } 

                    break;
                }
            case State.Aim: {
                    if (!input) {
                        var spriteRenderer = bowAnimator.GetComponent<SpriteRenderer>();
                        var sprite = spriteRenderer.sprite;
                        // Without a sprite there is no anchor to aim from, so the shot is
                        // abandoned.
                        if (sprite == null) {
                            state = State.Resume;
                            Debug.LogError("弓null");
                            break;
                        }
                        // On a frame that is not an anchor frame, the state stays Aim with the
                        // button up, and this check repeats each frame until one appears.
                        if (s_anchorRegex.Match(sprite.name).Success) {
                            var nameAnchor = sprite.name;
                            GameObject anchorObject = null;
                            GameObject centerObject = null;

                            try {
                                anchorObject = bowAnimator.transform.Find(nameAnchor).gameObject;
                                centerObject = bowAnimator.transform.Find("center").gameObject;
                            } catch (Exception e) {
                                Debug.LogException(e);
                                Debug.LogError("nameAnchor => " + nameAnchor);
                            }

                            Finder.GetManager<SoundManager>().PlaySE(SOUND_TYPE.SE, audioClipRelease);

                            // Direction is the unit vector from center to anchor. An anchor one
                            // unit right and one unit up gives (0.71, 0.71), and its y of 0.71
                            // goes to both animators as the direction rate.
                            Vector3 dir = (anchorObject.transform.position - centerObject.transform.position).normalized;


                            bowAnimator.SetTrigger("shot");
                            bowAnimator.SetFloat("direction_rate", dir.y);

                            animator.SetTrigger("shoot_release");
                            animator.SetFloat("shoot_direction_rate", dir.y);

                            var currArrow = Instantiate(arrow);
                            // Parenting to center with worldPositionStays false puts the arrow at
                            // the center. Assigning the root as parent then keeps that world
                            // position while detaching the arrow from the bow.
                            currArrow.transform.SetParent(centerObject.transform, false);
                            currArrow.transform.parent = _root.transform;
                            currArrow.gameObject.GetComponent<Weapon>().SetOwner(GetComponent<WeaponOwner>());
                            currArrow.Shot(dir * arrowSpeed);

                            // Stamina is spent and, with unlimited arrows, given back at once, so
                            // the net cost is zero.
                            if (_staminaStatus != null) {
                                _staminaStatus.UseStamina(stamina);

                                if (UnlimitedArrow()) {
                                    _staminaStatus.SupplyStamina(stamina);
                                }
                            }
                            state = State.Release;
                            break;
                        }
                    }
                    break;
                }
            case State.Release: {
                    // Release lasts until the body animator's current base-layer state has played
                    // through once.
                    if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f) {
                        state = State.Resume;
                    }
                    break;
                }
            case State.Resume: {
                    bowAnimator.SetTrigger("idle");
                    animator.SetTrigger("default");
                    state = State.Idle;
                    break;
                }
        }
    }

    /// <summary>
    /// Delegating control during a shot clears the input, so the next Update treats it as a
    /// release: Setup resets and Aim fires.
    /// </summary>
    public void Notify(DelegatableControl control) {
        if (isShooting && control.delegated) {
            input = false;
        }
    }
}
