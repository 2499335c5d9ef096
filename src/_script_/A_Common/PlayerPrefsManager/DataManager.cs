/*
 * Holds the game's loaded data across scenes: initialization data, debug settings, the save data
 * with its flags, the per-stage hash values and the screen size state. Start loads these and reads
 * the infinity-arrow and easy-mode flags from the save. Before a scene load, OnBeforeLoadScene
 * keeps the behaviour-tree parameter arrays marked to survive within the same stage, and
 * OnNewSceneStart records the new Stage. GetSameArray then hands back a kept array by name.
 * Language changes are written to the save and announced through languageTypeProp.
 */
using System.Collections.Generic;

using UnityEngine;
using RenlaTro.Script;
using NORROVIO.Manager.Data;

using UniRx;

using Sirenix.OdinInspector;

using NORROVIO.BehaviourTree;
using Manager.Data;
using DG.Tweening;

public class DataManager : ManagerBase
{
	public static readonly string version = "3.0.0";

	public FlagData flagData;
	public Stage	currentStage;

	[LabelText("イージーモード攻撃力倍率")] public float m_EasyPlayerAttackRate = 2.0f;
	[LabelText("イージーモード被ダメ倍率")] public float m_EasyPlayerDamageRate = 0.75f;

	public InitializeData initializeData { get; private set; }
	public SaveData saveData { get; private set; }
	/// <summary>デバッグ設定</summary>
	public DebugSettings debugSetting { get; private set; }

	/// <summary>デバッグメニュー表示の許可</summary>
	public bool isDebug{ get{ return false; } }

	/// <summary>矢無限の活性状態</summary>
	public bool			IsInfinityArrow{ get; set; } = false;

	public bool			IsEasyMode{ get; private set; } = false;

	public StageHash	StageHash{ get; private set; }

	public ScreenData	ScreenData{ get; private set; }

	/// <summary>言語切り替え.イベント展開</summary>
	public Subject<LanguageType> languageTypeProp = new Subject<LanguageType>();

	public Manager.Data.Mention	Mention { get; private set; }

	private bool	_isSetupEnd;

	public List<NORROVIO.BehaviourTree.BT_ParamArray> listDontDestoryBTParamArray;

	private void Awake()
	{
		listDontDestoryBTParamArray = new List<BT_ParamArray>();
		StageHash = new StageHash();
	}

	void Start()
	{
		// initializeData
		initializeData = InitializeData.Load();
		debugSetting = DebugSettings.Load();
		_SetupSaveData();

		// Relies on _SetupSaveData having loaded saveData just above.
		IsInfinityArrow = saveData.IsFlag( FlagID.InfinityArrow );

		IsEasyMode = saveData.IsFlag( FlagID.EasyMode );
	}

	private void _SetupSaveData()
	{
		saveData = SaveData.Load();
		// The save is given this manager's flagData, so both use the same flag definitions.
		saveData.flagData = flagData;
		Mention = new Manager.Data.Mention( saveData );
		ScreenData = new ScreenData( saveData.ScreenSizeType );
	}

	public void SetEasyMode( bool isEasyMode )
	{
		IsEasyMode = isEasyMode;

		// With no player in the scene only the stored mode changes; otherwise the player's hammer
		// is refreshed.
		var player = GameObject.FindGameObjectWithTag( "Player" );
		if( player == null )
		{
			return;
		}
		player.GetComponent<HammerAction>().UpdateHammer();
	}

	/// <summary>ステージ依存のフラグ情報を初期化</summary>
	public void	StageFlagRefresh()
	{
		// Stage情報のフラグ削除
		foreach( var guid in saveData.FlagGuids() )
		{
			// A guid that flagData does not know is logged and skipped; only Stage-type flags are
			// cleared, so other flags keep their value.
			var flag = flagData.GetFlagData( guid );
			if( flag == null )
			{
				Debug.LogError( "save guid " + guid + " は不明" );
				continue;
			}
			if( flag.type == FlagType.Stage )
			{
				saveData.SetFlag( flag.guid, false );
			}
		}

		// Also clears the stage hash dictionaries and reruns their EditorSetup.
		StageHash.Reset();
	}

	/// <summary>言語切り替え.取得</summary>
	public LanguageType GetLanguageType()
	{
		return saveData.GetLanguageType();
	}

	/// <summary>言語切り替え.切り替え</summary>
	public void SetLanguageType( LanguageType languageType )
	{
		saveData.SetLanguageType( languageType );

		// 切り替えの通知
		languageTypeProp.OnNext( languageType );
	}

	void OnApplicationQuit()
	{
		// Clears the stage-type flags and stage hash values when the application quits.
		StageFlagRefresh();
	}

	public void	Save()
	{
		// Copies the current screen size mode into the save before writing it.
		saveData.SetScreenSizeType( ScreenData.ScreenSizeType );
		saveData.Save();
	}

	//-----------------------------------------------------
	// ManagerBase
	//-----------------------------------------------------
	public override bool GetEndNewSceneSetup()
	{
		// Not ready until Start has loaded the save; after that, ready once OnNewSceneStart has
		// found a Root object.
		if( saveData == null )
		{
			return false;
		}
		return _isSetupEnd;
	}

	protected override void OnNewSceneStart()
	{
		var gameObject = GameObject.FindGameObjectWithTag( "Root" );
		if( gameObject == null )
		{
			return;
		}
		// Setup counts as done even when Root has no Stage, and in that case currentStage keeps
		// the previous scene's value.
		_isSetupEnd = true;

		var stage = gameObject.GetComponent<Stage>();
		if( stage == null )
		{
			return;
		}

		currentStage = stage;
	}

	protected override void OnBeforeLoadScene()
	{
		// Emptied first, so only arrays from the scene being left are kept.
		listDontDestoryBTParamArray.Clear();

		//シーン読み込みの直前、以前のシーン情報が消えるより前に
		//引き継ぐ情報をいろいろ保存しておく
		if( currentStage != null )
		{
			// Only arrays with dontDestroySameStage set are carried over; the rest are lost with
			// the old scene.
			foreach ( var array in currentStage.paramsControler.bt_paramArrayArray )
			{
				if( !array.dontDestroySameStage )
				{
					continue;
				}
				listDontDestoryBTParamArray.Add(array);
			}
		}

		// Marks this manager not ready until the next scene's OnNewSceneStart.
		_isSetupEnd = false;
	}

	/// <summary>今のシーンに保存してある同一の情報を取得</summary>
	public NORROVIO.BehaviourTree.BT_ParamArray GetSameArray(NORROVIO.BehaviourTree.BT_ParamArray array)
	{
		// Returns the kept array whose name matches, else the given array itself; if two kept
		// arrays share a name, the first wins.
		if (listDontDestoryBTParamArray == null)
		{
			return array;
		}
		for (int i = 0; i < listDontDestoryBTParamArray.Count; i++)
		{
			if( listDontDestoryBTParamArray[i].name != array.name )
			{
				continue;
			}
			return listDontDestoryBTParamArray[i];
		}

		return array;
	}

	//-----------------------------------------------------
	// Monobehavior
	//-----------------------------------------------------
	void Update()
	{
		// ScreenData stays null until Start runs, hence the null check here.
		ScreenData?.Update();
	}

	void LateUpdate()
	{
		ScreenData.LateUpdate();
	}
}
