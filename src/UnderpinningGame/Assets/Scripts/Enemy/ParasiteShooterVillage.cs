/*
 * A shooter that starts only once: when its trigger area first touches the player's body collider,
 * it plays its own "shooter_born" animation. Each parasite it spawns gets IgnoreArrowEvent, which
 * returns true while the parasite is at or above m_FallY's height.
 */
using UnityEngine;
using Sirenix.OdinInspector;

/// <summary>
/// subクラスによる処理を書くためのクラス
/// </summary>
public class ParasiteShooterVillage : ParasiteShooterBase {
	/// <summary>
	/// 寄生体射出開始エリア
	/// </summary>
	[LabelText("寄生体射出開始エリア")]
	public Collider2D	m_Collider		= null;

	/// <summary>
	/// このy座標まで落ちる
	/// </summary>
	[LabelText("このy座標まで落ちる")]
	public Transform	m_FallY			= null;

	private Collider2D	m_PlayerBody	= null;
	private bool		m_IsShoot		= false;
	private Animator	m_Animator		= null;

	private void Awake()
	{
		// Unity calls this class's private Awake instead of the base one, so the base setup is
		// invoked explicitly.
		base.Awake();
		PlayerControler player = GameObject.FindGameObjectWithTag( "Player" ).GetComponent<PlayerControler>();
		m_PlayerBody = player.transform.Find( "body" ).GetComponent<Collider2D>();

		m_Animator = GetComponent<Animator>();
	}
		
	private void Update()
	{
		if( m_IsShoot ) {
			return;
		}
		
		if( m_Collider.IsTouching( m_PlayerBody ) ) {
			// Latched before playing so the animation starts only once.
			m_IsShoot = true;
			m_Animator.Play( "shooter_born", 0, 0.0f );
		}
	}

	/// <summary>
	/// 特殊な射出。インデックス指定で射出設定を無視して射出可能。
	/// </summary>
	protected override VillagerParasite _OutParasite( int index )
	{
		var parasite = base._OutParasite( index );
		if( parasite != null ) {
			parasite.isIgnoreEvent = IgnoreArrowEvent;
		}
		return parasite;
	}

	/// <summary>
	/// 無視可能barrel矢印
	/// </summary>
	public bool IgnoreArrowEvent( Transform inTrans, Collider2D collider )
	{
		if( inTrans.position.y < m_FallY.position.y ) return false;

		return true;
	}
}
