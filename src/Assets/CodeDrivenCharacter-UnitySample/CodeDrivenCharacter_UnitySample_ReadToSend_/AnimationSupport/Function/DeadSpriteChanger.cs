/*
 * Passes a sprite from an animation event to UIManager.UiLabine as its dead sprite. The manager is
 * fetched after setup; calls made earlier log this object's name and return.
 */
using UnityEngine;
namespace NORROVIO.AnimationSupport.Function
{
	public class DeadSpriteChanger : MonoBehaviour, ISequenceObserver
	{
		UIManager m_UiManager;
		public void NotifyManagerSetupEnded()
		{
			if (m_UiManager == null) {
				m_UiManager = Finder.GetManager<UIManager> ();
			}
		}

		public void DeadSpriteChanger_SetSprite(Object obj)
		{
			var tmpDeadSprite = obj as Sprite;
			if (m_UiManager == null) {
				Debug.LogWarning (name);
				return;
			}
			m_UiManager.UiLabine.SetDeadSprite (tmpDeadSprite);
		}
	}
}
