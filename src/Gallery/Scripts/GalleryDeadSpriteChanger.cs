/*
 * One-shot dead-sprite setter for the gallery. NotifyManagerSetupEnded fetches the UIManager and
 * arms it, and the next sprite call from an animation event uses up that arming. Calls after that
 * do nothing until it is armed again.
 */
using UnityEngine;

using Sirenix;
using Sirenix.OdinInspector;
/// <summary>ギャラリー用の死亡立絵の設定クラス
/// AnimationClipのEvent で登録して使用する</summary>
public class GalleryDeadSpriteChanger : MonoBehaviour, ISequenceObserver
{
	UIManager m_UIManager;
	bool m_IsInit;

	#region ISequenceObserver
	public void NotifyManagerSetupEnded()
	{
		if (m_UIManager == null)
		{
			m_UIManager = Finder.GetManager<UIManager>();
		}

		m_IsInit = true;
	}
	#endregion

	/// <summary>立ち絵の設定</summary>
	public void DeadSpriteChanger_SetSprite(Object obj)
	{
		if (!m_IsInit)
		{
			return;
		}
		m_IsInit = false;

		// An argument that is not a Sprite becomes null here.
		var sprite = obj as Sprite;

		if (m_UIManager == null)
		{
			Debug.LogWarning(this.name);
			return;
		}

		m_UIManager.SetDeadUI(true);
		m_UIManager.UiLabine.SetDeadSprite(sprite);
	}
}
