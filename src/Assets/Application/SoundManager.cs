/*
 * Plays pooled audio clips for each sound type, mixes group volumes through an AudioMixer, and
 * fades single sources or whole groups. Awake builds a fixed pool of AudioSource slots per type
 * and a name lookup of clip settings. PlaySE claims a free slot, evicting the oldest when all are
 * busy. Update advances every busy slot each frame and frees it when its end callback, clip length
 * or fade-out says so. A group's volume is the saved base volume times a fade rate, written to
 * mixer parameters in decibels. Saved volumes are applied once, after DataManager finishes its
 * scene setup, and non-BGM slots are cleared before each scene load.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

/// <summary>
/// Per-clip settings. The name is matched against AudioClip.name when a clip is played, and volume
/// and isLoop are copied onto the AudioSource.
/// </summary>
[Serializable]
public class SoundFileData
{
    public string name;
    public string guid;
    public float volume;
    public bool isLoop;
};

/// <summary>
/// Asset holding the list of clip settings; Awake turns arrayData into a dictionary, so it must be
/// assigned before Awake runs.
/// </summary>
public class SoundDataContainer : ScriptableObject
{
    [SerializeField]
    public SoundFileData[] arrayData;
};

public class SoundManager : ManagerBase
{
    public AudioMixer m_AudioMixer;
    /// <summary>
    /// Mixer group per sound type, indexed by the integer value of SOUND_TYPE; Awake routes every
    /// slot of type i to arrayGroup[i].
    /// </summary>
    public AudioMixerGroup[] arrayGroup;

    public const int MAX_SOUND_NUM = 10;

    /// <summary>
    /// Two factors multiplied in UpdateVolume: BaseVolume is the user setting and FadeRate is
    /// driven by group fades. Mathf.Lerp clamps their product to 0..1 before it is mapped to
    /// decibels.
    /// </summary>
    public class GroupVolume
    {
        public float BaseVolume { get; set; } = 1f;
        public float FadeRate { get; set; } = 1f;
    }

    /// <summary>
    /// One entry per sound type; Awake fills every element, since the array starts out holding
    /// nulls.
    /// </summary>
    public GroupVolume[] GroupVolumes { get; } = new GroupVolume[3];

    /// <summary>
    /// State of a running group fade; _UpdateGroupFade advances it each frame while IsActive is
    /// set.
    /// </summary>
    private class GroupVolumeFade
    {
        public bool IsActive { get; set; } = false;
        public float FadeTimer { get; set; } = 0f;
        public float FadeTime { get; set; } = 0f;
        public SOUND_FADE FadeType { get; set; } = SOUND_FADE.NONE;
    }

    private GroupVolumeFade[] GroupVolumeFades { get; } = new GroupVolumeFade[3];

    public AudioSource globalAudioSource { get; private set; }

    /// <summary>
    /// Slot count per sound type, by SOUND_TYPE integer value: 2, MAX_SOUND_NUM (10) and 1.
    /// </summary>
    public static readonly int[] s_TypeNums = new int[] { 2, MAX_SOUND_NUM, 1 };

    /// <summary>
    /// Slots per sound type. The elements are structs, so code writes through arr[i].field
    /// directly; copying an element into a local and editing that copy would leave the pool
    /// unchanged.
    /// </summary>
    public AudioSourceHandler[][] arrayArrayAudioSource;
    public SoundDataContainer soundDataContainer;
    private Dictionary<string, SoundFileData> dictSoundData;

    /// <summary>
    /// False from OnNewSceneStart until the setup coroutine finishes; GetEndNewSceneSetup reports
    /// it.
    /// </summary>
    private bool endNewSceneSetup { get; set; }

    private int m_SoundTypeMax;
    private const string BGMName = "BGMVolume";
    private const string SEName = "SEVolume";
    private const string VoiceName = "VOICEVolume";

    public DataManager dataManager { get; private set; }

    /// <summary>
    /// Set once saved volumes have been applied, so later scenes skip that part of the setup.
    /// </summary>
    private bool m_IsSetupEnded;

    /// <summary>
    /// One pooled playback slot. isUsing marks it busy, and playTime is the realtimeSinceStartup at
    /// start, used to pick the slot to evict. soundPastTime counts unscaled seconds since start and
    /// ends non-looping clips. The fade fields drive a volume lerp from initVolume to destVolume
    /// over fadeTime.
    /// </summary>
    public struct AudioSourceHandler
    {
        public bool isUsing;
        public AudioSource source;
        public Func<bool> isEndFunc;
        public Action endAction;
        public float playTime;
        public SoundFileData soundFileData;
        public SOUND_FADE fadeType;
        public float fadeTime;
        public float fadeTimeCount;
        public float initVolume;
        public float destVolume;
        public float soundPastTime;
    }

    void Awake()
    {
        for(int i = 0; i < GroupVolumes.Length; ++i)
        {
            GroupVolumes[i] = new GroupVolume();
        }

        for (int i = 0; i < GroupVolumeFades.Length; ++i)
        {
            GroupVolumeFades[i] = new GroupVolumeFade();
        }

        // m_SoundTypeMax bounds the Update loop, so each SOUND_TYPE value needs an entry in
        // s_TypeNums and in arrayGroup.
        m_SoundTypeMax = Enum.GetNames(typeof(SOUND_TYPE)).Length;
        arrayArrayAudioSource = new AudioSourceHandler[Enum.GetNames(typeof(SOUND_TYPE)).Length][];
        for(int i = 0; i < m_SoundTypeMax; i++)
        {
            AudioSourceHandler[] newArrayAudioSource = new AudioSourceHandler[s_TypeNums[i]];
            for(int j = 0; j < newArrayAudioSource.Length; j++)
            {
                // Each slot gets its own AudioSource on this GameObject, created here once and
                // then reused.
                newArrayAudioSource[j].source = this.gameObject.AddComponent<AudioSource>();
                newArrayAudioSource[j].source.outputAudioMixerGroup = arrayGroup[i];
            }
            arrayArrayAudioSource[i] = newArrayAudioSource;
        }

        dictSoundData = new Dictionary<string, SoundFileData>();
        for(int i = 0; i < soundDataContainer.arrayData.Length; i++)
        {
            // A duplicate name is logged and skipped, so the first entry with that name wins.
            if (dictSoundData.ContainsKey(soundDataContainer.arrayData[i].name))
            {
                Debug.LogError("同名のファイルが登録済み#" + soundDataContainer.arrayData[i].name);
                continue;
            }
            dictSoundData.Add(soundDataContainer.arrayData[i].name, soundDataContainer.arrayData[i]);
        }
    }

    protected override void OnNewSceneStart()
    {
        // Cleared before the coroutine starts, so callers polling GetEndNewSceneSetup wait for
        // this scene's setup.
        endNewSceneSetup = false;
        globalAudioSource = this.GetComponent<AudioSource>();
        StartCoroutine(_ExecCoroutine_SetupNewScene());
    }

    IEnumerator _ExecCoroutine_SetupNewScene()
    {
        if (!m_IsSetupEnded)
        {
            // Polls every frame until DataManager exists and has finished its own setup, because
            // the saved volumes come from it.
            while((dataManager = Finder.GetManager<DataManager>()) == null)
            {
                yield return null;
            }

            while (!dataManager.GetEndNewSceneSetup())
            {
                yield return null;
            }

            _SetGroupVolume(SOUND_TYPE.BGM, dataManager.saveData.GetGroupVolume(SOUND_TYPE.BGM));
            _SetGroupVolume(SOUND_TYPE.SE, dataManager.saveData.GetGroupVolume(SOUND_TYPE.SE));
            _SetGroupVolume(SOUND_TYPE.VOICE, dataManager.saveData.GetGroupVolume(SOUND_TYPE.VOICE));
            // Ramps the listener in only after the group volumes are set.
            StartCoroutine(LisnerFade());

            yield return null;

            m_IsSetupEnded = true;
        }


        endNewSceneSetup = true;
    }


    /// <summary>
    /// Raises AudioListener.volume linearly from near 0 to 1 over one second of unscaled time, so
    /// it also runs while Time.timeScale is 0; after 0.25 s the volume is 0.25.
    /// </summary>
    IEnumerator LisnerFade()
    {
        float time = 0f;
        float max = 1f;
        while (time < max)
        {
            time = Mathf.Min(time + Time.unscaledDeltaTime, max);
            AudioListener.volume = Mathf.Lerp(0f, 1f, time / max);
            yield return null;
        }
        AudioListener.volume = 1f;
        yield break;
    }

    /// <summary>
    /// Applies a volume without saving it; SetGroupVolume does the same and also writes it to save
    /// data.
    /// </summary>
    public void _SetGroupVolume(SOUND_TYPE soundType, float volume)
    {
        GroupVolumes[(int)soundType].BaseVolume = volume;
        UpdateVolume(soundType);
    }

    /// <summary>
    /// Maps base volume times fade rate to a mixer value in dB. BGM and VOICE span -80 to 0 and SE
    /// spans -80 to -5; for example, base 0.5 with fade rate 1 gives -40 dB for BGM and -42.5 dB
    /// for SE.
    /// </summary>
    private void UpdateVolume(SOUND_TYPE soundType)
    {
        var baseVolume = GroupVolumes[(int)soundType].BaseVolume;
        var afterFade = baseVolume * GroupVolumes[(int)soundType].FadeRate;
        switch(soundType)
        {
            case SOUND_TYPE.BGM:
                m_AudioMixer.SetFloat(BGMName, Mathf.Lerp(-80f, 0f, afterFade));
                break;
            case SOUND_TYPE.SE:
                m_AudioMixer.SetFloat(SEName, Mathf.Lerp(-80f, -5f, afterFade));
                break;
            case SOUND_TYPE.VOICE:
                m_AudioMixer.SetFloat(VoiceName, Mathf.Lerp(-80f, 0f, afterFade));
                break;
        }
    }

    public void SetGroupVolume(SOUND_TYPE soundType, float volume)
    {
        _SetGroupVolume(soundType, volume);
        // dataManager is set only by the setup coroutine, so this needs that setup to have found
        // it.
        dataManager.saveData.SetGroupVolume(soundType, volume);
	}

    /// <summary>
    /// Reads the saved value rather than GroupVolumes, so a volume applied only through
    /// _SetGroupVolume is not reflected here.
    /// </summary>
    public float GetGroupVolume(SOUND_TYPE soundType)
    {
        return dataManager.saveData.GetGroupVolume(soundType);
    }

    public void FadeOutBGM(float fadeTime)
    {
        FadeOut(SOUND_TYPE.BGM, fadeTime);
    }

    /// <summary>
    /// Starts a per-source fade to zero on every busy slot of the type; _UpdateSource then lowers
    /// source.volume and frees the slot when the fade ends.
    /// </summary>
    public void FadeOut(SOUND_TYPE type, float fadeTime)
    {
        AudioSourceHandler[] arrayClipInfo = arrayArrayAudioSource[(int)type];
        for (int i = 0; i < arrayClipInfo.Length; i++)
        {
            if ( !arrayClipInfo[i].isUsing)
            {
                continue;
            }

            // Slots already fading out keep their running fade instead of restarting it from their
            // current volume.
            if (arrayClipInfo[i].fadeType == SOUND_FADE.OUT)
            {
                continue;
            }

            arrayClipInfo[i].fadeType = SOUND_FADE.OUT;
            arrayClipInfo[i].fadeTimeCount = 0f;
            arrayClipInfo[i].fadeTime = fadeTime;
            // Starting from the current volume keeps the level continuous when a fade-in was under
            // way.
            arrayClipInfo[i].initVolume = arrayClipInfo[i].source.volume;
            arrayClipInfo[i].destVolume = 0f;
        }
    }

    /// <summary>
    /// Fades the whole group through the mixer rather than each source, and restarts the timer even
    /// if a fade is already active.
    /// </summary>
    public void FadeGroup(SOUND_TYPE type, SOUND_FADE fadeType, float fadeTime)
    {
        var fade = GroupVolumeFades[(int)type];
        fade.FadeTime = fadeTime;
        fade.FadeType = fadeType;
        fade.IsActive = true;
        fade.FadeTimer = 0f;
    }

    /// <summary>
    /// Restores the full group level, for example after a group fade-out has left FadeRate at 0,
    /// which it otherwise keeps.
    /// </summary>
    public void ResumeFadeGroup(SOUND_TYPE type)
    {
        GroupVolumes[(int)type].FadeRate = 1f;
        UpdateVolume(type);
    }

    /// <summary>
    /// Works like FadeOut, but only on slots whose current clip is the given clip reference.
    /// </summary>
    public void FadeOutTargetClip(SOUND_TYPE type, AudioClip clip, float fadeTime)
    {
        AudioSourceHandler[] arrayClipInfo = arrayArrayAudioSource[(int)type];
        for (int i = 0; i < arrayClipInfo.Length; i++)
        {
            if (!arrayClipInfo[i].isUsing)
            {
                continue;
            }

            if (arrayClipInfo[i].fadeType == SOUND_FADE.OUT)
            {
                continue;
            }

            if (arrayClipInfo[i].source.clip != clip)
            {
                continue;
            }

            arrayClipInfo[i].fadeType = SOUND_FADE.OUT;
            arrayClipInfo[i].fadeTimeCount = 0f;
            arrayClipInfo[i].fadeTime = fadeTime;
            arrayClipInfo[i].initVolume = arrayClipInfo[i].source.volume;
            arrayClipInfo[i].destVolume = 0f;
        }
    }

    /// <summary>
    /// Plays audioClip on a free slot of the given type. If isEndFunc is set, it is polled each
    /// frame and stops the sound once it returns true. endAction runs when the slot is freed.
    /// deleyTime is passed to AudioSource.Play as a delay in samples.
    /// </summary>
    public void PlaySE(SOUND_TYPE type, AudioClip audioClip, Func<bool> isEndFunc = null, ulong deleyTime = 0, Action endAction = null)
    {
        if (audioClip == null)
        {
            Debug.LogError("空のオーディオクリップ参照をしてるアニメーションイベントがある");
            return;
        }

        AudioSourceHandler[] arrayClipInfo = arrayArrayAudioSource[(int)type];

        // A BGM clip whose name is already playing is not restarted. A fading-out copy is turned
        // back into a one-second fade-in toward its configured volume, and the call returns.
        if (type == SOUND_TYPE.BGM)
        {
            bool isPlaying = false;

            var arrayClipInfoTemp = arrayArrayAudioSource[(int)type];
            for (int i = 0; i < arrayClipInfoTemp.Length; i++)
            {
                if (arrayClipInfoTemp[i].isUsing && arrayClipInfoTemp[i].source.clip.name == audioClip.name)
                {
                    if (arrayClipInfo[i].fadeType == SOUND_FADE.OUT)
                    {
                        arrayClipInfo[i].fadeType = SOUND_FADE.IN;
                        arrayClipInfo[i].initVolume = arrayClipInfo[i].source.volume;
                        arrayClipInfo[i].destVolume = arrayClipInfo[i].soundFileData.volume;
                        arrayClipInfo[i].fadeTime = 1f;
                    }
                    isPlaying = true;
                }
            }
            if (isPlaying)
            {
                return;
            }
        }

        bool isAllPlaying = true;

        for (int i = 0; i < arrayClipInfo.Length; i++)
        {
            if ( !arrayClipInfo[i].isUsing)
            {
                isAllPlaying = false;
            }
        }

        // When every slot is busy, the slot with the smallest playTime (the earliest started) is
        // stopped to make room; with playTimes 3.0, 1.5 and 2.0, the second slot goes.
        if (isAllPlaying)
        {
            // 全てのクリップが鳴っている場合
            int disposeIndex = -1;
            float oldPlayTime = float.MaxValue;
            for (int i = 0; i < arrayClipInfo.Length; i++)
            {
                if (arrayClipInfo[i].playTime < oldPlayTime)
                {
                    // 登録されたなかで一番古い時間を登録した物を探す
                    disposeIndex = i;
                    oldPlayTime = arrayClipInfo[i].playTime;
                }
            }
            _DisposeSound(type, disposeIndex);
        }

        for (int i = 0; i < arrayClipInfo.Length; i++)
        {
            if ( !arrayClipInfo[i].isUsing)
            {
                // A clip without a settings entry is logged and not played; any eviction above has
                // already happened by then.
                if (!dictSoundData.ContainsKey(audioClip.name))
                {
                    Debug.LogError(audioClip.name + " はありません");
                    continue;
                }

                arrayClipInfo[i].isUsing = true;
                arrayClipInfo[i].source.clip = audioClip;
                if (deleyTime > 0)
                {
                    arrayClipInfo[i].source.Play(deleyTime);
                }
                else
                {
                    arrayClipInfo[i].source.Play();
                }
                arrayClipInfo[i].soundFileData = dictSoundData[audioClip.name];
                arrayClipInfo[i].source.volume = arrayClipInfo[i].soundFileData.volume;
                arrayClipInfo[i].source.loop = arrayClipInfo[i].soundFileData.isLoop;
                arrayClipInfo[i].isEndFunc = isEndFunc;
                // Real time since startup is unaffected by timeScale, and it orders the slots for
                // eviction.
                arrayClipInfo[i].playTime = Time.realtimeSinceStartup;
                arrayClipInfo[i].endAction = endAction;
                // Starts negative by the delay in seconds, taking 44100 samples per second, so the
                // length check in _UpdateSource counts from when the clip really starts; a delay
                // of 22050 gives -0.5.
                arrayClipInfo[i].soundPastTime = -(deleyTime / 44100f);
                break;
            }
        }
    }

    public override bool GetEndNewSceneSetup()
    {
        return endNewSceneSetup;
    }

    /// <summary>
    /// Frees a slot: it runs the slot's endAction first, then stops the source and resets the
    /// bookkeeping. For a slot that is already free it returns false and does nothing, so callers
    /// may call it on every slot.
    /// </summary>
    bool _DisposeSound(SOUND_TYPE type, int index)
    {
        AudioSourceHandler[] sourceHandler = arrayArrayAudioSource[(int)type];
        if ( !sourceHandler[index].isUsing)
        {
            return false;
        }

        if (sourceHandler[index].endAction != null)
        {
            sourceHandler[index].endAction();
        }

        sourceHandler[index].source.Stop();
        sourceHandler[index].source.clip = null;
        sourceHandler[index].isEndFunc = null;
        sourceHandler[index].isUsing = false;
        sourceHandler[index].playTime = 0;
        sourceHandler[index].endAction = null;

        sourceHandler[index].fadeType = SOUND_FADE.NONE;
        sourceHandler[index].fadeTimeCount = 0;
        sourceHandler[index].fadeTime = 0;
        sourceHandler[index].soundPastTime = 0;
        return true;
    }

    /// <summary>
    /// Frees every slot except BGM ones, so background music keeps playing across the scene load.
    /// </summary>
    protected override void OnBeforeLoadScene()
    {
        if (arrayArrayAudioSource != null)
        {
            for (int type = 0; type < Enum.GetNames(typeof(SOUND_TYPE)).Length; type++)
            {
                if (type == ((int)SOUND_TYPE.BGM))
                {
                    continue;
                }

                AudioSourceHandler[] arrayAudioSource = arrayArrayAudioSource[type];
                for (int i = 0; i < arrayAudioSource.Length; i++)
                {
                    _DisposeSound((SOUND_TYPE)type, i);
                }
            }
        }
    }

    /// <summary>
    /// Stops every slot of the type, BGM included, and runs each slot's endAction.
    /// </summary>
    public void StopAllSound(SOUND_TYPE type)
    {
        AudioSourceHandler[] arrayAudioSource = arrayArrayAudioSource[(int)type];
        for (int i = 0; i < arrayAudioSource.Length; i++)
        {
            _DisposeSound(type, i);
        }
    }

    void Update()
    {
        if (arrayArrayAudioSource == null)
        {
            return;
        }

        // For every type, per-source playback and fades run first each frame, then the group fade.
        for (int i = 0; i < m_SoundTypeMax; i++)
        {
            _UpdateSource((SOUND_TYPE)i, arrayArrayAudioSource[i]);
            _UpdateGroupFade((SOUND_TYPE)i);
        }
    }

    /// <summary>
    /// Advances a group fade. The timer uses scaled Time.deltaTime, so group fades stall while
    /// Time.timeScale is 0, and a FadeTime of 0 or less finishes at once. The rate goes from 0 to 1
    /// for IN and from 1 to 0 for OUT; with FadeTime 2 and 0.5 s elapsed, an OUT fade gives rate
    /// 0.75. The final rate stays after IsActive drops.
    /// </summary>
    private void _UpdateGroupFade(SOUND_TYPE type)
    {
        var fade = GroupVolumeFades[(int)type];
        if (!fade.IsActive)
        {
            return;
        }
        fade.FadeTimer += Time.deltaTime;
        float t = 1f;
        if (fade.FadeTime > 0f)
        {
            t = Mathf.Clamp01(fade.FadeTimer / fade.FadeTime);
        }
        if (t >= 1f)
        {
            fade.IsActive = false;
        }
        if (fade.FadeType == SOUND_FADE.OUT)
        {
            t = Mathf.Clamp01(1 - t);
        }
        GroupVolumes[(int)type].FadeRate = t;
        UpdateVolume(type);
    }

    /// <summary>
    /// Updates busy slots with unscaled time, so playback tracking and source fades keep running
    /// during a pause. A slot is freed when isEndFunc returns true, when a non-looping clip's
    /// length has passed, or when a fade-out completes.
    /// </summary>
    void _UpdateSource(SOUND_TYPE type, AudioSourceHandler[] arrayAudioSouce)
    {
        for (int i = 0; i < arrayAudioSouce.Length; i++)
        {
            if ( !arrayAudioSouce[i].isUsing)
            {
                continue;
            }

            arrayAudioSouce[i].soundPastTime += Time.unscaledDeltaTime;

            bool isClear = false;
            if (arrayAudioSouce[i].isEndFunc != null)
            {
                if (arrayAudioSouce[i].isEndFunc())
                {
                    isClear = true;
                }
            }
            if (!arrayAudioSouce[i].source.loop && arrayAudioSouce[i].source.clip.length < arrayAudioSouce[i].soundPastTime)
            {
                isClear = true;
            }

            if ( arrayAudioSouce[i].fadeType!= SOUND_FADE.NONE)
            {
                // fadeTimeCount is capped at fadeTime so t reaches exactly 1; for example,
                // initVolume 0.8 fading toward 0 over 2 s gives 0.6 after 0.5 s.
                arrayAudioSouce[i].fadeTimeCount = Mathf.Min(arrayAudioSouce[i].fadeTimeCount + Time.unscaledDeltaTime, arrayAudioSouce[i].fadeTime);
                float t = 0;
                if (arrayAudioSouce[i].fadeTime > 0)
                {
                    t = arrayAudioSouce[i].fadeTimeCount / arrayAudioSouce[i].fadeTime;
                }
                arrayAudioSouce[i].source.volume = Mathf.Lerp(arrayAudioSouce[i].initVolume, arrayAudioSouce[i].destVolume, t);
                // A finished fade-out frees the slot; a finished fade-in just ends the fade,
                // leaving the volume at destVolume.
                if (t >= 1f)
                {
                    if (arrayAudioSouce[i].fadeType == SOUND_FADE.OUT)
                    {
                        isClear = true;
                    }
                    arrayAudioSouce[i].fadeType = SOUND_FADE.NONE;
                }
            }

            if (isClear)
            {
                // 停止するフラグが立っている場合
                _DisposeSound(type, i);
            }
        }
    }
}
