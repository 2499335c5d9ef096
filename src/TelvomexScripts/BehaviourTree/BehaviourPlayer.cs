/*
 * Ticks a behaviour tree loaded from a JSON text asset once per frame, using a two-state handler.
 * The ready state retries each frame until a SequenceManager exists, the game state is active and,
 * in ground mode, the object is grounded. It then loads the tree, makes this component its master,
 * starts it, and switches to the main state. The main state skips the tree update while
 * restricted, paused, unloaded, dead, damaged or auto-eating, and resets all nodes when a death,
 * damage or eat pause begins. The component also stores the string values and named BT_Object
 * entries that the tree reads and writes.
 */
using UnityEngine;
using UnityEngine.Assertions;

using NORROVIO.Controler.MedicineItem;
using NORROVIO.Controler;
using NORROVIO.Utilitys;
using NORROVIO.Utility.PlayerAction;

namespace NORROVIO.BehaviourTree
{
	/// <summary>
	/// 基本のビヘイビアプレイヤー
	/// 毎フレーム対象となる機能がこのクラスにある
	/// シンプルにするために、ロード中はロードしか行わないほうがいいような
	/// データはStart中にロードして、二重実行に気をつける！
	/// </summary>
	[RequireComponent (typeof (BehaviourPlayerRestriction))]
	public class BehaviourPlayer : MonoBehaviour, IPausable
	{
		public GameObject objectMaster;
		public TextAsset jsonFile;

		BehaviourTree _tree;
		public BehaviourTree tree {
			get {
				return this._tree;
			}

			set {
				this._tree = value;
			}
		}

		public GameObject mainRoot;
		public BT_ParamArray[] bt_paramArrays;

		public System.Collections.Generic.List<BT_Value> listBT_Value;
		public string animPrefix;
		public bool useAnimPrefix;

		//自らがポーズしなくても他からポーズされるかの
		public bool dontPauseByPlayerDead;

		public bool noPauseByDamaged;
		public bool useAutoCombatEat;
		public bool disableDeadStop;

		/// <summary>
		/// Set to true only by a successful Load; the main state does nothing while it is false.
		/// </summary>
		bool _isExection;

		//エディター内での変更を参照するのに使っている
		System.Collections.Generic.List<BT_Value> _listBT_Value;
		System.Collections.Generic.Dictionary<string,BT_Object> _dictBT_Object;
		public Cognate cognate { get; set;}
		public bool isLoaded { get; private set;}

		HandlerStateFunc _handlerStatFunc;
		CombatEatAction _combatEatAction;
		PlayerManager _playerManager;
		bool _combatEatExection;
		DamagedAction _damagedAction;
		bool _damagePause;
		DeadAction _deadAction;
		GroundChecker _groundChecker;
		Rigidbody2D_Controler _rigidbody2D_Controller;
		public BehaviourPlayerRestriction behaviourPlayerRestriction { get; private set; }
		public SequenceManager sequenceManager { get; private set; }


		DamagedAnimation _damagedAnimation;

		/// <summary>
		/// マネジャシーケンスなどによるポーズの情報をセットする
		/// 全プレイヤーに適用
		/// </summary>
		public bool pause { get; set;}

		/// <summary>
		/// 自らをポーズさせられてるかどうか
		/// このインスタンスでのみ適用される
		/// </summary>
		public bool isPauseByPausable{
			get;
			private set;
		}

		void Awake ()
		{
			if( this.mainRoot == null ){
				this.mainRoot = this.gameObject; 
			}
			this._handlerStatFunc = new HandlerStateFunc ();

			this._damagedAction = this.mainRoot.GetComponent<DamagedAction> ();
			this._damagedAnimation = this.mainRoot.GetComponent<DamagedAnimation> ();
			this._combatEatAction = this.mainRoot.GetComponent<CombatEatAction>();
			this._deadAction = this.mainRoot.GetComponent<DeadAction>();
			this._groundChecker = this.mainRoot.GetComponent<GroundChecker>();
			this._rigidbody2D_Controller = this.mainRoot.GetComponent<Rigidbody2D_Controler>();
			this.pause = false;
			this.isLoaded = false;

			if (this.objectMaster == null){
				this.objectMaster = this.gameObject;
			}

			// Only the list is copied, not its BT_Value instances, so SetBTValue changes the same
			// objects listBT_Value holds. If listBT_Value is null, _listBT_Value stays null.
			if (this.listBT_Value != null) {
				this._listBT_Value = new System.Collections.Generic.List<BT_Value> ();
				foreach (var bt_v in this.listBT_Value) {
					this._listBT_Value.Add (bt_v);
				}
			}

			this.behaviourPlayerRestriction = this.GetComponent<BehaviourPlayerRestriction> ();
			this._dictBT_Object = new System.Collections.Generic.Dictionary<string, BT_Object> ();

			//ここまでに設定されたBehaviourPlayerのパラメータは参照可能にしておいて
			this._handlerStatFunc.SetActionCurrent(this._ExecState_Ready);
		}

		/// <summary>
		/// セットアップ
		/// </summary>
		void _InitialSetup()
		{
			// Runs once, from the ready state. _Start calls SetMaster before tree.Start because
			// Start uses the params controller that SetMaster creates.
			this.Load();
			this._Start();
		}

		void _Start(){
			this.tree.SetMaster (this);
			this.tree.Start();
		}

//----------------------------------
//IPausable
		/// <summary>
		/// インターフェースのポーズ
		/// </summary>
		public void Pause ()
		{
			this.isPauseByPausable = true;
		}

		/// <summary>
		/// インターフェースのポーズを開放
		/// </summary>
		public void UnPause ()
		{
			this.isPauseByPausable = false;
		}
//----------------------------------
		/// <summary>
		/// ロード
		/// </summary>
		public bool Load()
		{
			if( this.jsonFile != null )
			{
				// JsonUtility invokes BehaviourTree.OnAfterDeserialize, so the node hierarchy is
				// rebuilt before Initialize runs.
				this.tree = JsonUtility.FromJson<BehaviourTree>( this.jsonFile.text );

				this.tree.Initialize();
				this._isExection = true;
				this.isLoaded = true;
				return true;
			}
			// With no JSON asset, the tree, isLoaded and _isExection are left unchanged.
			return false;
		}

		//木の全ノートを初期状態に戻す
		public void AllReset()
		{
			this.tree.AllReset();
		}

		public void SetBTValue(string inKey, string inValue )
		{
			// Only the first entry with a matching key is changed; an unknown key changes nothing.
			foreach (var bt_v in _listBT_Value ){
				if (bt_v.key == inKey) {
					bt_v.value = inValue;
					break;
				}
			}
		}

		public string GetBTValue(string inKey )
		{
			foreach (var bt_v in _listBT_Value ){
				if (bt_v.key == inKey) {
					return bt_v.value;
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Returns null if the dictionary is missing, the name is null or empty, or the name is not
		/// stored.
		/// </summary>
		public BT_Object GetBT_Object( string inName ){
			if (_dictBT_Object == null) {
				return null;
			}
			if (string.IsNullOrEmpty (inName)) {
				return null;
			}
			if (_dictBT_Object.ContainsKey (inName) == false) {
				return null;
			}
			return _dictBT_Object[inName];
		}
		public void SetBT_Object(string inName, BT_Object inObject )
		{
			this._dictBT_Object[inName] = inObject;
		}

		void Update ()
		{
			// This stops the whole state handler, including the ready state, whereas pause only
			// affects the main state.
			if (isPauseByPausable) {
				return;
			}
			if (_handlerStatFunc != null) {
				this._handlerStatFunc.Update ();
			}
			return;
		}

		/// <summary>
		/// Nodes are reset only on the change from not paused to paused. For example, if damage
		/// lasts two frames, the first frame resets and sets the flag, the second does nothing, and
		/// the frame after the damage ends clears the flag.
		/// </summary>
		bool _DamagePause(){
			if( this._isResetDamage() ){
				if (this._damagePause == false) {
					this.AllReset ();
				}
				this._damagePause = true;
				return true;
			}else{
				this._damagePause = false;
				return false;
			}
		}

		/// <summary>
		/// Without a DamagedAction this never reports damage, even if DamagedAnimation reports a
		/// damaged state.
		/// </summary>
		bool _isResetDamage(){
			if (this.noPauseByDamaged) {
				return false;
			}
			if (this._damagedAction == null) {
				return false;
			}
			if (this._damagedAnimation != null) {
				if (this._damagedAnimation.damagedState) {
					return true;
				}
			}
			if (this._damagedAction.isDamaged) {
				return true;
			}
			return false;
		}


		/// <summary>
		/// Shares _damagePause with _DamagePause, so a death already covered by a damage pause does
		/// not reset the nodes again.
		/// </summary>
		bool _DeadCheck(){
			if (this.disableDeadStop) {
				return false;
			}
			if (this._deadAction == null) {
				return false;
			}
			if (this._deadAction.isDied == false) {
				return false;
			}
			if (this._damagePause == false) {
				this.AllReset ();
				this._damagePause = true;
			}

			return true;
		}

		/// <summary>
		/// Works in two phases. When applyEatAnimation first turns true, this resets the nodes,
		/// starts the eat action and pauses the tree. It keeps pausing until the flag turns false,
		/// and then lets the tree run in that same frame.
		/// </summary>
		bool _CheckAutoCombatEat(){
			if (this.useAutoCombatEat == false) {
				return false;
			}
			if (this._combatEatAction == null) {
				return false;
			}
			if ((this._playerManager = Finder.GetManager<PlayerManager> ()) == null) {
				return false;
			}
			if (this._combatEatExection) {
				if (this._playerManager.applyEatAnimation) {
					return true;
				}
				this._combatEatExection = false;
				return false;
			}
			if (this._playerManager.applyEatAnimation) {
				this.AllReset ();
				this._combatEatAction.Exection ();
				this._combatEatExection = true;
				return true;
			}
			return false;
		}

		//毎フレーム実行はこのステートからスタートする
		void _ExecState_Ready()
		{

			// Looked up on every ready-state frame; a null result or a non-game state just retries
			// on the next frame.
			this.sequenceManager = Finder.GetManager<SequenceManager> ();
			if (this.sequenceManager == null) {
				return;
			}

			//ゲームでない時はアプデートしない
			if (this.sequenceManager.isStateGame == false) {
				return;
			}
			if( this._GroundCheck() ){
				return;
			}

			this._InitialSetup();
			//メインのアプデートに移行
			this._handlerStatFunc.SetActionCurrent(this._ExecState_Main);

		}

		void _ExecState_Main()
		{
			// Checks run in this order: restriction, external pause, load, death, damage,
			// auto-eat. Each one that blocks returns before the tree updates.
			if( this.behaviourPlayerRestriction != null ){
				if (behaviourPlayerRestriction.Permit() == false) {
					return;
				}
			}

			//外部からのコントロール
			if (this.pause) {
				return;
			}

			//動作ブロック
			if (this._isExection == false) {
				return;
			}

			//特定条件による一時停止
			if( this._DeadCheck() ){
				return;
			}
			if( this._DamagePause() ){
				return;
			}

			if (this._CheckAutoCombatEat()) {
				return;
			}


			this.tree.Update();
		}

		/// <summary>
		/// Reports that setup should wait only when both components exist, the mode is Ground and
		/// the object is not grounded.
		/// </summary>
		bool _GroundCheck(){
			if( this._groundChecker == null ){
				return false;
			}
			if (this._rigidbody2D_Controller == null) {
				return false;
			}
			if( this._rigidbody2D_Controller.mode != Rigidbody2D_Controler.Mode.Ground ){
				return false;
			}
			if (this._groundChecker.isGround == false) {
				return true;
			}
			return false;
		}
	}
}
