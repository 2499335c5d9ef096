/*
 * Each frame, sets the Animator's "pinch" bool to whether the PlayerManager reports a red HP
 * state. The manager is looked up lazily and retried on every frame until it is found.
 */
using UnityEngine;

/// <summary>
/// HPが少ない(赤)間、ピンチのアニメーションにする
/// </summary>
[RequireComponent(typeof(Animator))]
public class PinchAnimation : MonoBehaviour
{
    public Animator animator { get; private set; }

    PlayerManager m_PlayerManager;

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    private void Update()
    {
        if (m_PlayerManager == null)
        {
            m_PlayerManager = Finder.GetManager<PlayerManager>();
            if (m_PlayerManager == null)
            {
                return;
            }
        }

        bool isPinch = m_PlayerManager.hpState == PlayerHP_State.Red;
        // The parameter is written only when it differs, which keeps the frame-by-frame poll
        // cheap.
        if (animator.GetBool("pinch") != isPinch)
        {
            animator.SetBool("pinch", isPinch);
        }
    }
}
