/*
 * Destroys its object once the animator's base-layer state has played through once, that is, when
 * normalized time reaches 1; without an Animator the object is never removed.
 */
using UnityEngine;

/// <summary>
/// アニメーションから出した攻撃エフェクト
/// エフェクトのアニメーションが終わったら消える
/// </summary>
public class WeaponEffect : MonoBehaviour
{
    Animator m_Animator;

    void Start()
    {
        m_Animator = GetComponent<Animator>();
    }

    void Update()
    {
        if (m_Animator == null)
        {
            return;
        }

        if (m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
        {
            Destroy(gameObject);
        }
    }
}
