/*
 * Exection stops movement when a MoveAction exists, then restarts the eat animation from its
 * beginning on layer 0, even if it is already playing.
 */
using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// 戦闘中にプレイヤーを食べる動作
/// </summary>
public class CombatEatAction : MonoBehaviour
{
    [SerializeField, LabelText("食べるアニメーション")]
    private string m_EatAnimationName = "eat";

    MoveAction m_MoveAction;
    Animator m_Animator;

    void Awake()
    {
        m_MoveAction = GetComponent<MoveAction>();
        m_Animator = GetComponent<Animator>();
    }

    /// <summary>
    /// 移動を止めて食べるアニメーションを再生する
    /// </summary>
    public void Exection()
    {
        if (m_MoveAction != null)
        {
            m_MoveAction.Move(0f);
        }

        // The Animator is not null-checked, so the object must have one.
        m_Animator.Play(m_EatAnimationName, 0, 0f);
    }
}
