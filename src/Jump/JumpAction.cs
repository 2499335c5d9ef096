/*
 * Runs a variable-height jump as a state machine. Jump only records a request; Update detects the
 * press edge and moves through Accept, JumpUp and Refuse; FixedUpdate counts down the rise time
 * and extends it while requests keep coming. Callers must call Jump on every frame the button is
 * held, because Update clears input each frame. GroundChecker is told when the jump enters and
 * leaves the air, and Pause freezes both update loops.
 */
using NORROVIO_Extension;
using UnityEngine;
using UniRx;

[RequireComponent(typeof(GroundChecker))]
public class JumpAction : MonoBehaviour , IPausable
{
    public ReactiveProperty<bool> isJumpingRxProp = new ReactiveProperty<bool>();
    public bool isJumping {
        get {
            return isJumpingRxProp.Value;
        }
        private set {
            isJumpingRxProp.Value = value;
        }
    }

    public enum State
    {
        Accept,
        JumpUp,
        Refuse,
        WaitExecEnd
    }

    public State state { get; private set; }
    public bool input { get; private set; }
    public bool inputPrev { get; private set; }
    public float initSpeed { get; private set; }
    public float sustainSpeed { get; private set; }
    public bool isSustain { get; private set; }

    private float sustainTimer { get; set; }
    private bool force { get; set; }
    public JumpRestriction jumpRestriction { get; private set; }

    public bool pausing { get; private set; }
    private GroundChecker _groundChecker;
    private Rigidbody2D_Controler _rigidbody2D_Controler;

    public bool initJumpSpeedFlg;
    public bool sustainJumpSpeedFlg;

    /// <summary>
    /// Checked against JumpRestriction at request time; a granted request is only consumed by the
    /// next Update.
    /// </summary>
    public void Jump(float inInitSpeed, float inSustainSpeed, bool force = false, bool ignoreRestriction = false)
    {
        if (jumpRestriction != null && !jumpRestriction.Permit()) {
            return;
        }

        input = true;
        initSpeed = inInitSpeed;
        sustainSpeed = inSustainSpeed;
        this.force = force;
    }

    void Update()
    {
        if (pausing) {
            return;
        }

        // inputDown is true only on the first frame of a run of Jump calls, while inputState stays
        // true as long as they continue.
        bool inputDown = false;
        bool inputState = input;
        if (inputPrev == false && input == true) {
            inputDown = true;
        }

        inputPrev = input;
        input = false;
        
        if (_RejectJumpCall()) {
            inputDown = false;
            inputState = false;
        }

        isSustain = false;
        switch (state) {
            case State.Accept: // 入力を受け付けステート
                if (inputDown) {
                    isJumping = true;
                    // 上昇開始時の1フレーム分送る初速度
                    initJumpSpeedFlg = true;
                    // 移動制限除外エフェクト解除
                    force = false;
                    // Rise time until gravity cancels the initial speed: initSpeed 10 with
                    // gravity.y -9.81 gives about 1.02 seconds.
                    sustainTimer = -1f * initSpeed / Physics2D.gravity.y;
                    // 空中に行ける事を通知
                    _groundChecker.CallSky();
                    // 入力受付
                    state = State.JumpUp;
                }
                else {
                    isJumping = false;
                }
                break;
            case State.JumpUp: // 上昇中
                // Rising lasts while time remains and the body still moves up, or on the launch
                // frame before vertical speed has turned positive. Holding the button during this
                // phase marks isSustain.
                if ( sustainTimer > 0 && (_rigidbody2D_Controler.verticalSpeed > 0 || (initJumpSpeedFlg == true))) {
                    if (inputState) {
                        isSustain = true;
                    }
                }
                else {
                    // 上昇中の空中に行かない。
                    _groundChecker.OffSky();
                    state = State.Refuse;
                }
                break;
            case State.Refuse: // 入力を受け付けないステート
                if (_groundChecker.isGround)
                {
                    isJumping = false;
                }
                // Requiring release before returning to Accept keeps a held button from starting a
                // new jump on landing.
                if (_groundChecker.isGround && !inputState)
                {
                    state = State.Accept;
                }
                break;
            default:
                break;
        }
    }

    void FixedUpdate()
    {
        if (pausing) {
            return;
        }

        // ジャンプの時間延長は物理フレーム単位で動かす。
        if (state == State.JumpUp) {
            // Inside FixedUpdate, Time.deltaTime reads the fixed step. With sustain, the added
            // term is sustainSpeed*dt/9.81, so a sustainSpeed of 9.81 exactly cancels the
            // decrement and the timer holds while the button is held.
            sustainTimer -= Time.deltaTime;
            if (isSustain) {
                sustainTimer += -1f * sustainSpeed * Time.deltaTime / Physics2D.gravity.y;
            }
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    void Awake()
    {
        _rigidbody2D_Controler = this.GetRigidbody2D_Controler();
        _groundChecker = GetComponent<GroundChecker>();
        jumpRestriction = GetComponent<JumpRestriction>();
        state = State.Accept;
        input = false;
        isSustain = false;
    }

    /// <summary>
    /// ジャンプ呼び出しを拒絶する。あるいはスルーする
    /// </summary>
    /// <returns></returns>
    bool _RejectJumpCall()
    {
        // force bypasses both checks. Otherwise, being airborne without our own jump (such as
        // after walking off a ledge), or gliding, turns a press into no input.
        if (force) {
            return false;
        }

        if (_groundChecker.isSky && !isJumping) {
            return true;
        }

        if (_groundChecker.isGlide) {
            return true;
        }

        return false;
    }

    public void Pause()
    {
        pausing = true;
    }

    public void UnPause()
    {
        pausing = false;
    }
}
