/*
 * A 2D movement driver that chooses one update routine per FixedUpdate. The choice is made by
 * priority from sibling components: Unity-driven physics, bound, knockback, jumping, then normal
 * movement. _SetAction raises _isFirst whenever the routine changes, so each routine can do
 * one-time rigidbody setup on its first step. Normal movement branches on the GroundChecker state.
 * On footholds it pushes velocity along the surface normal with a one-step force. In the sky it
 * keeps vertical velocity and sets horizontal speed. Pause snapshots the rigidbody and freezes it;
 * UnPause restores the snapshot.
 */
using UnityEngine;
using UniRx;
using System;
using Sirenix.OdinInspector;
using UnityEngine.Assertions;
using NORROVIO.Common;

/// <summary>
/// Only the Rigidbody2D is enforced; the action components may be absent, and the properties below
/// fall back when they are.
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
public class Rigidbody2D_Controler : MonoBehaviour, IPausable
{
    public enum Mode
    {
        Ground,
        Fly
    }
    public Mode mode;

    /// <summary>
    /// エンジン
    /// </summary>
    public Rigidbody2D _rigidbody2D { get; set; }

    /// <summary>
    /// 動作クラス群
    /// </summary>
    public BindedAction _bindedAction { get; private set; }
    public JumpAction _jumpAction { get; private set; }
    public MoveAction _moveAction { get; private set; }
    public GroundChecker _groundChecker { get; private set; }
    public KnockBackAction _knockBackAction { get; private set; }

    /// <summary>
    /// 動作状態
    /// </summary>
    public bool isBinded
    {
        // Each of these reads false when its component is missing.
        get { return _bindedAction != null && _bindedAction.isBinded; }
    }
    public bool isJumping
    {
        get { return _jumpAction != null && _jumpAction.isJumping; }
    }
    public bool isKnockBack
    {
        get { return _knockBackAction != null && _knockBackAction.isKnockBack; }
    }
    public bool isKnockBackDirectionHandle
    {
        get { return _knockBackAction != null && _knockBackAction.isKnockBackDirectionHandle; }
    }

    /// <summary>
    /// A missing MoveAction gives zero speeds and rates of 1, so the velocity formulas reduce to no
    /// horizontal motion.
    /// </summary>
    public float moveSpeed
    {
        get
        {
            if (_moveAction == null)
            {
                return 0.0f;
            }

            return _moveAction.speed;
        }
    }
    public float moveSpeedAdditive
    {
        get
        {
            if (_moveAction == null)
            {
                return 0.0f;
            }

            // The extra speed is the sum of ground speed and external force speed; it is added on
            // top of moveSpeed.
            return _moveAction.groundAdditiveSpeed + _moveAction.otherForceSpeed;
        }
    }
    public float moveAdditiveRate
    {
        get
        {
            if (_moveAction == null)
            {
                return 1.0f;
            }

            return _moveAction.currentAdditiveRate;
        }
    }
    public float moveSkyRate
    {
        get
        {
            if (_moveAction == null)
            {
                return 1.0f;
            }

            return _moveAction.skyRate;
        }
    }

    /// <summary>
    /// Written by Pause and restored by UnPause.
    /// </summary>
    public Vector3 _beforePauseVelocity;
    public float _beforePauseGravityScale;
    public bool _beforePauseIsKinematic;
    public bool shiftGravity;
    public float verticalSpeed { get { return _rigidbody2D.velocity.y; } }
    bool _useUnityRigidbody2D;

    /// <summary>
    /// In Fly mode this is always 0, whatever gravity was stored.
    /// </summary>
    public float defaultGravity { get { return mode == Mode.Ground ? _defaultGravity : 0; } }
    float _defaultGravity;

    public bool isPause { get; private set; }

    DirectionHandler _directionHandler;
    // 重力更新のために、最初のUpdateかを判定する
    private bool _isFirst = false;
    private System.Action _action;

    [LabelText("移動方向に合わせて向きを変えるか")]
    public bool m_HandleDirection = true;

    public float minSize = 0.1f;
    public float m_GlideCheckLength;
    public float m_GlideOffsetY;

    public GroundChecker.State groundState
    {
        get 
        {
            if (_groundChecker != null)
            {
                return _groundChecker.state;
            }
            // Without a GroundChecker this reports Foothold, and _MoveFoothold then returns
            // without touching velocity.
            return GroundChecker.State.Foothold;
        }
    }

    /// <summary>
    /// Returns the current routine's method name, e.g. "_Exec_Jumping".
    /// </summary>
    public string GetStateName()
    {
        if (_action == null)
        {
            return "no action";
        }
        else
        {
            return _action.Method.Name;
        }
    }

    public void Awake()
    {
        _rigidbody2D = GetComponent<Rigidbody2D>();
        _bindedAction = GetComponent<BindedAction>();
        _jumpAction = GetComponent<JumpAction>();
        _moveAction = GetComponent<MoveAction>();
        _groundChecker = GetComponent<GroundChecker>();
        _directionHandler = GetComponent<DirectionHandler>();
        _knockBackAction = GetComponent<KnockBackAction>();

        // 初期重力
        _defaultGravity = _rigidbody2D.gravityScale;
        // Stores the inspector gravity scale, then applies defaultGravity, which zeroes gravity in
        // Fly mode.
        _rigidbody2D.gravityScale = defaultGravity;
    }

    /// <summary>
    /// Only stores the value; it takes effect the next time a routine assigns defaultGravity.
    /// </summary>
    public void SetGravityScale(float scale)
    {
        _defaultGravity = scale;
    }

    /// <summary>
    /// ノックバック動作
    /// </summary>
    void _Exec_Knockback()
    {
        if (_isFirst)
        {
            _rigidbody2D.gravityScale = defaultGravity;
            _rigidbody2D.isKinematic = false;
            // Applied once on entry; after that the body moves under ordinary physics until
            // knockback ends.
            _rigidbody2D.velocity = _knockBackAction.knockBackVector;
        }
    }

    public void SetUseUnityRigidbody2D()
    {
        _useUnityRigidbody2D = true;
        // Restores gravity because the script stops setting it while this mode is active.
        _rigidbody2D.gravityScale = defaultGravity;
    }
    public void UnUseUnityRigidbody2D()
    {
        _useUnityRigidbody2D = false;
    }

    void _Exec_UnityRigidbody2D()
    {

    }

    void _Exec_Binded()
    {
        if (_isFirst)
        {
            // Made kinematic so collisions and gravity no longer move the body while it is bound.
            _rigidbody2D.isKinematic = true;
            _rigidbody2D.velocity = Vector2.zero;
        }
    }

    /// <summary>
    /// ジャンプ中更新
    /// </summary>
    void _Exec_Jumping()
    {
        if (_isFirst)
        {
            _rigidbody2D.isKinematic = false;
            _rigidbody2D.gravityScale = defaultGravity;
        }

        //適当にクッソ雑ジャンプする
        float vertical = _rigidbody2D.velocity.y;
        var hol = moveSpeed;

        // initJumpSpeedFlg is consumed on the first step and replaces vertical speed with
        // initSpeed. After that, while isSustain is true, sustainSpeed is added each step and
        // scaled by deltaTime.
        if (_jumpAction.initJumpSpeedFlg)
        {
            _jumpAction.initJumpSpeedFlg = false;
            vertical = _jumpAction.initSpeed;
        }
        else if (_jumpAction.isSustain)
        {
            vertical += _jumpAction.sustainSpeed * Time.deltaTime;
        }

        // Horizontal speed is (moveSpeed*skyRate + additive)*additiveRate. For example, speed 4,
        // sky rate 0.5, additive 1 and rate 1 give 3.
        _rigidbody2D.velocity = Vector2.right * hol * moveSkyRate * moveAdditiveRate + Vector2.right * moveSpeedAdditive * moveAdditiveRate + Vector2.up * vertical;

        // ジャンプ方向を向く
        _UpdateDirectionFromVelociry(_rigidbody2D.velocity);
    }

    /// <summary>
    /// 通常時（待機、移動）
    /// </summary>
    void _Exec_Normal()
    {
        if (_isFirst)
        {
            _rigidbody2D.isKinematic = false;
        }

        switch (groundState)
        {
            case GroundChecker.State.Foothold:
                {
                    // 足場にいる場合、地面に沿って移動する
                    _MoveFoothold();
                }
                break;
            case GroundChecker.State.Glide:
                {                   
                    // On glide ground only gravity is restored; velocity is left to physics so the
                    // body slides.
                    _rigidbody2D.gravityScale = defaultGravity;

                    // 移動方向に向く
                    _UpdateDirectionFromVelociry(_rigidbody2D.velocity); 
                }
                break;
            case GroundChecker.State.Sky:
                {
                    // 足場にいない場合
                    _MoveSky();
                }
                break;
            case GroundChecker.State.Foothold_LineCast:
                {
                    _MoveFoothold_LineCast();
                }
                break;
        }
    }

    /// <summary>
    /// Delegate equality compares the target and the method, so converting the same method again
    /// does not restart the routine or raise _isFirst.
    /// </summary>
    void _SetAction(System.Action inAction)
    {
        if(_action == inAction)
        {
            return;
        }
        _isFirst = true;
        _action = inAction;
    }

    void FixedUpdate()
    {
        if (isPause)
        {
            return;
        }

        // The order of these checks sets priority. For example, a body that is bound and jumping
        // at once runs _Exec_Binded.
        if (_useUnityRigidbody2D)
        {
            _SetAction(_Exec_UnityRigidbody2D);
        }
        else if (isBinded)
        {
            _SetAction(_Exec_Binded);
        }
        else if (isKnockBack)
        {
            _SetAction(_Exec_Knockback);
        }
        else if (isJumping)
        {
            _SetAction(_Exec_Jumping);
        }
        else
        {
            _SetAction(_Exec_Normal);
        }

        if( _action != null)
        {
            _action();
            // Cleared after the first run, so one-time setup happens on one physics step only.
            _isFirst = false;
        }
    }

    public void Pause()
    {
        _beforePauseVelocity = _rigidbody2D.velocity;
        _beforePauseGravityScale = _rigidbody2D.gravityScale;
        _beforePauseIsKinematic = _rigidbody2D.isKinematic;
        _rigidbody2D.velocity = Vector3.zero;
        _rigidbody2D.gravityScale = 0;
        // Making the body kinematic with zero velocity and gravity freezes it in place.
        _rigidbody2D.isKinematic = true;
        isPause = true;
    }

    public void UnPause()
    {
        _rigidbody2D.velocity = _beforePauseVelocity;
        _rigidbody2D.gravityScale = _beforePauseGravityScale;
        _rigidbody2D.isKinematic = _beforePauseIsKinematic;
        isPause = false;
    }

    /// <summary>
    /// 向きを変更する
    /// </summary>
    void _UpdateDirectionFromVelociry(Vector2 dirction)
    {
        if (_directionHandler == null)
            return;
        if (m_HandleDirection==false)
            return;

        if (isKnockBackDirectionHandle)
        {
            return;
        }

        // Horizontal speeds inside ±minSize leave the facing unchanged. For example, with minSize
        // 0.1, an x of 0.05 does nothing. The zero-speed branch therefore never turns the body.
        if ((-1f*minSize) < dirction.x && dirction.x<minSize)
            return;

        if (dirction.x < 0)
        {
            _directionHandler.Left();
        }
        else if (dirction.x > 0)
        {
            _directionHandler.Right();
        }

    }

    Vector2 _CreateHVec(Vector2 inVecNormal)
    {
        // Rotates the normal 90° anticlockwise. For an upward-facing normal such as (0.6, 0.8)
        // this gives (-0.8, 0.6), which is negated to (0.8, -0.6), a rightward slope direction. If
        // the dot product is not negative, Vector2.right is returned instead.
        Vector2 moveVecHorizontal = new Vector2(-inVecNormal.y, inVecNormal.x);

        Vector2 newMoveVec =  Vector2.right;
        if (0.0f > Vector2.Dot(moveVecHorizontal, Vector2.right))
        {
            newMoveVec = -moveVecHorizontal;
        }

        return newMoveVec;
    }

    void _MoveFoothold_LineCast()
    {
        _MoveFoothold();
        _rigidbody2D.gravityScale = defaultGravity;
    }

    void _MoveSky()
    {
        _rigidbody2D.gravityScale = defaultGravity;

        _rigidbody2D.velocity = _rigidbody2D.velocity.y * Vector2.up + Vector2.right * moveSpeed * moveSkyRate * moveAdditiveRate + Vector2.right * moveSpeedAdditive * moveAdditiveRate;
        _UpdateDirectionFromVelociry(_rigidbody2D.velocity);
    }

    void _MoveFoothold()
    {
        if (_groundChecker == null)
        {
            return;
        }

        Vector2 inHitNormal;
        // The contact is sampled on the side the body is moving toward. With no contact, this step
        // leaves velocity unchanged.
        if (_groundChecker.TryGetContactPoint2D(0 > moveSpeed ? TypeDirection.Left : TypeDirection.Right, out inHitNormal) == false)
        {
            return;
        }

        float calcSpeed = moveSpeed+ moveSpeedAdditive;
        RaycastHit2D hit = new RaycastHit2D();
        // A Linecast against the Ground layer ahead of the body. A collider whose shared physics
        // material is named "Glide" zeroes the speed, so the body stands still at its edge.
        if (m_GlideCheckLength > 0f)
        {
            // 摩擦0を歩かないようにする
            hit = Physics2D.Linecast(_MainPos(), _ToPos(calcSpeed), 1 << LayerMask.NameToLayer("Ground"));
            if (hit.collider != null && hit.collider.sharedMaterial != null && hit.collider.sharedMaterial.name == "Glide")
            {
                calcSpeed = 0f;

            }
        }

        if (calcSpeed == 0f)
        {
            // Zero gravity and velocity hold the body still, even on a slope.
            _rigidbody2D.gravityScale = 0f;
            _rigidbody2D.velocity = Vector2.zero;
            _UpdateDirectionFromVelociry(_rigidbody2D.velocity);
        }
        else
        {
            //足場にくっつくためにgravity0.01
            _rigidbody2D.gravityScale = 0.01f * defaultGravity;
            Vector2 newMoveVec = _CreateHVec(inHitNormal) * (calcSpeed) * moveAdditiveRate;
            Vector2 deltaVec = newMoveVec - _rigidbody2D.velocity;

            float mass = 0.0f;

            if (!Mathf.Approximately(Time.deltaTime, 0.0f))
            {
                // Force times one fixed step equals mass times deltaVec, so one AddForce brings
                // velocity to newMoveVec, leaving aside gravity and contacts. Time.deltaTime
                // inside FixedUpdate is the fixed timestep.
                mass = _rigidbody2D.mass / Time.deltaTime;
            }

            Vector2 force = deltaVec * mass;
            _rigidbody2D.AddForce(force);
            _UpdateDirectionFromVelociry(newMoveVec);
        }


    }
    /// <summary>
    /// 起点位置
    /// </summary>
    Vector2 _MainPos()
    {
        return (Vector2)transform.position + Vector2.up * m_GlideOffsetY;
    }

    /// <summary>
    /// 終点位置(移動速度計算後)
    /// </summary>
    Vector2 _ToPos(float calcSpeed)
    {
        // Reaches m_GlideCheckLength ahead in the direction of calcSpeed's sign, at the same
        // height offset as _MainPos.
        return (Vector2)transform.position + Vector2.right * (calcSpeed > 0f ? 1f : -1f) * m_GlideCheckLength + Vector2.up * m_GlideOffsetY;
    }

    public void ResetVelocity()
    {
        _rigidbody2D.velocity = Vector2.zero;
    }
}
