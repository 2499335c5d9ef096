/*
 * Applies knockback to the player. ExecKnockBack derives a horizontal side from the attack's
 * KnockBackType, optionally turns the player, scales the configured vector, marks GroundChecker
 * and raises isKnockBack. Update ends the state once the computed rise time has run out and the
 * player stands on a foothold. SetOffBody can switch off the BindedAction collision for the
 * duration, and Update restores it. DisableKnockBack cancels any active knockback and blocks new
 * ones until EnableKnockBack.
 */
using NORROVIO_Extension;
using UnityEngine;
using UniRx;
using Sirenix.OdinInspector;

[RequireComponent(typeof(GroundChecker))]
[RequireComponent(typeof(DamagedAction))]
public class KnockBackAction : MonoBehaviour
{
    readonly ReactiveProperty<bool> m_IsKnockBack = new ReactiveProperty<bool>();

    public DirectionHandler directionHandler { get; private set; }

    public DamagedAction damagedAction { get; private set; }

    public GroundChecker groundChecker { get; private set; }

    [ShowInInspector,LabelText("ノックバック中")]
    public bool isKnockBack {
        get
        {
            return m_IsKnockBack.Value;
        }
    }

    public System.IObservable<bool> OnKnockBackChange {
        get {
            return m_IsKnockBack;
        }
    }

    public bool isKnockBackDirectionHandle { get; private set; }

    public Vector2 knockBackVector { get; private set; }

    public bool disableKnockBack { get; private set; }

    BindedAction m_BindAction;

    private float sustainTimer { get; set; }
    public System.Func<KnockBackAction, bool> offCollisionFunc { get; set; }

    public void DisableKnockBack()
    {
        disableKnockBack = true;
        m_IsKnockBack.Value = false;
        groundChecker.knockBackState = false;
        groundChecker.OffSky();
    }

    public void EnableKnockBack()
    {
        disableKnockBack = false;
    }

    void Awake()
    {
        damagedAction = GetComponent<DamagedAction>();
        groundChecker = GetComponent<GroundChecker>();
        directionHandler = GetComponent<DirectionHandler>();

        m_BindAction = GetComponent<BindedAction>();
    }

    public void ExecKnockBack(AttackParameter attackParameter, Weapon weapon = null)
    {
        if (disableKnockBack) {
            return;
        }

        // True keeps the configured vector's x sign and false flips it; with a positive x in
        // knockBackVector, true means a push to the right.
        bool inverseBasic = false;

        switch(attackParameter.knockBackType)
        {
            // Follows the attacker's facing; without a weapon, owner or DirectionHandler, the
            // default false is kept.
            case AttackParameter.KnockBackType.SameDirection:
                {
                    if (weapon != null)
                    {
                        if(weapon.owner != null)
                        {
                            DirectionHandler handler;
                            handler = weapon.owner.GetComponent<DirectionHandler>();

                            if(handler != null)
                            {
                                inverseBasic = handler.isRight;
                            }
                        }
                    }
                    break;
                }

            case AttackParameter.KnockBackType.ObjectToPlayerVector:
                {
                    // Player x 5 and weapon x 3 give 2, so the value is true and a positive
                    // configured x pushes the player away from the weapon.
                    var posX = transform.position.x - weapon.transform.position.x;
                    if (posX > 0f)
                    {
                        inverseBasic = true;
                    }
                    break;
                }

            case AttackParameter.KnockBackType.ToTargetObject:
                {
                    // Sign reversed from the case above: a target to the player's right yields
                    // true, which draws the player toward it when the configured x is positive.
                    var posX = attackParameter.m_KnockBackObject.position.x - transform.position.x;
                    if (posX > 0f)
                    {
                        inverseBasic = true;
                    }
                    break;
                }

            case AttackParameter.KnockBackType.InverseDirection:
                {
                    if (weapon != null)
                    {
                        if (weapon.owner != null)
                        {
                            DirectionHandler handler;
                            handler = weapon.owner.GetComponent<DirectionHandler>();

                            if (handler != null)
                            {
                                inverseBasic = !handler.isRight;
                            }
                        }
                    }
                    break;
                }

            case AttackParameter.KnockBackType.TargetObjectToPlayerVector:
                {
                    var posX = transform.position.x - attackParameter.m_KnockBackObject.position.x;
                    if (posX > 0f)
                    {
                        inverseBasic = true;
                    }
                    break;
                }
        }

        // Inverse faces the player against the push and Same faces along it; any other value
        // leaves facing and isKnockBackDirectionHandle untouched.
        switch(attackParameter.m_KnockBackPlayerDirection)
        {
            case AttackParameter.KnockBackPlayerDirection.Inverse:
                if (inverseBasic)
                {
                    directionHandler.Left();
                }
                else
                {
                    directionHandler.Right();
                }
                isKnockBackDirectionHandle = true;
                break;

            case AttackParameter.KnockBackPlayerDirection.Same:
                if (inverseBasic)
                {
                    directionHandler.Right();
                }
                else
                {
                    directionHandler.Left();
                }
                isKnockBackDirectionHandle = true;
                break;
        }

        {
            Vector2 directionMix;
            directionMix = attackParameter.knockBackVector;
            if (!inverseBasic)
            {
                directionMix.x = directionMix.x * -1f;
            }

            directionMix *= attackParameter.knockBackPower;

            // Time for gravity to cancel the vertical speed. Vector (1, 0.5) at power 4 becomes
            // (4, 2), or (-4, 2) when flipped, giving 2/9.81, about 0.2 seconds. Only an upward
            // component marks the player airborne.
            sustainTimer = -1f * directionMix.y / Physics2D.gravity.y;
            
            if (sustainTimer > 0f)
            {
                groundChecker.CallSky();
            }

            groundChecker.knockBackState = true;

            m_IsKnockBack.Value = true;

            knockBackVector = directionMix;
        }
    }

    /// <summary>
    /// Collision is turned off only when a BindedAction exists and the function holds right now;
    /// otherwise the function is dropped and nothing changes.
    /// </summary>
    public void SetOffBody(System.Func<KnockBackAction, bool> inOffCollisionFunc, GameObject target)
    {
        offCollisionFunc = inOffCollisionFunc;

        if (offCollisionFunc != null)
        {
            if (m_BindAction != null && offCollisionFunc(this))
            {
                m_BindAction.CollisionSet(false);
                return;
            }
            offCollisionFunc = null;
        }
    }

    void Update()
    {
        if (isKnockBack)
        {
            // During the rise, the timer counts down and OffSky fires once as it crosses zero.
            // With no rise, or after it, knockback ends on the first frame a foothold is found.
            if (sustainTimer > 0f)
            {
                sustainTimer -= Time.deltaTime;
                if (sustainTimer <= 0)
                {
                    groundChecker.OffSky();
                }
            }
            else
            {
                if (groundChecker.isFoothold)
                {
                    groundChecker.knockBackState = false;
                    m_IsKnockBack.Value = false;
                    isKnockBackDirectionHandle = false;
                }
            }
        }

        if (offCollisionFunc != null)
        {
            // Collision comes back as soon as knockback ends or the function stops holding, and
            // the function is then cleared so this runs only once.
            if (!isKnockBack || !offCollisionFunc(this))
            {
                m_BindAction.CollisionSet(true);
                offCollisionFunc = null;
            }
        }
    }
}
