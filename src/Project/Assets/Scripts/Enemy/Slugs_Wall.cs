/*
 * Runs a wall that drops once, when the player's body enters the fall area or an Arrow enters the
 * arrow area. The drop animation plays. When the animation reaches m_TimeWaitRate of its length,
 * the wall starts one delayed spawn per create point. Each spawn instantiates the enemy prefab
 * after its matching m_TimeArray delay. The spawned object gets a costume animator check, is
 * parented beside the wall and is set up as an awake Slug_S.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Serialization;
using UniRx;
using UniRx.Triggers;


/// <summary>
/// ヒモナメクジ壁落下
/// </summary>
public class Slugs_Wall : EnemyBase
{
	[Sirenix.OdinInspector.LabelText("落下してくるエリア")]
	public Collider2D		m_FallArea;

	[Sirenix.OdinInspector.LabelText("矢に反応するエリア")]
	public Collider2D		m_FallAreaArrow;

	[Sirenix.OdinInspector.LabelText("落下後に発生させるエネミー")]
	public GameObject		m_Object;

	/// <summary>
	/// Normalized time of the drop clip at which spawning begins; for example, 0.5 means halfway
	/// through.
	/// </summary>
	[Sirenix.OdinInspector.LabelText("エネミー発生までにかかる時間")]
	[Range(0.0f, 1.0f)]
	public float			m_TimeWaitRate;

	[Sirenix.OdinInspector.LabelText("エネミーの発生箇所")]
	public Transform[]		m_CreatePointArray;

	/// <summary>
	/// Delay in seconds per create point, indexed like m_CreatePointArray, so it needs at least as
	/// many entries.
	/// </summary>
	[Sirenix.OdinInspector.LabelText("エネミーの発生時間")]
	public float[]			m_TimeArray;

	[Sirenix.OdinInspector.LabelText("アニメーションを発生させる場所")]
	public GameObject		m_AnimationObject;

	/// <summary>
	/// Set when the drop starts and never cleared, so both triggers are ignored after the first
	/// drop.
	/// </summary>
	[Sirenix.OdinInspector.ShowInInspector]
	private bool			m_IsFall;

	private Manager.Costume.CostumeManager	m_CostumeManager;



	/// <summary>
	/// Takes the Animator from the separate animation object instead of this one.
	/// </summary>
	protected override void SetAnimator()
	{
		m_Animator = m_AnimationObject.GetComponent<Animator>();
	}


	protected override void SetupAll()
	{
		var playerLayer = LayerMask.NameToLayer("PlayerBody");
		
		// 落下エリアに接触
		m_FallArea
			.OnTriggerEnter2DAsObservable()
			.Where(_ => !m_IsFall)
			.Where(collider => collider.gameObject.layer == playerLayer)
			.Subscribe(_ => StartCoroutine(_Fall()));

		// 落下エリア（矢判定）に接触
		m_FallAreaArrow
			.OnTriggerEnter2DAsObservable()
			.Where(_ => !m_IsFall)
			.Where(collider => collider.GetComponent<Arrow>() != null)
			.Subscribe(_ => StartCoroutine(_Fall()));

		m_Animator.Play("wall_wait", 0, 0.0f);

		m_CostumeManager = Finder.GetManager<Manager.Costume.CostumeManager>();
	}


	private System.Collections.IEnumerator	_Fall()
	{
		m_IsFall = true;
		m_Animator.Play("drop", 0, 0.0f);
		// One frame lets the Animator report the drop clip before its normalized time is checked.
		yield return null;
		yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < m_TimeWaitRate);

		for (var i = 0; i < m_CreatePointArray.Length; ++i)
		{
			var trs = m_CreatePointArray[i];

			// Each spawn is its own coroutine, so the delays count from the same moment; delays of
			// 0.2 and 0.5 spawn 0.3 seconds apart.
			StartCoroutine(_CreateSlug(m_TimeArray[i], trs));
		}
	}


	private System.Collections.IEnumerator	_CreateSlug(float createTime, Transform trs)
	{
		yield return new WaitForSeconds(createTime);
		var obj = GameObject.Instantiate(m_Object, trs.position, trs.rotation);
		m_CostumeManager.CheckAllAnimatorFromCache(obj);
		obj.transform.SetParent(transform.parent);
		// The prefab must carry Slug_S; Setup runs before SetAwakeState.
		var eb = obj.GetComponent<Slug_S>();
		eb.Setup();
		eb.SetAwakeState();
	}
}
