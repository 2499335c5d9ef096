/*
 * Permit answers whether an action may run. Subclasses register inhibitors, each checking a
 * component type on the same object. Other code attaches restrictions to a target's T component,
 * each tied to an owner object. Any inhibitor or restriction that returns true denies permission.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// 動作制限の基底クラス
/// 同じオブジェクトの他の動作の状態や、外部から付けられた制限で動作を許可しない
/// </summary>
public abstract class RestrictionBase : MonoBehaviour
{
    struct Inhibitor
    {
        public Type type;
        public Func<Component, bool> inhibitFunc;
    }

    struct Restriction
    {
        public Object owner;
        public Func<Object, bool> restrictFunc;
    }

    readonly List<Inhibitor> m_InhibitorList = new List<Inhibitor>();
    readonly List<Restriction> m_RestrictionList = new List<Restriction>();

    /// <summary>
    /// 同じオブジェクトのT型のコンポーネントが条件を満たしている間、動作を許可しない
    /// </summary>
    protected void SetInhibitor<T>(Func<Component, bool> inhibitFunc) where T : Component
    {
        m_InhibitorList.Add(new Inhibitor { type = typeof(T), inhibitFunc = inhibitFunc });
    }

    /// <summary>
    /// 対象のT型の制限に外部からの制限を付ける
    /// ownerが破棄されると制限も外れる
    /// </summary>
    public static void SetRestriction<T>(GameObject target, Object owner, Func<Object, bool> restrictFunc) where T : RestrictionBase
    {
        // Targets without a T component are skipped silently.
        var restriction = target.GetComponent<T>();
        if (restriction == null)
        {
            return;
        }

        restriction.m_RestrictionList.Add(new Restriction { owner = owner, restrictFunc = restrictFunc });
    }

    /// <summary>
    /// 動作してよいか
    /// </summary>
    public virtual bool Permit()
    {
        // Inhibitors are checked before restrictions, so an inhibited call returns before any
        // pruning happens.
        foreach (var inhibitor in m_InhibitorList)
        {
            // A missing component makes its inhibitor inactive rather than blocking.
            var component = GetComponent(inhibitor.type);
            if (component != null && inhibitor.inhibitFunc(component))
            {
                return false;
            }
        }

        // Restrictions whose owner has been destroyed are dropped here, on the next Permit call,
        // because a destroyed Unity object compares equal to null.
        m_RestrictionList.RemoveAll(restriction => restriction.owner == null);
        foreach (var restriction in m_RestrictionList)
        {
            if (restriction.restrictFunc(restriction.owner))
            {
                return false;
            }
        }

        return true;
    }
}
