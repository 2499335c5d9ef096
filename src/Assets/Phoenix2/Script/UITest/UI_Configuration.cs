/*
 * Drives a settings screen with volume sliders, key and axis rebinding buttons, screen-size and
 * language toggles, a darkness-mode dropdown, an info panel of device data, and buttons to go home
 * or quit. Start runs a coroutine that waits for DataManager, SoundManager and InputManager to
 * exist and finish scene setup, then wires the listeners and sets IsSetup; until then Update does
 * nothing. Each frame Update pushes slider values to the sound groups, polls for a new binding
 * while a rebind slot is selected, and rebuilds the info text while its panel is shown. Any change
 * sets m_IsDirty, and EndExection saves once when the screen closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using InputSystem;

public class UI_Configuration : MonoBehaviour
{

    public GameObject InfoPanel;


    public Button ButtonKeyConfig_AllReset;
    public Button ButtonShowInfoPanel;
	public Button ButtonExitInfoPanel;
	public Button ButtonBackHome;
    public Button ButtonQuitGame;

    [UnityEngine.Serialization.FormerlySerializedAs("ToggleLargeSize")]
    public Toggle ToggleFullScreen;
    [UnityEngine.Serialization.FormerlySerializedAs("ToggleSmallSize")]
    public Toggle ToggleDefaultSize;
    public Toggle ToggleX2Size;

    public Toggle[] LanguageToggleArray;

    [Serializable]
    public class ButtonSetting
    {
        public InputValue m_InputValue;
        public Button[] m_ButtonArray;
    }


    public ButtonSetting[] m_ArrayButtonSetting;

    public Slider SliderBGM;
    public Slider SliderSE;
    public Slider SliderVoice;

    public InputField InfoText;

    public Dropdown MaskDropDown;



    public AudioClip m_SETestClip;
    public AudioClip m_VoiceTestClip;

    public Text m_VersionText;


    private DataManager DataManager { get; set; }
    private SoundManager SoundManager { get; set; }
    private InputManager InputManager { get; set; }

    /// <summary>
    /// Both properties return the save data's own objects, so edits made through them change
    /// saveData directly.
    /// </summary>
    public Dictionary<string, KeyCode[]> _dictionaryKeycode
    {
        get
        {
            return DataManager.saveData._dictionaryKeyCode;
        }
    }


    public SaveData.InputDatas[] _inputDatasArray
    {
        get
        {
            return DataManager.saveData.inputDatasArray;
        }
    }

    /// <summary>
    /// The selected rebind slot, as key type and slot index. Both are -1 when nothing is selected,
    /// and polling runs only while both are non-negative.
    /// </summary>
    private int m_IndexConfigurationKeyType;
    private int m_IndexConfigurationIndex;


    private bool IsSelectKeyConfig
    {
        get
        {
            return (m_IndexConfigurationKeyType >= 0) || !(m_IndexConfigurationKeyType < 0);
        }
    }

    public bool IsSetup { get; private set; }

    void Start()
    {
        StartCoroutine(_ExecCoroutine_Setup());
    }

    private bool m_IsDirty = false;

    private IEnumerator _ExecCoroutine_Setup()
	{
        // DataManager が有効になるまで待つ
        yield return new WaitWhile(() =>
        {
            // The assignment inside the predicate stores the manager as soon as the lookup
            // succeeds, so the field is already set when the wait ends.
            return (DataManager = Finder.GetManager<DataManager>()) == null;
        });

        // Each manager must also report its scene setup finished before the next one is awaited,
        // so the code below can read its data.
        yield return new WaitWhile(() =>
        {
            return !DataManager.GetEndNewSceneSetup();
        });

        yield return new WaitWhile(() =>
        {
            return (SoundManager = Finder.GetManager<SoundManager>()) == null;
        });

        yield return new WaitWhile(() =>
        {
            return !SoundManager.GetEndNewSceneSetup();
        });

        yield return new WaitWhile(() =>
        {
            return (InputManager = Finder.GetManager<InputManager>()) == null;
        });

        yield return new WaitWhile(() =>
        {
            return !InputManager.GetEndNewSceneSetup();
        });


        IsSetup = true;

        m_VersionText.text = DataManager.version;

        ButtonBackHome.onClick.AddListener(() =>
        {
            var soundManager = Finder.GetManager<SoundManager>();
            var timeManager = Finder.GetManager<TimeManager>();
            var sequenceManager = Finder.GetManager<SequenceManager>();

            soundManager.FadeOutBGM(2f);
            timeManager.UnPause();
            sequenceManager.ChangeScene("Home", string.Empty);
        });


        // 終了ボタン
        ButtonQuitGame.onClick.AddListener(() =>
           {
               if (IsSelectKeyConfig == true)
               {
                   return;
               }
               // Disables every Selectable under this screen so no further clicks reach it while
               // the quit goes ahead.
               var selectables = GetComponentsInChildren<Selectable>();

               foreach (var selectable in selectables)
               {
                   selectable.interactable = false;
               }
               var sequenceManager = Finder.GetManager<SequenceManager>();
               sequenceManager.QuitGame();
           }
         );



        // The initial values are set before the listeners below are added, so they do not mark the
        // screen dirty.
        SliderBGM.value = SoundManager.GetGroupVolume(SOUND_TYPE.BGM);
        SliderSE.value = SoundManager.GetGroupVolume(SOUND_TYPE.SE);
        SliderVoice.value = SoundManager.GetGroupVolume(SOUND_TYPE.VOICE);

        // Slider changes only mark the screen dirty; _UpdateBGMSound sends the volumes to
        // SoundManager every frame.
        SliderBGM.onValueChanged.AddListener((float value) =>
        {
            m_IsDirty = true;
        });
        SliderSE.onValueChanged.AddListener((float value) =>
        {
            m_IsDirty = true;
        });
        SliderVoice.onValueChanged.AddListener((float value) =>
        {
            m_IsDirty = true;
        });

		ButtonKeyConfig_AllReset.onClick.AddListener(() =>
		{
            // Resets the bindings to their defaults, then refreshes the labels, which also clears
            // any selected slot.
            DataManager.saveData.SetDefaultKeycode();
			m_IsDirty = true;
			_UpdateIndexKeycode();
		});

        for (int k = 0; k < m_ArrayButtonSetting.Length; k++)
        {
            var setting = m_ArrayButtonSetting[k];
            for (int i = 0; i < setting.m_ButtonArray.Length; i++)
            {
                var button = setting.m_ButtonArray[i];
                // Per-iteration copies of k and i, so each lambda keeps its own pair instead of
                // the loop's final values. For example, the button at k = 2, i = 1 selects slot
                // (2, 1).
                int keytype = k;
                int index = i;
                button.onClick.AddListener(() =>
                {
                    m_IsDirty = true;
                    _UpdateConfigurationButtonState(keytype, index);
                });
            }
        }


        _UpdateIndexKeycode();

        // インフォ

        ButtonShowInfoPanel.onClick.AddListener(() =>
        {
            InfoPanel.SetActive(true);
        });

		ButtonExitInfoPanel.onClick.AddListener(() =>
		{
			InfoPanel.SetActive(false);
		});

        MaskDropDown.onValueChanged.AddListener((int index) =>
        {
            // The camera is looked up by name on every change, and the choice is ignored if it is
            // not found. The dropdown index is cast to DarknessHandler.Mode, so the option order
            // must match the enum order.
            var main = GameObject.Find("NormalCamera");
            if (main == null)
            {
                return;
            }
            var handler = main.GetComponent<DarknessHandler>();
            handler.mode = (DarknessHandler.Mode)index;
        });


        // UniRx's OnValueChangedAsObservable also emits the current isOn on subscribe, so the
        // toggle already on here calls SetScreenSize with its size and marks the screen dirty
        // during setup.
        UpdateScreenToggle(DataManager.ScreenData.ScreenSizeType);

        // Keeps the toggles in step when the size changes elsewhere; AddTo disposes the
        // subscription together with this GameObject.
        DataManager.ScreenData.OnChangeScreenSizeType
            .Subscribe(UpdateScreenToggle)
            .AddTo(gameObject);


        // toggle動作
        DataManager.ScreenData.OnEnable2X
            .Where((isOn) => isOn != ToggleX2Size.gameObject.activeSelf)
            .Subscribe((bool isOn) =>
            {
                ToggleX2Size.gameObject.SetActive(isOn);
            })
            .AddTo(gameObject);

        // Each size toggle reacts only to being turned on, so the paired turn-offs from
        // UpdateScreenToggle do not call SetScreenSize.
        ToggleDefaultSize.OnValueChangedAsObservable()
            .Where((bool isOn)=>isOn == true)
            .Subscribe((_) => {
                DataManager.ScreenData.SetScreenSize(ScreenSizeType.Default);
                m_IsDirty = true;
            })
            .AddTo(gameObject);

        ToggleX2Size.OnValueChangedAsObservable()
            .Where((bool isOn)=>isOn==true)
            .Subscribe((_) => {
                DataManager.ScreenData.SetScreenSize(ScreenSizeType.X2);
                m_IsDirty = true;
            })
            .AddTo(gameObject);

        ToggleFullScreen.OnValueChangedAsObservable()
            .Where((bool isOn) => isOn == true)
            .Subscribe((_) => {
                DataManager.ScreenData.SetScreenSize(ScreenSizeType.FullScreen);
                m_IsDirty = true;
            })
            .AddTo(gameObject);

        LanguageType type = DataManager.GetLanguageType();
        // Toggle i stands for (LanguageType)i, so the array must follow the enum order. isOn is
        // set before the listener is added, so this first setting does not mark the screen dirty.
        for (int i = 0; i < LanguageToggleArray.Length; i++)
        {
            var lang_type = (LanguageType)i;
			var toggle = LanguageToggleArray[i];

			toggle.isOn = lang_type == type;
			// Any change marks the screen dirty, but only turning a toggle on sets the language.
			toggle.onValueChanged.AddListener((isOn) =>
			{
				m_IsDirty = true;

				if (isOn)
				{
					DataManager.SetLanguageType(lang_type);
				}
			});
        }

        m_IndexConfigurationKeyType = -1;
        m_IndexConfigurationIndex = -1;
    }

    /// <summary>
    /// Turns on only the toggle for the given size and turns the other two off; a size outside
    /// these three cases leaves all toggles as they are.
    /// </summary>
    private void UpdateScreenToggle(ScreenSizeType screenSizeType)
    {
        switch (screenSizeType)
        {
            case ScreenSizeType.FullScreen:
                ToggleDefaultSize.isOn = false;
                ToggleFullScreen.isOn = true;
                ToggleX2Size.isOn = false;
                break;
            case ScreenSizeType.Default:
                ToggleDefaultSize.isOn = true;
                ToggleFullScreen.isOn = false;
                ToggleX2Size.isOn = false;
                break; ;
            case ScreenSizeType.X2:
                ToggleDefaultSize.isOn = false;
                ToggleFullScreen.isOn = false;
                ToggleX2Size.isOn = true;
                break;
        }
    }


    /// <summary>
    /// Plays a test clip in the matching group so the volume chosen on the slider can be heard.
    /// </summary>
    public void OnDragEndSESlider()
    {
        SoundManager.PlaySE(SOUND_TYPE.SE, m_SETestClip);
    }

    public void OnDragEndVoiceSlider()
    {
        SoundManager.PlaySE(SOUND_TYPE.VOICE, m_VoiceTestClip);
    }

    private void _ActiveButton(int keyType, int index)
    {
    }

    private void _OnMaskModeChanged(int index)
    {
    }


    /// <summary>
    /// Disables only the selected button, so it reads as waiting for input, and enables all the
    /// others. Passing (-1, -1) matches no button, so every button is enabled and the selection
    /// ends.
    /// </summary>
    private void _UpdateConfigurationButtonState(int keyType, int index)
    {
        for (int k = 0; k < m_ArrayButtonSetting.Length; k++)
        {
            var setting = m_ArrayButtonSetting[k];
            for (var i = 0; i < setting.m_ButtonArray.Length; i++)
            {
                var button = setting.m_ButtonArray[i];
                bool isOn = k == keyType && index == i;
                button.interactable = !isOn;
            }
        }


        // キー取得判定のスナップを設定
        InputUtil.inst.SnapIgnoreAxisType();

        m_IndexConfigurationKeyType = keyType;
        m_IndexConfigurationIndex = index;
    }

    private void _UpdateIndexKeycode()
    {
        for (int k = 0; k < m_ArrayButtonSetting.Length; k++)
        {
            var setting = m_ArrayButtonSetting[k];
            for (var i = 0; i < setting.m_ButtonArray.Length; i++)
            {
                var button = setting.m_ButtonArray[i];
                // Each label is the slot's OneInput converted with ToString.
                var text = button.GetComponentInChildren<Text>();
                var oneinput = _inputDatasArray[(int)setting.m_InputValue].m_OneInputArray[i];
                text.text = oneinput.ToString();
            }
        }

        _UpdateConfigurationButtonState(-1, -1);
    }


    /// <summary>
    /// Called every frame from Update, so slider values reach SoundManager while dragging, not only
    /// when the screen saves.
    /// </summary>
    private void _UpdateBGMSound()
    {
        SoundManager.SetGroupVolume(SOUND_TYPE.BGM, SliderBGM.value);
        SoundManager.SetGroupVolume(SOUND_TYPE.SE, SliderSE.value);
        SoundManager.SetGroupVolume(SOUND_TYPE.VOICE, SliderVoice.value);
    }


    void Update()
    {
        if (IsSetup == false)
        {
            return;
        }
        _Update_ConfirationKeycode();
        _UpdateBGMSound();
        _UpdateInfoText();
    }

    /// <summary>
    /// Polls input for the selected slot. A key takes priority over an axis when both are active in
    /// the same frame.
    /// </summary>
    private void _Update_ConfirationKeycode()
    {
        if (m_IndexConfigurationIndex < 0)
        {
            return;
        }
        if (m_IndexConfigurationKeyType < 0)
        {
            return;
        }

        SaveData.OneInput oneinput = null;
        KeyCode keyCode = GetCurrentKeyCode();
        AxisType axisType = InputUtil.inst.GetCurrentAxisType();
        if (keyCode != KeyCode.None)
        {
            oneinput = new SaveData.OneInput()
            {
                m_InputType = InputType.Key,
                m_KeyCode = keyCode,
            };
        }
        if (oneinput == null && axisType != AxisType.None)
        {
            oneinput = new SaveData.OneInput()
            {
                m_InputType = InputType.Axis,
                m_AxisType = axisType
            };

        }
        if (oneinput == null)
        {
            return;
        }

        // Any slot that compares equal under OneInput's == is cleared to None first, so an input
        // ends up bound to one slot. For example, if slot (0, 0) equals the new input and slot (2,
        // 1) is selected, (0, 0) becomes None and (2, 1) gets the input.
        for (int i = 0; i < _inputDatasArray.Length; i++)
        {
            var oneInputArray = _inputDatasArray[i].m_OneInputArray;
            for (int j = 0; j < oneInputArray.Length; j++)
            {
                if (oneInputArray[j] == oneinput)
                {
                    // 存在した場合はなかった事にする
                    oneInputArray[j] = SaveData.OneInput.None;
                }
            }
        }

        _inputDatasArray[m_IndexConfigurationKeyType].m_OneInputArray[m_IndexConfigurationIndex] = oneinput;
        InputManager.SetRepushIgnoreAll();

        // Refreshing the labels also clears the selection, so one press binds one slot and polling
        // stops.
        _UpdateIndexKeycode();
    }

    private KeyCode GetCurrentKeyCode()
    {
        KeyCode keyCode = InputUtil.inst.GetCurrentKeyCode();
        if (keyCode == KeyCode.None)
        {
            return KeyCode.None;
        }
        // For key type 3 only, a Mouse0 press counts as no key, so that slot cannot be bound to
        // it; other key types accept it.
        if (m_IndexConfigurationKeyType == 3)
        {   //マウス座標がポーズコンフィグにも設定される為をはじく
            if (keyCode == KeyCode.Mouse0)
            {
                return KeyCode.None;
            }
        }

        return keyCode;
    }

    // 他から呼ばれる
    public void Exection()
    {
        this.gameObject.SetActive(true);
        _UpdateConfigurationButtonState(-1, -1);
        InfoPanel.SetActive(false);

        var sequenceManager = Finder.GetManager<SequenceManager>();
        ButtonBackHome.interactable = sequenceManager.GetCurrentSceneName() != "Home";
    }

    // 他から呼ばれる
    public bool EndExection()
    {
        if (m_IndexConfigurationIndex >= 0 || m_IndexConfigurationKeyType >= 0)
        {
            return false;
        }
        this.gameObject.SetActive(false);
        _UpdateConfigurationButtonState(-1, -1);

        if (m_IsDirty == true)
        {
            DataManager.Save();
            m_IsDirty = false;
        }

        return true;
    }


    /// <summary>
    /// Rebuilt every frame while the panel is visible, so values that change are always shown
    /// current.
    /// </summary>
    private void _UpdateInfoText()
    {
        if (InfoPanel.activeSelf == false)
        {
            return;
        }
        var stringBuilder = new StringBuilder();
        stringBuilder.AppendFormat("version : {0} \n", DataManager.version);
        stringBuilder.AppendFormat("unity version : {0} \n", Application.unityVersion);
        stringBuilder.AppendFormat("device : {0} \n", SystemInfo.deviceModel);
        stringBuilder.AppendFormat("operatingSystem : {0} \n", SystemInfo.operatingSystem);
        stringBuilder.AppendFormat("processorType : {0} \n", SystemInfo.processorType);
        stringBuilder.AppendFormat("graphicsDeviceName : {0} [{1}:{2}]\n", SystemInfo.graphicsDeviceName, SystemInfo.graphicsDeviceID, SystemInfo.graphicsDeviceVendor);
        stringBuilder.AppendFormat("graphicsDeviceVersion : {0} \n", SystemInfo.graphicsDeviceVersion);
        stringBuilder.AppendFormat("graphicsShaderLevel : {0} \n", SystemInfo.graphicsShaderLevel);
        stringBuilder.AppendFormat("systemMemorySize : {0} \n", SystemInfo.systemMemorySize);
        stringBuilder.AppendFormat("graphicsMemorySize : {0} \n", SystemInfo.graphicsMemorySize);
        stringBuilder.AppendFormat("maxTextureSize	 : {0} \n", SystemInfo.maxTextureSize);
        stringBuilder.AppendFormat("npotSupport : {0} \n", SystemInfo.npotSupport);
        stringBuilder.AppendFormat("supportedRenderTargetCount : {0} \n", SystemInfo.supportedRenderTargetCount);
        stringBuilder.AppendFormat("supports2DArrayTextures : {0} \n", SystemInfo.supports2DArrayTextures);
        stringBuilder.AppendFormat("supportsImageEffects : {0} \n", SystemInfo.supportsImageEffects);
        stringBuilder.AppendFormat("copyTextureSupport : {0} \n", SystemInfo.copyTextureSupport);
        stringBuilder.AppendFormat("graphicsMultiThreaded : {0} \n", SystemInfo.graphicsMultiThreaded);
        stringBuilder.AppendFormat("supportsInstancing : {0} \n", SystemInfo.supportsInstancing);
        stringBuilder.AppendFormat("supportsMultisampledTextures : {0} \n", SystemInfo.supportsMultisampledTextures);


        stringBuilder.Append("un SupportsBlendingOnRenderTextureFormat: ");
        // Only the formats that fail the check are listed, so an empty list after a heading means
        // every enum value passed.
        foreach (RenderTextureFormat value in Enum.GetValues(typeof(RenderTextureFormat)))
        {
            if (SystemInfo.SupportsBlendingOnRenderTextureFormat(value) == false)
            {
                stringBuilder.AppendFormat(" [ {0} ] ", value);
            }
        }
        stringBuilder.AppendLine();

        stringBuilder.Append("un supports RenderTexture Format: ");
        foreach (RenderTextureFormat value in Enum.GetValues(typeof(RenderTextureFormat)))
        {
            if (SystemInfo.SupportsRenderTextureFormat(value) == false)
            {
                stringBuilder.AppendFormat(" [ {0} ] ", value);
            }
        }
        stringBuilder.AppendLine();

        stringBuilder.Append("un SupportsTextureFormat: ");
        foreach (TextureFormat value in Enum.GetValues(typeof(TextureFormat)))
        {
            try
            {
                if (SystemInfo.SupportsTextureFormat(value) == false)
                {
                    stringBuilder.AppendFormat(" [ {0} ] ", value);
                }
            }
            catch
            {
                // どうにもTextureFormat.ARGBFloatでSupportsTextureFormat()が落ちて見えなくなってしまう。困った。
                // 落ちないように処理して回避。
                stringBuilder.AppendFormat(" [ {0} ??? ] ", value);
            }
        }
        stringBuilder.AppendLine();

        stringBuilder.AppendFormat("-- before load time info -- \n{0} \n", LoadTimer.instance.GetText());
        InfoText.text = stringBuilder.ToString();
    }

}
