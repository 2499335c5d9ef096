/*
 * Drives a falling seed that drifts left while swaying sinusoidally, and that dies when hit or
 * when it touches ground. Setup must run first: it records the sway centre, wires the death drop
 * and the damage and ground triggers, and sets isSetupEnded, which Update checks before moving.
 * Every end path goes through _Destroy, which halts movement and removes the object after the dead
 * animation.
 */
using System.Collections;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using Sirenix.OdinInspector;

public class IvySeed : MonoBehaviour, ISequenceObserver, ISeed
{
	[LabelText("落ちる速さ")]
	public float m_DownSpeed;
	[LabelText("左へ流れる速さ")]
	public float m_LeftSpeed;
	[LabelText("左右の揺れ幅")]
	public float m_RangeX;
	[LabelText("左右の揺れ周期(秒)")]
	public float m_RangeTime;
	[LabelText("アイテム")]
	public SupplyArrow m_SupplyArrow;
	[LabelText("アイテム発生場所")]
	public Transform m_SupplyPosition;
	[LabelText("アイテム速度")]
	public Vector2 m_VelocitySupply;
	public Collider2D m_GroundCollider;

	private DamagedAction m_DamagedAction;
	private Animator m_Animator;

	public float baseX { get; set; }
	public float diffX { get; set; }
	public float rangeTimer { get; set; }

	public bool isSetupEnded { get; set; }
	private bool moveEnd { get; set; }


	public void NotifyManagerSetupEnded()
	{
		Setup();
	}

	public void Setup()
	{
		isSetupEnded = true;

		baseX = transform.position.x;

		GetComponent<DeadAction>()
			.isDiedUxProp
			.Where(isDead => isDead)
			.Subscribe(_ => {
				var item = Instantiate(m_SupplyArrow) as Component;
				item.transform.position = m_SupplyPosition.position;
				item.transform.parent = transform.parent;
				item.GetComponent<Rigidbody2D>().velocity = m_VelocitySupply;
			});

		GetComponent<WeaponOwner>()
			.m_SubjectSendDamage
			.Subscribe(weapon => {
				StartCoroutine(_Destroy());
			});

		int groundLayer = LayerMask.NameToLayer("Ground");
		m_DamagedAction = GetComponent<DamagedAction>();
		m_Animator = GetComponent<Animator>();
		m_GroundCollider.OnTriggerEnter2DAsObservable().Where(collider => collider.gameObject.layer == groundLayer).Subscribe(col => {
			StartCoroutine(_Destroy());
		});
	}

	public void SetDestroy()
	{
		StartCoroutine(_Destroy());
	}

	/// <summary>
	/// Invincibility and the disabled ground collider keep further hits and ground contacts from
	/// acting during the animation. The one-frame yield lets the Animator enter "dead" before
	/// normalizedTime is polled.
	/// </summary>
	private IEnumerator _Destroy()
	{
		m_DamagedAction.programableInvincibble = true;
		m_GroundCollider.enabled = false;

		moveEnd = true;
		
		m_Animator.Play("dead", 0, 0);
		yield return null;
		yield return new WaitWhile(() => m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);
		Destroy(gameObject);
	}

	public void Update()
	{
		if (!isSetupEnded)
		{
			return;
		}
		if (moveEnd)
		{
			return;
		}


		var newPos = transform.position;
		newPos.y -= Time.deltaTime * m_DownSpeed;

		// Repeat keeps rangeTimer in [0, m_RangeTime). Example: with m_RangeTime 2 and m_RangeX
		// 0.5, a rangeTimer of 0.5 gives rate 0.25, and sin(π/2) = 1, so diffX is 0.5.
		rangeTimer = Mathf.Repeat(rangeTimer + Time.deltaTime, m_RangeTime);
		float rate = (rangeTimer / m_RangeTime);
		rate = Mathf.Sin(rate * Mathf.PI * 2);

		diffX = m_RangeX * rate;

		baseX -= m_LeftSpeed * Time.deltaTime;

		newPos.x = baseX + diffX;

		transform.position = newPos;
	}
}
