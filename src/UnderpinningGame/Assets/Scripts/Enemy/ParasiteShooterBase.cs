/*
 * Launches copies of a VillagerParasite prefab from configured launch points, each with a
 * position, side, angle and speed. OutParasite takes a 1-based index. If that point has an
 * Animator and m_AnimationName is set, it only plays the animation and returns null. The spawn
 * then happens when the point's VariousAnimEvent emits "OutParasite", a link made in Awake.
 * Otherwise _OutParasite spawns at once. Awake must run first, since it fills each Param's
 * Animator.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using Sirenix.OdinInspector;

/// <summary>
/// 寄生体を飛ばすギミック基底クラス
/// </summary>
public class ParasiteShooterBase : MonoBehaviour
{
	#region 変数(public)

	/// <summary>
	/// 飛ばす初期情報
	/// </summary>
	[LabelText("飛ばす")]
	public Param[]		m_ParamArray	= null;

	/// <summary>
	/// 寄生体。InstanceParasiteに使う
	/// </summary>
	[LabelText("寄生体")]
	public VillagerParasite	m_VillagerParasite	= null;

	/// <summary>
	/// 定められた方向を向く
	/// </summary>
	public enum TurnType {
		None,			// 向かない
		RightInverse,	// 右を向いている場合反転
		LeftInverse,	// 左を向いている場合反転
	}
	/// <summary>
	/// When the launch side matches this value, _OutParasite mirrors the spawned parasite by
	/// setting its local scale x to -1.
	/// </summary>
	[LabelText("設定方向を向く")]
	public TurnType		m_TurnDirection	= TurnType.None;

	/// <summary>
	/// 飛ばす時に再生するshooterのアニメーション(Animation)
	/// </summary>
	[LabelText("shooterアニメーション")]
	public string		m_AnimationName		= null;

	[Title( "Editor用情報" )]
	[ShowInInspector, LabelText("ギズモを表示するかどうか")]
	public bool IsDrawGizmos { get; set; }
	
	/// <summary>飛ばす数</summary>
	public int Count { get {
		return m_ParamArray.Length;
	}}

	#endregion
	#region MonoBehaviour

	protected void Awake()
	{
		if( m_ParamArray == null ) {
			return;
		}

		for( int i = 0; i < m_ParamArray.Length; ++i ) {
			var param = m_ParamArray[ i ];
			// Copied per iteration so each subscription's lambda keeps its own 1-based index;
			// capturing i would give every lambda the loop's final value.
			var shootIdx = i + 1;
			param.Animator = param.m_Position.GetComponent<Animator>();

			// Without a VariousAnimEvent or an animation name no event link is made, though the
			// Animator is still cached above.
			if( param.m_Position.GetComponent<VariousAnimEvent>() == null ) {
				continue;
			}
			if( string.IsNullOrWhiteSpace( m_AnimationName ) ) {
				continue;
			}

			// AddTo ties the subscription to this object's lifetime, so it ends when the shooter
			// is destroyed.
			param.m_Position.GetComponent<VariousAnimEvent>().vaeStringFuncProp
				.Where( eventName => eventName == "OutParasite" )
				.Subscribe( eventName => _OutParasite( shootIdx ) )
				.AddTo( gameObject );
		}
	}

	#endregion
	#region Method

	/// <summary>
	/// 寄生体を射出。アニメーションがある場合はアニメーションを再生しnullを返す
	/// </summary>
	/// <param name="index">相対的なインデックス(1~)</param>
	public virtual VillagerParasite OutParasite( int index )
	{
		// Converts the 1-based index to the array slot, so index 1 reads m_ParamArray[0].
		var paramIndex = index - 1;
		var anim = m_ParamArray[ paramIndex ].Animator;
		
		if( anim == null || string.IsNullOrWhiteSpace( m_AnimationName ) ) {
			return _OutParasite( index );
		}
		// Restarts the animation from its first frame on layer 0; the parasite comes later from
		// the OutParasite animation event, so callers get null here.
		anim.Play( m_AnimationName, 0, 0.0f );
		return null;
	}

	/// <summary>
	/// 寄生体射出
	/// </summary>
	/// <param name="index">相対的なインデックス(1~)</param>
	protected virtual VillagerParasite _OutParasite( int index )
	{
		var paramIndex = index - 1;
		var param = m_ParamArray[ paramIndex ];

		// 飛ばす
		var instance = Instantiate( m_VillagerParasite );
		instance.m_InstanceParasite = m_VillagerParasite;
		instance.transform.parent = transform.parent;

		instance.m_GroundCollider.isTrigger = true;
		var fallAccel = Vector3.down * param.m_FallMag;
		if( param.m_IsRight ) {
			// Rotating the downward vector gives the launch velocity with m_FallMag as its speed:
			// for angle 30 and m_FallMag 10, (0,-10) turns counterclockwise to about (5,-8.66),
			// heading right and down; the left branch turns the other way, giving about
			// (-5,-8.66).
			fallAccel = Quaternion.AngleAxis( param.m_Angle, Vector3.forward ) * fallAccel;

			if( m_TurnDirection == TurnType.RightInverse ) {
				instance.transform.localScale = new Vector3( -1, 1, 1 );
			}
		}
		else {
			fallAccel = Quaternion.AngleAxis( param.m_Angle, -Vector3.forward ) * fallAccel;
			
			if( m_TurnDirection == TurnType.LeftInverse ) {
				instance.transform.localScale = new Vector3( -1, 1, 1 );
			}
		}

		instance.GetComponent<Rigidbody2D>().velocity = fallAccel;
		instance.transform.position = param.m_Position.position;

		// イベント登録
		instance.Setup();

		return instance;
	}

	/// <summary>点線を描く</summary>
	protected virtual void OnDrawGizmosSelected()
	{
		if( !IsDrawGizmos ) {
			return;
		}

		foreach( var param in m_ParamArray ) {
			DrawOneParam( param );
		}
	}
	/// <summary>一つの点線を描く</summary>
	private void DrawOneParam( Param param )
	{
		if( param.m_Position == null ) {
			return;
		}
		Gizmos.color = param.m_GizmoColor;

		var speed = param.m_FallMag;
		var angle = param.m_Angle;
		var isRight = param.m_IsRight;

		var worldPos = param.m_Position.transform.position;

		// These rates match the launch velocity set in _OutParasite; with angle 30 and speed 10, a
		// right-side point gives xRate 5 and yRate about -8.66.
		var xRate = -speed * Mathf.Sin( angle * Mathf.Deg2Rad );
		var yRate = -speed * Mathf.Cos( angle * Mathf.Deg2Rad );
		xRate *= isRight ? -1 : 1;

		// Plots a dot every 0.05 seconds up to 1.5 seconds of flight, adding Physics2D gravity to
		// the straight launch line.
		for( float t = 0.0f; t < 1.5f; t += 0.05f ) {
			float X = xRate * t + worldPos.x;
			float Y = 0.5f * Physics2D.gravity.y * t * t + yRate * t + worldPos.y;

			Gizmos.DrawSphere( new Vector3( X, Y, 0 ), 0.05f );
		}
	}

	/// <summary>
	/// 射出タイプをすべて停止
	/// </summary>
	public void StopAllShooter()
	{
		foreach( var p in m_ParamArray ) {
			if( p.Animator != null ) {
				// Deactivating the object that holds each launch point's Animator stops its
				// animation, so no further OutParasite events fire from it.
				p.Animator.gameObject.SetActive( false );
			}
		}
	}

	#endregion
	#region InnerClass

	/// <summary>
	/// One launch point; Animator is not serialized and is filled in Awake from m_Position.
	/// </summary>
	[System.Serializable]
	public class Param
	{
		/// <summary>
		/// ギズモの色
		/// </summary>
		public Color		m_GizmoColor;

		/// <summary>
		/// 射出角度(degree)
		/// </summary>
		public float		m_Angle;

		/// <summary>
		/// 重力加速度(m/(s*s))
		/// </summary>
		public float		m_FallMag;

		/// <summary>
		/// 右向きか
		/// </summary>
		public bool			m_IsRight;

		/// <summary>
		/// 出現予定position
		/// </summary>
		public Transform	m_Position;

		/// <summary>
		/// 出現予定positionのAnimator
		/// </summary>
		public Animator		Animator { set; get; }
	}

	#endregion
}
