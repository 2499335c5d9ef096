/*
 * Plays a sound effect from an animation event. The event string names a SOUND_TYPE and its object
 * parameter supplies the AudioClip; both go to SoundManager.PlaySE. IsNoPlay mutes it.
 */
using UnityEngine;
using NORROVIO;

using NORROVIO.AnimationSupport;

namespace NORROVIO.AnimationSupport.Function
{
	/// <summary>
	/// アニメーション中のサウンドを再生させるためのスクリプト
	/// </summary>
	public class AnimPlaySound : MonoBehaviour
	{
		public bool IsNoPlay{ get; set;}
		private SoundManager soundManager;
		void Update()
		{
			if (soundManager == null) {
				soundManager = Finder.GetManager<SoundManager>();
			}
		}
		public void AnimPlaySound_Play(AnimationEvent data)
		{
			// An event that arrives before the manager is found only fetches the manager, and that
			// sound is skipped.
			if (soundManager == null) {
				soundManager = Finder.GetManager<SoundManager>();
				return;
			}
			if (IsNoPlay) {
				return;
			}
			// Enum.Parse throws unless the string is an exact SOUND_TYPE name.
			SOUND_TYPE soundType = (SOUND_TYPE)System.Enum.Parse (typeof(SOUND_TYPE), data.stringParameter);
			AudioClip clip = data.objectReferenceParameter as AudioClip;
			soundManager.PlaySE (soundType, clip);
		}
	}
}
