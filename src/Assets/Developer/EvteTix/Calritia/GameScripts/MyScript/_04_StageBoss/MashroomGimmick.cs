/*
 * Switches the Animator between the "wait" and "mashroom_gimmick" states, restarting each from its
 * start, as objects on the PlayerBody layer enter or leave the m_AnimArea trigger.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using Sirenix.OdinInspector;

public class MashroomGimmick : MonoBehaviour
{
	[LabelText("アニメーションエリア")]
	public Collider2D m_AnimArea;

	private Animator m_Animator;


	void Awake()
	{
		var playerLayer = LayerMask.NameToLayer("PlayerBody");
		m_Animator = GetComponent<Animator>();
		m_Animator.Play("wait", 0, 0);
		m_AnimArea.OnTriggerEnter2DAsObservable().Where(collider => collider.gameObject.layer == playerLayer).Subscribe(_ => {
			m_Animator.Play("mashroom_gimmick", 0, 0);
		});
		m_AnimArea.OnTriggerExit2DAsObservable().Where(collider => collider.gameObject.layer == playerLayer).Subscribe(_ => {
			m_Animator.Play("wait", 0, 0);
		});
		
	}
}
