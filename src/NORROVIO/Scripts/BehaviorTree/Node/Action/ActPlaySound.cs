/*
 * Plays a labelled audio clip once, as a sound effect of the configured type, through the
 * SoundManager, and succeeds on the same tick. Both the clip and the manager are resolved once in
 * OnStart.
 */
using UnityEngine;





namespace NORROVIO.BehaviourTree
{
    public class ActPlaySound : Action
    {
		[System.Serializable]
		public struct Data
		{
			public string label;
			public SOUND_TYPE soundType;
		}
	


	public Data data;



	AudioClip _audioClip;
	SoundManager _soundManager;

    protected override void OnStart()
    {
			//オーディオクリップをサウンドマネージャーから設定
			_audioClip = paramsControler.GetObject<AudioClip>(data.label);
			_soundManager = Finder.GetManager<SoundManager>();
	}

	protected override TypeStatus OnUpdate()
    {

			//サウンドマネージャーから再生指示
			_soundManager.PlaySE(data.soundType, _audioClip, null);

			return TypeStatus.Success;
    }
	}
}
