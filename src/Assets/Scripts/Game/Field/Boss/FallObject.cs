/*
 * Plays a named animation on a target Animator the first time the player's controller enters the
 * trigger collider, then ignores every later entry.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;

/// <summary>
/// プレイヤーとの接触で落ちる
/// </summary>
public class FallObject : MonoBehaviour
{
    [Sirenix.OdinInspector.LabelText("起動コライダ")]
    public Collider2D m_TriggerCollider = null;

    [Sirenix.OdinInspector.LabelText("再生アニメーション名")]
    public string m_AnimationName;

    [Sirenix.OdinInspector.LabelText("対象アニメーター")]
    public Animator m_Animator = null;

    protected PlayerControler m_PlayerControler;

    private bool m_IsPlayEnd = false;

    private void Awake()
    {
        // Looks up the object tagged Player during Awake, so the trigger filter can compare each
        // entering collider's owner against this controller.
        m_PlayerControler = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControler>();

        m_TriggerCollider.OnTriggerEnter2DAsObservable()
            .Where(col => !m_IsPlayEnd && Finder.SearchOwner<PlayerControler>(col) == m_PlayerControler)
            .Subscribe(_ =>
            {
                m_Animator.Play(m_AnimationName);
                // Setting this flag after Play makes the Where filter reject all later trigger
                // entries, so the animation starts only once per instance.
                m_IsPlayEnd = true;
            });


    }
}
