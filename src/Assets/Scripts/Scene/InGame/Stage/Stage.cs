using UnityEngine;
using Sirenix.OdinInspector;     

/*
	Stage.cs
	Place this when you go to the event or issue a stage instruction
*/
public class Stage : SceneBehaviour {

	public bool isRestartScene;

	public bool noWaitGround;

	public Sprite titleSprite;

	[LabelText("タイトル情報")]
	public LcSpriteContainer m_TitleContainer;

	[LabelText("空中地面の応急処置モード")]
	public bool m_IsSkyGroundNewMode;

	// --------------------------------------------------------------------
	// BehaviourTree
	/// <summary>
	/// ステージ攻撃行動パターン群
	/// </summary>
	public NORROVIO.BehaviourTree.BT_ParamArray[] stageParamArrays;
	NORROVIO.BehaviourTree.Stage_ParamsControler _paramsControler;
	
	/// <summary>
	/// SceneType 取得
	/// </summary>
	/// <returns>SceneType</returns>
	public override SceneType GetSceneType ()
	{
		return SceneType.InGame;
	}

	/// <summary>
	/// ステージ攻撃パラメータコントローラ
	/// </summary>
	// ----------------------------------
	public NORROVIO.BehaviourTree.Stage_ParamsControler paramsControler {
		get {
			// Created on first read rather than in Awake, so the first caller triggers Setup and
			// Start; every later read returns the same instance.
			if( _paramsControler == null ) {
				_paramsControler = new NORROVIO.BehaviourTree.Stage_ParamsControler();
				_paramsControler.Setup(this.stageParamArrays, null);
				_paramsControler.Start(this);
			}
			return _paramsControler;
		}
	}

	/// <summary>
	/// 攻撃パターン配列群 Get
	/// </summary>
	/// <returns>stageParamArrays</returns>
	public NORROVIO.BehaviourTree.BT_ParamArray[] GetStageParamArrays(){
		// Returns the array itself, so edits through it change this stage's data.
		return this.stageParamArrays;
	}
}
