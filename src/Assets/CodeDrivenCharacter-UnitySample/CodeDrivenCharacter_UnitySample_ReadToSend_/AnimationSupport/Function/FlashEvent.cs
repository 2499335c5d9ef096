/*
 * Starts a screen flash from an animation event, using the FlashParam at the event's integer
 * index. TransitionManager is only fetched when manager setup ends.
 */
using UnityEngine;
using NORROVIO_UI;
using NORROVIO;
namespace NORROVIO.AnimationSupport.Function
{
	/// <summary>
	/// アニメーション中でフラッシュ演出を行うためのスクリプト
	/// </summary>
	public class FlashEvent : MonoBehaviour, ISequenceObserver
	{
		public FlashParam[] m_FlashParams;

		private TransitionManager m_TransitionManager;
		public void NotifyManagerSetupEnded()
		{
			m_TransitionManager = Finder.GetManager<TransitionManager> ();
		}

		public void FlashEvent_StartFlash(int index)
		{
			m_TransitionManager.StartFlash (m_FlashParams [index]);
		}
	}
}
