/*
 * Holds whether the point at m_Transform lies inside a moving area, as a reactive flag that others
 * can observe.
 */
using System;
using UniRx;
using UnityEngine;

public class AreaMover : MonoBehaviour
{
    private readonly ReactiveProperty<bool> m_IsInArea = new ReactiveProperty<bool>();

    [Sirenix.OdinInspector.LabelText("チェック位置")]
    public Transform m_Transform;

    public bool IsInArea => this.m_IsInArea.Value;
    public IObservable<bool> OnChangeInArea => this.m_IsInArea;

    public void SetInArea(bool isInArea)
    {
        // Unchanged values are dropped before assignment.
        if (this.IsInArea == isInArea)
        {
            return;
        }
        this.m_IsInArea.Value = isInArea;
    }
}
