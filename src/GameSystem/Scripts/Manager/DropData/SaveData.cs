/*
 * Player save state serialized with Unity's JsonUtility: flag GUIDs, sound volumes, screen size,
 * language, costume and key bindings. At runtime flags live in a HashSet, and OnBeforeSerialize
 * copies them and the costume into serialized fields. OnAfterDeserialize rebuilds the set, fills
 * default bindings when none were stored and migrates the older ButtonsData layout. Save writes
 * the same JSON into two files, and Load falls back from the first to the second, then to a new
 * instance. Flag and costume changes are pushed to subscribers through the two Subjects.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Xml.Serialization;
using System.Linq;
using System.IO;
using System;
using UniRx;
using InputSystem;

[Serializable]
public class SaveData : ISerializationCallbackReceiver
{
    public FlagData flagData;
    /// <summary>
    /// Runtime flag store, where a GUID in the set means the flag is on; _flagGuidArray carries its
    /// contents through JSON.
    /// </summary>
    private HashSet<string> _flagGuidHash;

    [SerializeField]
    private string _version;
    [SerializeField]
    private string _latestPlatform;
    [SerializeField]
    private string[] _flagGuidArray;

    // サウンド
    [SerializeField]
    private float _bgmVolume = 0.8f;
    [SerializeField]
    private float _seVolume = 0.8f;
    [SerializeField]
    private float _voiceVolume = 0.8f;

    public Dictionary<string, KeyCode[]> _dictionaryKeyCode;
    /// <summary>
    /// Both arrays are rebuilt from the InputValue enum on every access, in the same order, so
    /// index i of one matches index i of the other.
    /// </summary>
    public string[] keycodeTarget { get { return System.Enum.GetNames(typeof(InputValue)); }}
    public InputValue[] keycodeValueTarget { get { return (InputValue[])System.Enum.GetValues(typeof(InputValue));}}

    /// <summary>
    /// Stick axes in Left, Right, Up, Down order, read by index in CreateDefaultInputDatas.
    /// </summary>
    public readonly AxisType[] defaultStickTypeArray_XBox = new AxisType[] { AxisType.Axis_6_N, AxisType.Axis_6_P, AxisType.Axis_7_P, AxisType.Axis_7_N };
    public readonly AxisType[] defaultStickTypeArray_PS4 = new AxisType[] { AxisType.Axis_7_N, AxisType.Axis_7_P, AxisType.Axis_8_P, AxisType.Axis_8_N };

    /// <summary>
    /// m_SubjectFlagID fires after every SetFlag call, whether or not the flag actually changed;
    /// m_SubjectCostumeType fires on each SetCostumeType.
    /// </summary>
    public Subject<FlagID> m_SubjectFlagID = new Subject<FlagID>();
    public Subject<Manager.Costume.CostumeType> m_SubjectCostumeType = new Subject<Manager.Costume.CostumeType>();

    /// <summary>
    /// Second Pause binding, picked to match the default stick type.
    /// </summary>
    public const KeyCode defaultEscape_XBox = ( KeyCode )357;
    public const KeyCode defaultEscape_PS4 = ( KeyCode )339;

    [SerializeField]
    private ScreenSizeType _screenSizeType;
    [SerializeField]
    private LanguageType _languageType;                 // 言語とか
    /// <summary>
    /// m_CostumeType is the serialized copy, and m_NonSerializeCostumeType is what the CostumeType
    /// property reads and writes. The serialization callbacks copy between them, so a runtime
    /// change reaches the file only through OnBeforeSerialize.
    /// </summary>
    [SerializeField]
    private Manager.Costume.CostumeType m_CostumeType;
    private Manager.Costume.CostumeType m_NonSerializeCostumeType;
    /// <summary>
    /// Legacy bindings, read only to be migrated in OnAfterDeserialize and then cleared.
    /// </summary>
    [SerializeField]
    private ButtonsData[] _keycodeArray;
    [SerializeField]
    private InputDatas[] _inputDatasArray;

    public ScreenSizeType ScreenSizeType
    {
        get
        {
            return _screenSizeType;
        }
    }

    public Manager.Costume.CostumeType CostumeType
    {
        get
        {
            return m_NonSerializeCostumeType;
        }
        set
        {
            m_NonSerializeCostumeType = value;
        }
    }

    public InputDatas[] inputDatasArray
    {
        get
        {
            return _inputDatasArray;
        }
    }

    /// <summary>
    /// Builds one InputDatas per InputValue, indexed by the enum's integer value, so the enum
    /// values must run from 0 without gaps. Each action gets a keyboard key first, then a keypad
    /// key, controller key or stick axis second; entries for any InputValue not listed here stay
    /// null.
    /// </summary>
    private InputDatas[] CreateDefaultInputDatas()
    {
        Debug.Log("CreateDefaultInputDatas");

        InputDatas[] inputDatasArray = new InputDatas[((InputValue[])System.Enum.GetValues(typeof(InputValue))).Length];

        KeyCode escapeKeyCode = defaultEscape_XBox;
        AxisType[] stickTypeArray = defaultStickTypeArray_XBox;

        // Controllers reported as PS4 get the PS4 axis set and escape code; every other type keeps
        // the XBox defaults.
        if (InputUtil.inst.GetDefaultStickType() == DefaultStickType.PS4)
        {
            stickTypeArray = defaultStickTypeArray_PS4;
            escapeKeyCode = defaultEscape_PS4;
        }

        inputDatasArray[(int)InputValue.Jump] = new InputDatas() {
            m_OneInputArray = new OneInput[] {
                new OneInput(){ m_InputType = InputType.Key, m_KeyCode = KeyCode.Z },
                new OneInput(){ m_InputType = InputType.Key, m_KeyCode = KeyCode.Keypad0 }
            }
        };

        inputDatasArray[(int)InputValue.Attack] = new InputDatas() {
            m_OneInputArray = new OneInput[] {
                new OneInput(){ m_InputType = InputType.Key, m_KeyCode = KeyCode.X },
                new OneInput(){ m_InputType = InputType.Key, m_KeyCode = KeyCode.Keypad2 }
            }
        };

        inputDatasArray[(int)InputValue.Shoot] = new InputDatas() {
            m_OneInputArray = new OneInput[] {
                new OneInput(){ m_InputType = InputType.Key, m_KeyCode = KeyCode.C },
                new OneInput(){ m_InputType = InputType.Key, m_KeyCode = KeyCode.Keypad1 }
            }
        };

        inputDatasArray[(int)InputValue.Pause] = new InputDatas() {
            m_OneInputArray = new OneInput[] {
                new OneInput(){ m_InputType = InputType.Key, m_KeyCode = KeyCode.Escape },
                new OneInput(){ m_InputType = InputType.Key, m_KeyCode = escapeKeyCode }
            }
        };

        inputDatasArray[(int)InputValue.Left] = new InputDatas() {
            m_OneInputArray = new OneInput[] {
                new OneInput(){ m_InputType = InputType.Key, m_KeyCode = KeyCode.LeftArrow },
                new OneInput(){ m_InputType = InputType.Axis, m_AxisType = stickTypeArray[0] }
            }
        };

        inputDatasArray[(int)InputValue.Right] = new InputDatas() {
            m_OneInputArray = new OneInput[] {
                new OneInput(){ m_InputType = InputType.Key, m_KeyCode = KeyCode.RightArrow },
                new OneInput(){ m_InputType = InputType.Axis, m_AxisType = stickTypeArray[1] }
            }
        };

        inputDatasArray[(int)InputValue.Up] = new InputDatas() {
            m_OneInputArray = new OneInput[] {
                new OneInput(){ m_InputType = InputType.Key, m_KeyCode = KeyCode.UpArrow },
                new OneInput(){ m_InputType = InputType.Axis, m_AxisType = stickTypeArray[2] }
            }
        };

        inputDatasArray[(int)InputValue.Down] = new InputDatas() {
            m_OneInputArray = new OneInput[] {
                new OneInput(){ m_InputType = InputType.Key, m_KeyCode = KeyCode.DownArrow },
                new OneInput(){ m_InputType = InputType.Axis, m_AxisType = stickTypeArray[3] }
            }
        };

        return inputDatasArray;
    }

    public LanguageType GetLanguageType()
    {
        return _languageType;
    }

    public void SetLanguageType(LanguageType languageType)
    {
        _languageType = languageType;
    }

    /// <summary>
    /// Sound types other than BGM, SE and VOICE read as 0 and are ignored by SetGroupVolume;
    /// volumes are stored as given, without clamping.
    /// </summary>
    public float GetGroupVolume(SOUND_TYPE soundType)
    {
        switch (soundType)
        {
            case SOUND_TYPE.BGM:
                return _bgmVolume;
            case SOUND_TYPE.SE:
                return _seVolume;
            case SOUND_TYPE.VOICE:
                return _voiceVolume;
            default:
                return 0.0f;
        }
    }

    public void SetGroupVolume(SOUND_TYPE soundType, float volume)
    {
        switch (soundType)
        {
            case SOUND_TYPE.BGM:
                _bgmVolume = volume;
                break;
            case SOUND_TYPE.SE:
                _seVolume = volume;
                break;
            case SOUND_TYPE.VOICE:
                _voiceVolume = volume;
                break;
        }
    }

    public void SetScreenSizeType(ScreenSizeType sizeType)
    {
        _screenSizeType = sizeType;
    }

    /// <summary>
    /// Private, so instances come from CreateNewSaveData_Json or Load; the set is created here so
    /// flag calls work on a new instance.
    /// </summary>
    private SaveData()
    {
        _flagGuidHash = new HashSet<string>();
    }

    /// <summary>
    /// Adds the GUID without raising m_SubjectFlagID, unlike SetFlag.
    /// </summary>
    public void AddFlag(Flag flag)
    {
        _flagGuidHash.Add(flag.guid);
    }

    /// <summary>
    /// フラグがオンか
    /// </summary>
    /// <param name="flag"></param>
    /// <returns></returns>
    public bool IsFlag(Flag flag)
    {
        return _flagGuidHash.Contains(flag.guid);
    }

    public bool IsFlag(string guid)
    {
        return _flagGuidHash.Contains(guid);
    }

    /// <summary>
    /// Resolves the id to a GUID through flagData before checking the set.
    /// </summary>
    public bool IsFlag(FlagID id)
    {
        return IsFlag(FlagIDToGUID(id));
    }
    
    public void SetFlag(Flag flag, bool inOn)
    {
        SetFlag(flag.guid, inOn);
    }

    public void SetFlag(FlagID id, bool inOn)
    {
        SetFlag(FlagIDToGUID(id), inOn);
    }

    /// <summary>
    /// 編成guidを設定
    /// </summary>
    /// <param name="guid"></param>
    /// <param name="inOn"></param>
    public void SetFlag(string guid, bool inOn)
    {
        if (string.IsNullOrWhiteSpace(guid))
        {
            Debug.LogError("空guid");
        }

        if (inOn)
        {
            _flagGuidHash.Add(guid);
        }
        else
        {
            _flagGuidHash.Remove(guid);
        }

        // The notification carries the FlagID mapped from the GUID, or FlagID.None when flagData
        // has no such Flag.
        FlagID id = GUIDToFlagID(guid);
        m_SubjectFlagID.OnNext(id);
    }

    public void SetCostumeType(Manager.Costume.CostumeType costumeType)
    {
        CostumeType = costumeType;
        // The Cos1 flag is set only the first time Cos1 is chosen, so its flag notification is not
        // repeated; the costume notification always follows.
        if (costumeType == Manager.Costume.CostumeType.Cos1 && !IsFlag(FlagID.MentionEnd_Cos1))
        {
            SetFlag(FlagID.MentionEnd_Cos1, true);
        }
        m_SubjectCostumeType.OnNext(costumeType);
    }

    /// <summary>
    /// すべてのフラグを列挙
    /// </summary>
    /// <returns></returns>
    public IEnumerable<string> FlagGuids()
    {
        // Copying to an array first lets callers turn flags on or off while iterating; enumerating
        // the HashSet directly would throw once it changed.
        var hashSetArray = _flagGuidHash.ToArray();
        foreach (string guid in hashSetArray)
        {
            yield return guid;
        }
    }

    public string FlagIDToGUID(FlagID id)
    {
        // Returns the GUID of the first Flag whose enumIndex equals the id, or string.Empty when
        // none matches.
        for (int i = 0; i < flagData.flagArray.Length; i++)
        {
            if (flagData.flagArray[i].enumIndex == (int)id)
            {
                return flagData.flagArray[i].guid;
            }
        }
        return string.Empty;
    }

    public FlagID GUIDToFlagID(string guid)
    {
        // Any exception during the lookup is logged with the GUID and swallowed; that case and a
        // GUID with no matching Flag both give FlagID.None.
        try 
        {
            for (int i = 0; i < flagData.flagArray.Length; ++i)
            {
                if (flagData.flagArray[i].guid == guid)
                {
                    return (FlagID)flagData.flagArray[i].enumIndex;
                }
            }
        }catch( Exception e )
        {
            Debug.LogError(guid);
            Debug.LogError(e.Message);
        }
        return FlagID.None;
    }

    // ----------------------------------
    // ISerializationCallbackReceiver
    // ----------------------------------
    #region ISerializationCallbackReceiver
    public void OnBeforeSerialize()
    {
        // Runs before JsonUtility writes, copying the runtime costume and flag set into the fields
        // that are actually serialized.
        m_CostumeType = m_NonSerializeCostumeType;
        _flagGuidArray = _flagGuidHash.ToArray();
    }

    private void _InitializeButton()
    {
        _inputDatasArray = CreateDefaultInputDatas();
    }

    /// <summary>
    /// Replaces all bindings with the defaults for the current stick type.
    /// </summary>
    public void SetDefaultKeycode()
    {
        _InitializeButton();
    }

    public void OnAfterDeserialize()
    {
        Debug.Log("OnAfterDeserialize savedata");

        // The serialized array only carries the flags through JSON; it is dropped once the set is
        // rebuilt, and the next OnBeforeSerialize fills it again.
        _flagGuidHash = new HashSet<string>(_flagGuidArray);
        _flagGuidArray = null;

        _dictionaryKeyCode = new Dictionary<string, KeyCode[]>();
        var keycodeValueTarget = this.keycodeValueTarget;

        // A save with no stored bindings gets the defaults before migration, because migration
        // writes into _inputDatasArray.
        if (_inputDatasArray == null || _inputDatasArray.Length == 0)
        {
            _InitializeButton();
        }

        // Only older saves carry this data; clearing it after migration keeps it from being
        // migrated again.
        if (_keycodeArray != null && _keycodeArray.Length != 0)
        {
            Debug.Log("change keycode v1.0.X => over v1.1.0 ");

            TransferKeyConfigData_V1_0_to_V1_1();
            
            _keycodeArray = null;
        }

        // Restores the runtime costume from the serialized copy.
        m_NonSerializeCostumeType = m_CostumeType;
    }

    /// <summary>
    /// Moves each legacy row i into InputDatas row i, slot by slot, when row i exists and has at
    /// least as many slots as legacy codes. Every legacy code becomes a keyboard OneInput. Before
    /// it is placed, any slot in any row that holds the same key is cleared to OneInput.None, so
    /// the key ends up bound only where the legacy data put it. Example: a legacy row 0 of [X]
    /// clears X from the Attack defaults and puts X in row 0, slot 0.
    /// </summary>
    private void TransferKeyConfigData_V1_0_to_V1_1()
    {
        for( int i = 0; i < _keycodeArray.Length; ++i )
        {
            if (_inputDatasArray.Length > i)
            {
                var datas = _keycodeArray[i].code;

                var inputDatasArray = _inputDatasArray[i].m_OneInputArray;
                if( inputDatasArray != null && inputDatasArray.Length >= datas.Length )
                {
                    for( int o = 0; o < datas.Length; ++o )
                    {
                        KeyCode keyCode = ( KeyCode )datas[o];

                        OneInput transferInput = new OneInput();
                        transferInput.m_InputType = InputType.Key;
                        transferInput.m_KeyCode = keyCode;

                        for( int t = 0; t < _inputDatasArray.Length; ++t )
                        {
                            var confList = _inputDatasArray[t].m_OneInputArray;
                            for( int ww = 0; ww < confList.Length; ++ww )
                            {
                                if( confList[ww] == transferInput)
                                {
                                    confList[ww] = OneInput.None;
                                }
                            }
                        }

                        _inputDatasArray[i].m_OneInputArray[o] = transferInput;
                    }
                }
            }
        }
    }
    #endregion

    public static SaveData CreateNewSaveData_Json()
    {
        return new SaveData();
    }

    /// <summary>
    /// ファイルにセーブする
    /// </summary>
    public void Save()
    {
        // Copies the infinite-arrow and easy-mode states from DataManager before writing, which
        // also fires m_SubjectFlagID for each; without a DataManager the stored values are kept.
        var dataManager = Finder.GetManager<DataManager>();
        if (dataManager == null)
        {
            Debug.LogError("Data Manager が見つからない");
        }
        else
        {
            SetFlag(FlagID.InfinityArrow, dataManager.IsInfinityArrow);
            SetFlag(FlagID.EasyMode, dataManager.IsEasyMode);
        }

        // The same JSON goes to two files so Load has a second copy to fall back on.
        SaveOneFile("savedata");
        SaveOneFile("savedata2");
    }

    private void SaveOneFile(string name)
    {
        try
        {
            // Creates any missing directory, and stamps _version and _latestPlatform on every
            // write. Failures are logged and not rethrown, so one failed file does not stop the
            // other from being written.
            string path = SaveDataFileRooting.FileNameToPath(name);

            // ファイルパスにディレクトリが含まれる場合、ディレクトリがなかったら作る
            Directory.CreateDirectory( Path.GetDirectoryName( path ) );

            _version = DataManager.version;
            _latestPlatform = Application.platform.ToString();


            using (StreamWriter sr = new StreamWriter( path ) )
            {
                sr.Write(JsonUtility.ToJson(this, true));
            }

            Debug.Log("save : " + path);
        }
        catch( Exception e )
        {
            Debug.LogError("failed save : " + name);
            Debug.LogException(e);
        }
    }

    public static SaveData Load()
    {
        SaveData saveData = null;

        // The first file wins; the second is read only when the first is missing or unreadable,
        // and a new instance with default bindings is made when neither loads.
        saveData = LoadOneFile("savedata");
        if( saveData == null )
        {
            saveData = LoadOneFile("savedata2");
        }

        if( saveData == null )
        {
            Debug.Log("create new save data");

            saveData = new SaveData();
            saveData.SetDefaultKeycode();
        }

        return saveData;
    }

    /// <summary>
    /// Returns null for a missing file or for content that fails to parse, logging the reason;
    /// JsonUtility.FromJson runs OnAfterDeserialize on the result.
    /// </summary>
    private static SaveData LoadOneFile(string name)
    {
        SaveData saveData = null;

        try
        {
            string path = SaveDataFileRooting.FileNameToPath(name);

            Debug.Log("load save data: " + path);

            if( File.Exists( path ) )
            {
                try
                {
                    using (StreamReader sr = new StreamReader( path ) )
                    {
                        saveData = JsonUtility.FromJson<SaveData>(sr.ReadToEnd());
                    }
                }catch( Exception e )
                {
                    Debug.LogException(e);
                }
            }
            else
            {
                Debug.Log("file not found : " + path);
                return null;
            }            
        }
        catch (Exception e)
        {
            Debug.LogError("failed load : " + name);
            Debug.LogException(e);
        }

        return saveData;
    }

    /// <summary>
    /// 1つの入力情報
    /// </summary>
    [Serializable]
    public class OneInput
    {
        public InputType m_InputType;
        public KeyCode m_KeyCode;
        public AxisType m_AxisType = AxisType.None;
        public bool m_IsAxisPositive = false;

        /// <summary>
        /// Builds a new keyboard entry with the zero key code on each access; the migration uses it
        /// to mark a cleared slot.
        /// </summary>
        public static OneInput None
        {
            get
            {
                var data = new OneInput();
                data.m_InputType = InputType.Key;
                data.m_KeyCode = ( KeyCode )0;
                return data;
            }
        }

        /// <summary>
        /// Both null or the same instance are equal, a single null is not, and the input types must
        /// match. Keys then compare only the key code and every other type only the axis, so
        /// m_IsAxisPositive never affects the result. The casts to object keep the null checks from
        /// calling this operator again.
        /// </summary>
        public static bool operator ==( OneInput a, OneInput b )
        {
            if( ReferenceEquals(a, b) )
            {
                return true;
            }

            if( (object)a == null || (object)b == null )
            {
                return false;
            }

            if( a.m_InputType != b.m_InputType )
            {
                return false;
            }

            switch( a.m_InputType )
            {
                case InputType.Key:
                    {
                        return a.m_KeyCode == b.m_KeyCode;
                    }

                default:
                    {
                        return a.m_AxisType == b.m_AxisType;
                    }
            }
        }

        public static bool operator !=( OneInput a, OneInput b )
        {
            return !(a == b);
        }

        /// <summary>
        /// Requires an exact type match, so an instance of a subclass never equals a OneInput.
        /// </summary>
        public override bool Equals(object obj)
        {
            // 参照先がNullなら
            if ((object)obj == null || this.GetType() != obj.GetType() ) return false;

            OneInput tempObj = (OneInput)obj;
            return this == tempObj;
        }

        /// <summary>
        /// Offsets keep keys and axes apart: a Key hashes to 10000 plus its key code, an Axis to
        /// 20000 plus its axis value, and any other type to 0. This stays consistent with ==.
        /// </summary>
        public override int GetHashCode()
        {
            switch( m_InputType )
            {
                case InputType.Key:
                    return 10000 + (int)this.m_KeyCode;

                case InputType.Axis:
                    return 20000 + (int)this.m_AxisType;
            }

            return 0;
        }

        override public string ToString()
        {
            switch (m_InputType)
            {
                case InputType.Key:
                    return m_KeyCode.ToString();

                default:
                    return m_AxisType.ToString();
            }
        }
    }

    /// <summary>
    /// 複数キーボードのコード
    ///     1つの入力に対して複数キーボードがあるのでその差異を吸収する
    /// </summary>
    [Serializable]
    public class InputDatas
    {
        public OneInput[] m_OneInputArray;
    }
    
    /// <summary>
    /// [旧RC2で使っていた]キーボードコードの情報
    /// </summary>
    [Serializable]
    public class ButtonsData
    {
        /// <summary>
        /// Older layout of raw key codes stored as integers, which the migration casts to KeyCode.
        /// </summary>
        public int[] code;
    }
}
