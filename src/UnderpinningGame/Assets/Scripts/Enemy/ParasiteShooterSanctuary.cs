/*
 * Spawns like the base shooter, but gives each spawned parasite the last-stage object's
 * IgnoreArrowEvent as its isIgnoreEvent check.
 */
using UnityEngine;
using Sirenix.OdinInspector;

/// <summary>
/// subクラスによる処理を書くためのクラス
/// </summary>
public class ParasiteShooterSanctuary : ParasiteShooterBase {

	/// <summary>
	/// ラストステージ
	/// </summary>
	[LabelText("ラストステージ")]
	public Sanctuary10		m_Sanctuary		= null;

	/// <summary>
	/// 特殊な射出。インデックス指定で射出設定を無視して射出可能。
	/// </summary>
	protected override VillagerParasite _OutParasite( int index )
	{
		var parasite = base._OutParasite( index );
		if( parasite != null ) {
			parasite.isIgnoreEvent = m_Sanctuary.IgnoreArrowEvent;
		}
		return parasite;
	}
}
