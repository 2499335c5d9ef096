using UnityEngine;

/// <summary>
/// 全マネージャーを纏めて管理するクラス
/// </summary>
public class AllManager : MonoBehaviour
{
	ManagerBase[] _arrayManager;

	/// <summary>
	/// 新しいシーンの初期化通知
	/// </summary>
	public void NotifyNewSceneStart()
	{
		// _arrayManager is only filled in Start, so calling this before Start throws a
		// NullReferenceException.
		foreach (var manager in _arrayManager)
		{
			manager.ExecNewSceneStart();
		}
	}

	/// <summary>
	/// 次のシーンをロード前に通知
	/// </summary>
	public void NotifyBeforeLoadScene()
	{
		foreach (var manager in _arrayManager)
		{
			manager.ExecBeforeLoadScene();
		}
	}

	// Start is called before the first frame update
	void Start()
	{
		// 管理しているマネージャーを拾い集める
		_arrayManager = GetComponentsInChildren<ManagerBase>();
	}

	/// <summary>
	/// 全ての管理マネージャーがinitの処理が完了しているか確認する。
	/// uiのwatingとかで制御する
	/// </summary>
	public bool GetEndNewSceneSetup()
	{
		// Every manager is polled with no early exit. The result is true only if all report done,
		// and it is true for an empty array.
		var isEnd = true;
		foreach (var manger in _arrayManager)
		{
			if (!manger.GetEndNewSceneSetup())
			{
				isEnd = false;
			}
		}

		return isEnd;
	}
}
