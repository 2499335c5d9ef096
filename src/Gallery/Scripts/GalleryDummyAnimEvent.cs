using UnityEngine;

/// <summary>
/// ギャラリー用の AnimationEvent を受け取るダミークラス
/// AnimationEvent を有効にするために必要
/// </summary>
public class GalleryDummyAnimEvent : MonoBehaviour
{
	/// <summary>
	/// These are empty receivers so that animation events with these names find a method on this
	/// object.
	/// </summary>
	void ColliderOn()
	{
	}

	void ColliderOff()
	{
	}
}
