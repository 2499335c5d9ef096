/*
 * Fades out sound of the type in data.m_SoundType through the SoundManager, then succeeds after
 * issuing the call. data.fadeTime is a label, not a number: the duration is the float stored under
 * that label. It is read once in OnStart, so later changes to that parameter are not seen.
 */
using UnityEngine;


namespace NORROVIO.BehaviourTree
{
    public class ActSoundFadeout : Action
    {
        [System.Serializable]
        public struct Data
        {
            public string fadeTime;                      //フェードアウトの時間
            public SOUND_TYPE m_SoundType;           //対応したSEの種類を変える
        }

        public Data data;

        SoundManager _soundManager;  // BGMと効果音を取り扱うスクリプト
        float _fadeTime;             //フェードの時間
        SOUND_TYPE m_SoundType;

        protected override void OnStart()
        {
            _soundManager = Finder.GetManager<SoundManager>();
            _fadeTime = paramsControler.GetObject<float>(data.fadeTime);
        }

        protected override TypeStatus OnUpdate()
        {

            //サウンドを減らす
            _soundManager.FadeOut(data.m_SoundType, _fadeTime);
            return TypeStatus.Success;
        }
        }
}
