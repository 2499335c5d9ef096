/*
 * Tracks whether the object is bound and by whom, and publishes changes through a UniRx
 * ReactiveProperty. Bind can turn off the child "body" colliders, disable the GroundChecker and
 * zero the movement, remembering what it changed, and Release undoes only those changes. Without
 * force, an object that is already bound or dead refuses a new bind.
 */
using System;
using UnityEngine;
using UniRx;

/// <summary>
/// 拘束される動作
/// </summary>
public class BindedAction : MonoBehaviour
{
    /// <summary>
    /// OnBinded exposes this property, so subscribers receive true on bind and false on release.
    /// </summary>
    readonly ReactiveProperty<bool> m_IsBinded = new ReactiveProperty<bool>();

    public bool isBinded
    {
        get
        {
            return m_IsBinded.Value;
        }
    }

    /// <summary>
    /// 拘束状態の変化(解放時はfalse)
    /// </summary>
    public IObservable<bool> OnBinded
    {
        get
        {
            return m_IsBinded;
        }
    }

    /// <summary>
    /// 拘束しているオブジェクト
    /// </summary>
    public GameObject binder { get; private set; }

    GroundChecker m_GroundChecker;
    MoveAction m_MoveAction;
    DeadAction m_DeadAction;
    Collider2D[] m_BodyColliderArray;

    bool m_IsOffBody;
    bool m_IsDisableGround;

    void Awake()
    {
        m_GroundChecker = GetComponent<GroundChecker>();
        m_MoveAction = GetComponent<MoveAction>();
        m_DeadAction = GetComponent<DeadAction>();

        // Without a child named "body" the array is empty and CollisionSet does nothing.
        var body = transform.Find("body");
        m_BodyColliderArray = body != null ? body.GetComponents<Collider2D>() : new Collider2D[0];
    }

    /// <summary>
    /// 拘束する
    /// </summary>
    /// <param name="inBinder">拘束するオブジェクト</param>
    /// <param name="offBody">拘束中は体の判定を切る</param>
    /// <param name="force">拘束中や死亡中でも拘束する</param>
    /// <param name="disableGround">拘束中は接地判定を止める</param>
    /// <param name="stopMove">移動を止める</param>
    /// <returns>拘束できたか</returns>
    public bool Bind(GameObject inBinder, bool offBody = true, bool force = false, bool disableGround = true, bool stopMove = true)
    {
        if (!force)
        {
            if (isBinded)
            {
                return false;
            }

            if (m_DeadAction != null && m_DeadAction.isDied)
            {
                return false;
            }
        }

        // On a forced rebind the previous body colliders are restored first, so the new offBody
        // choice starts from enabled colliders.
        if (isBinded)
        {
            _RestoreBody();
        }

        binder = inBinder;

        m_IsOffBody = offBody;
        if (m_IsOffBody)
        {
            CollisionSet(false);
        }

        // Ground checking is disabled once and flagged, so a forced rebind does not disable it
        // twice and Release re-enables it only once.
        if (disableGround && !m_IsDisableGround && m_GroundChecker != null)
        {
            m_GroundChecker.SetDisable();
            m_IsDisableGround = true;
        }

        if (stopMove && m_MoveAction != null)
        {
            m_MoveAction.Move(0f);
        }

        // The flag is set after binder and the colliders, so subscribers already see the new
        // binder.
        m_IsBinded.Value = true;
        return true;
    }

    /// <summary>
    /// 拘束を解く
    /// </summary>
    /// <returns>拘束されていたか</returns>
    public bool Release()
    {
        if (!isBinded)
        {
            return false;
        }

        _RestoreBody();

        // The flag is only set when a GroundChecker exists, so there is always one to re-enable
        // here.
        if (m_IsDisableGround)
        {
            m_GroundChecker.SetEnable();
            m_IsDisableGround = false;
        }

        binder = null;
        m_IsBinded.Value = false;
        return true;
    }

    /// <summary>
    /// 体の判定を切り替える
    /// </summary>
    public void CollisionSet(bool enable)
    {
        foreach (var collider in m_BodyColliderArray)
        {
            collider.enabled = enable;
        }
    }

    void _RestoreBody()
    {
        if (m_IsOffBody)
        {
            CollisionSet(true);
            m_IsOffBody = false;
        }
    }
}
