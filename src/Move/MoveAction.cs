/*
 * Holds a horizontal move speed for a 2D object, lets a MoveRestriction component veto it when one
 * is present, and scales the animator's playback by a product of registered rate callbacks.
 * Callers set the speed through Move or MoveUseDirection. Each Update re-runs Move with the stored
 * speed, so a restriction that starts refusing drops it to zero. Update then recomputes
 * currentAdditiveRate, publishes the moving flag to subscribers of OnMovingChange and sets the
 * animator speed.
 */
using NORROVIO_Extension;
using System.Linq;
using UnityEngine;
using UniRx;

[RequireComponent(typeof(GroundChecker))]
public class MoveAction : MonoBehaviour , IPausable
{
    public ReactiveProperty<bool> isMoveDoneProp = new ReactiveProperty<bool>();

    /// <summary>
    /// 空中で移動処理を読んだ時の速度変化量です
    /// </summary>
    [Tooltip("空中で移動処理を読んだ時の速度変化量です")]
    public float skyRate;

    GroundChecker _groundChecker;
    DirectionHandler _directionHandler;

    readonly ReactiveProperty<bool> m_LocalMoving = new ReactiveProperty<bool>();

    public Animator animator { get; private set; }

    public float speed { get; private set; }
    public bool isMoving {
        get {
            // A nonzero speed does not count as moving while the ground checker reports gliding.
            return (speed != 0) && !_groundChecker.isGlide;
        }
    }

    public struct AdditiveRate
    {
        public string from;
        public System.Func<float> rateFunc;
    }

    public MoveRestriction moveRestriction { get; private set; }

    public bool pausing { get; private set; }
    public float minSize = 0.1f;

    public bool noResetDamageSpeed;
    public float currentAdditiveRate { get; private set; }
    public System.IObservable<bool> OnMovingChange {
        get {
            return m_LocalMoving;
        }
    }

    public bool IsMovingLocal {
        get {
            return m_LocalMoving.Value;
        }
    }

    public float ExternalAdditiveRate { get; set; }

    public float groundAdditiveSpeed { get; private set; }

    public float otherForceSpeed { get; set; }
    public bool DontReflectSpeedToAnimation { get; set; }

    AdditiveRate[] _arrayAdditiveRate;

    public MoveInpassible[] arrayMoveInpassible;

    /// <summary>
    /// If there is no DirectionHandler, the speed passes through unchanged. Otherwise it is negated
    /// when the handler is not facing right, so 3 becomes -3.
    /// </summary>
    public bool MoveUseDirection(float inSpeed)
    {
        float moveSpeed;

        moveSpeed = inSpeed;
        if(_directionHandler != null)
        {
            if (!_directionHandler.isRight)
            {
                moveSpeed *= -1f;
            }
        }

        return Move(moveSpeed);
    }

    public bool Move(float inSpeed)
    {
        // This is reset on every call, so it is nonzero only while a ground rigidbody is found. It
        // is the horizontal part of that body's velocity: (2, -1) gives 2.
        groundAdditiveSpeed = 0f;

        if (_groundChecker.bestNormalRigidbody != null)
        {
            groundAdditiveSpeed = Vector2.Dot(_groundChecker.bestNormalRigidbody.velocity, Vector2.right);
        }

        if (moveRestriction != null) {
            // A refusal zeroes the stored speed and marks the move as not done. Without a
            // MoveRestriction component, any speed is accepted.
            if (!moveRestriction.Permit() || !moveRestriction.InpasiblePermit(inSpeed)) {
                speed = 0f;
                isMoveDoneProp.Value = false;
                return false;
            }
        }

        isMoveDoneProp.Value = true;
        speed = inSpeed;
        return true;
    }

    void Awake()
    {
        this.SetRigidbody2D_Controler();
        ExternalAdditiveRate = 1f;
        _groundChecker = GetComponent<GroundChecker>();
        moveRestriction = GetComponent<MoveRestriction>();
        // There are exactly five rate slots, so a sixth registration fails.
        _arrayAdditiveRate = new AdditiveRate[5];
        _directionHandler = GetComponent<DirectionHandler>();
        arrayMoveInpassible = GetComponentsInChildren<MoveInpassible>().ToArray();
        animator = GetComponent<Animator>();
    }

    /// <summary>
    /// Clears every slot whose source matches. The default struct has a null callback, which frees
    /// the slot for TrySetRate.
    /// </summary>
    public void UnsetRate(string from)
    {
        for (int i = 0; i < _arrayAdditiveRate.Length; i++)
        {
            if (_arrayAdditiveRate[i].from == from)
            {
                _arrayAdditiveRate[i] = default(AdditiveRate);
            }
        }
    }

    /// <summary>
    /// Returns the slot index used. Returns -1 if the source is already registered or all five
    /// slots are full.
    /// </summary>
    public int TrySetRate(string from , System.Func<float> rateFunc)
    {
        AdditiveRate additiveRate;

        for (int i = 0; i < _arrayAdditiveRate.Length; i++)
        {
            if (_arrayAdditiveRate[i].rateFunc != null)
            {
                if(_arrayAdditiveRate[i].from == from)
                {
                    return -1;
                }
            }
        }

        additiveRate.from = from;
        additiveRate.rateFunc = rateFunc;
        for (int i = 0; i < _arrayAdditiveRate.Length; i++)
        {
            if (_arrayAdditiveRate[i].rateFunc == null)
            {
                _arrayAdditiveRate[i] = additiveRate;
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Callbacks 0.5 and 2 with ExternalAdditiveRate 1.5 give 0.5 × 2 × 1.5 = 1.5. With no
    /// callbacks, the result is ExternalAdditiveRate alone.
    /// </summary>
    float _CalcNowRate()
    {
        float rate;

        rate = 1f;

        for (int i = 0; i < _arrayAdditiveRate.Length; i++)
        {
            if (_arrayAdditiveRate[i].rateFunc != null)
            {
                rate *= _arrayAdditiveRate[i].rateFunc();
            }
        }

        rate *= ExternalAdditiveRate;

        return rate;
    }

    void Update()
    {
        // Re-checks the restriction every frame against the last accepted speed.
        Move(speed);

        currentAdditiveRate = _CalcNowRate();
        m_LocalMoving.Value = isMoving;

        if (animator == null)
        {
            return;
        }

        // The animator follows the rate only while moving on ground. In every other case its speed
        // is reset to 1.
        if (!DontReflectSpeedToAnimation && isMoving && _groundChecker.isGround)
        {
            animator.speed = currentAdditiveRate;
        }
        else
        {
            animator.speed = 1f;
        }
    }

    public void Pause()
    {
        // Only the flag is set here. Update itself still runs while pausing.
        pausing = true;
    }

    public void UnPause()
    {
        pausing = false;
    }
}
