/*
 * Turns the Animator's root motion into horizontal speed and hands it to MoveAction on each
 * animator move, unless IsActiveRootMove is off.
 */
using UnityEngine;

public sealed class RootMoveAction : MonoBehaviour
{
    public bool IsActiveRootMove { get; set; } = true;
    private Animator m_Animator;
    private MoveAction m_MoveAction;

    private void Awake()
    {
        m_Animator = GetComponent<Animator>();
        m_MoveAction = GetComponent<MoveAction>();
    }

    public void OnAnimatorMove()
    {
        if (!IsActiveRootMove)
        { return; }

        if(!m_Animator || !m_MoveAction)
        { return;}
        
        float speedChange = 0.0f;
        if (!Mathf.Approximately(Time.deltaTime, 0) )
        {
            // The per-frame offset becomes units per second: 0.05 over 0.02 s gives 2.5. A zero
            // delta time yields 0 instead of a division by zero.
            speedChange = (m_Animator.deltaPosition.x / Time.deltaTime);
        }
        m_MoveAction.Move(speedChange);
    }
}
