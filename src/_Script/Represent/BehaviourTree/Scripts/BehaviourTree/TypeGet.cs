namespace NORROVIO.BehaviourTree
{
/// <summary>
/// オブジェクトの取得方法
/// </summary>
public enum TypeGet
{
	/// <summary> 取得しない </summary>
	None,
	/// <summary> 自分自身 (パス指定で子供) </summary>
	ThisObject,
	/// <summary> プレイヤー (パス指定で子供) </summary>
	Player,
	/// <summary> 名前で検索 </summary>
	FindWithName,
	/// <summary> ラベルのパスから取得 </summary>
	Label,
	/// <summary> guidで参照 </summary>
	Any,
}
}
