/*
 * Spawns a drop item once this object's DeadAction reports death. Awake caches sibling components
 * and subscribes according to m_Type, and the subscription is disposed with the GameObject.
 * _CreateItem places the copy, sets its velocity and mirrors it for facing.
 */
using UnityEngine;
using UniRx;
using Sirenix.OdinInspector;

/// <summary>
/// 死亡時にドロップアイテムを射出するスクリプト
/// </summary>
public class DropItemAction : MonoBehaviour
{
	public enum DropType
	{
		IsDead,
	}

	[LabelText("アイテム射出条件")]
	public DropType m_Type;
	[LabelText("アイテム")]
	public DropItemBase m_DropItemBaseOriginal;
	[LabelText("アイテム発生場所")]
	public Transform m_SupplyPositionTransform;
	[LabelText("アイテム速度")]
	public Vector2 m_VelocitySupply;


	private DirectionHandler m_DirectionHandler;
	private DeadAction m_DeadAction;



	void Awake()
	{
		m_DirectionHandler = GetComponent<DirectionHandler>();
		m_DeadAction = GetComponent<DeadAction>();

		switch (m_Type)
		{
		case DropType.IsDead:
			m_DeadAction.isDiedUxProp
				.Where(isDead => isDead)
				.Subscribe(_ => {
					_CreateItem();
				}).AddTo(gameObject);
			break;
		}
	}

	private void _CreateItem()
	{
		var enemyManager = Finder.GetManager<EnemyManager>();
		var transform = this.transform;
		var pos = m_SupplyPositionTransform == null ? transform.position : m_SupplyPositionTransform.position;
		// The copy is parented under the enemy root with worldPositionStays true, and its position
		// is then set explicitly. When the handler faces right, its X scale becomes -1.
		var item = Instantiate(m_DropItemBaseOriginal, enemyManager.EnemyRoot, true);
		item.transform.position = pos;
		item.Rigidbody2D.velocity = m_VelocitySupply;
		if (m_DirectionHandler != null && m_DirectionHandler.isRight)
		{
			item.transform.localScale = new Vector3(-1f, 1f, 1f);
		}
	}
}
