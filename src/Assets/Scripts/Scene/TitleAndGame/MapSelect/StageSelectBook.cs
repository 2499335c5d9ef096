/*
 * Drives the stage-select book as a chain of coroutine states: waiting near the book, moving a
 * cursor over map stages, optionally picking an area, then loading the chosen scene or closing the
 * book. Each state coroutine ends by calling _SetState, which starts the next one, so a single
 * state loop runs at a time. NotifyManagerSetupEnded must run first. It caches the player, camera,
 * cursor and map objects, wires mention indicators to data-manager streams, sets up every MapStage
 * and enters WaitOpenBook.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Sirenix.OdinInspector;     
using Manager.Costume;
using Manager.Sequence;

/*
	StageSelectBook.cs
*/
public class StageSelectBook : MonoBehaviour,ISequenceObserver {

	[LabelText("未クリアアイコン色")]
	public Color m_NoClearColor;

	[LabelText("クリアアイコン色")]
	public Color m_ClearColor;

	[LabelText("マップ選択本体のメンション")]
	public GameObject m_MentionRoot;

	[LabelText("ファームのメンション")]
	public GameObject m_MentionFarm;

	[LabelText("実験室のメンション")]
	public GameObject m_MentionLaboratory;

	[LabelText("ギャラリーのメンション")]
	public GameObject m_MentionGallery;

	public float moveToObjectTime = 0.3f;

	SpriteRenderer _renderer;       //Sprite
	Collider2D     _collider;       //CollisionJudgment
	Collider2D     _playerBody;     //bodyのCollider
	GameObject     _player;         //Player
	Camera         _camera;
	StageSelectCursor _stageSelectCursor;
	MapStage[]     m_MapStageArray;
	GroundChecker  _groundChecker;
	Vector3        _cursorStartLocalPosition;

	Animator       _mapSelectAnimator;

	bool           _isDispIcon;
	System.Action  _moveAction;

	GameObject _SelectListObject;

	MapStage m_CurrentMapStage;

	string m_GotoSceneName;

	public enum State {
		WaitOpenBook = 0,
		SelectStage, 
		SelectArea,
		GotoStage,
		CloseBook,
	}

	InputManager inputManager;
	/* =======================
	 * Manager setup completed
	 */
	public void NotifyManagerSetupEnded(){

		_player = GameObject.FindGameObjectWithTag("Player");
		_playerBody = _player.transform.Find("body").gameObject.GetComponent<Collider2D>();
		_groundChecker = _player.GetComponent<GroundChecker>();
		_renderer = this.GetComponent<SpriteRenderer>();
        // The prompt sprite stays hidden until the player's body touches this collider.
        _renderer.enabled = false;
        _collider = this.GetComponent<Collider2D>();
		_camera = GameObject.FindWithTag("MainCamera").GetComponent<Camera>();

		var cameraTransform = _camera.GetComponent<CameraTransform>();
		cameraTransform.enabled = false;

		_stageSelectCursor = GameObject.Find("MapSelect/map_cursor").GetComponent<StageSelectCursor>();
		_stageSelectCursor.gameObject.SetActive(false);
		_cursorStartLocalPosition = _stageSelectCursor.transform.localPosition;
		_mapSelectAnimator = GameObject.Find("MapSelect").GetComponent<Animator>();
		_SelectListObject = _mapSelectAnimator.transform.Find("stage_list").gameObject;
		m_MapStageArray = _mapSelectAnimator.GetComponentsInChildren<MapStage>();
		// The map UI is looked up before it is deactivated, because GameObject.Find does not
		// return inactive objects.
		_mapSelectAnimator.gameObject.SetActive(false);

		inputManager = Finder.GetManager<InputManager>();

		// mention

		Finder.GetManager<DataManager>().Mention.OnCheckMapSelect
			.Subscribe( (isOn) => {
				// Each mention stream toggles its indicator; AddTo ties the subscription to this
				// GameObject's lifetime.
				m_MentionRoot.SetActive(isOn);
		}).AddTo(this.gameObject);

		Finder.GetManager<DataManager>().Mention.OnFarmAppeared
			.Subscribe( (isOn) => {
				m_MentionFarm.SetActive(isOn);
		}).AddTo(this.gameObject);

		Finder.GetManager<DataManager>().Mention.OnLaboratoryAppeared
			.Subscribe( (isOn) => {
				m_MentionLaboratory.SetActive(isOn);
		}).AddTo(this.gameObject);

		Finder.GetManager<DataManager>().Mention.OnCheckGallery
			.Subscribe( (isOn) => {
				m_MentionGallery.SetActive(isOn);
		}).AddTo(this.gameObject);

		// 各ステージの初期化
		for(int i=0;i<m_MapStageArray.Length;i++) {
			m_MapStageArray[i].clearColor = m_ClearColor;
			m_MapStageArray[i].noClearColor = m_NoClearColor;
			// Colors are assigned before SetUp because SetUp reads them to tint the icon.
			m_MapStageArray[i].SetUp();
			if( m_MapStageArray[i].areaSelect != null ) {
				// Shares the single map cursor with each stage's AreaSelect, which moves it during
				// area picking.
				m_MapStageArray[i].areaSelect.selectCursor = _stageSelectCursor;
			}
		}

		_SetState(State.WaitOpenBook);
	}

	private void _BindAction(bool isBind) {
		if( isBind == true ) {
			_player.GetComponent<PlayerControler>().CheckShootCancel(true);
		}

		_player.GetComponent<PlayerControler>().DisableJump = isBind;
	 	_player.GetComponent<PlayerControler>().DisableHammer = isBind;
	 	_player.GetComponent<PlayerControler>().DisableShoot = isBind;
	}

	// --------------------------------------------------
	// State
	private void _SetState( State inState ) {
		switch(inState) {
			case State.WaitOpenBook: StartCoroutine(_WaitOpenBook()); break;
			case State.SelectStage: StartCoroutine(_SelectStage()); break;
			case State.SelectArea: StartCoroutine(_SelectArea()); break;
			case State.GotoStage : StartCoroutine(_GotoStage()); break;
			case State.CloseBook : StartCoroutine(_CloseBook()); break;
		}
	}

	//-------------------------------------------------
	//State
	IEnumerator _WaitOpenBook() {
		while(true){

			var touching = this._collider.IsTouching(_playerBody);
			var reload = false;

			// Detects changes in touch state, so _BindAction and the sprite toggle run once per
			// enter or exit rather than every frame.
			if(touching == true && _isDispIcon == false) {
				_isDispIcon = true;
				reload = true;
			}
			else if (touching == false && _isDispIcon == true) {
				_isDispIcon = false;
				reload = true;
			}

			if( reload )  {
				_BindAction(_isDispIcon);
				this._renderer.enabled = (_isDispIcon == true);
			}

			// Attack opens the book only while the prompt is shown, which means while the player
			// touches the book.
			if (inputManager.GetButtonDown(InputValue.Attack) && _isDispIcon) {

				// プレイヤーを停止して本を開く
				_player.GetComponent<MoveAction>().Move(0);
				_player.GetComponent<DelegatableControl>().delegated = true;

				_mapSelectAnimator.gameObject.SetActive(true);
				_mapSelectAnimator.Play("Map_in", 0 , 0f );
				// Skips one frame so the animator reports the new Map_in state before
				// normalizedTime is polled.
				yield return null;

				// normalizedTime reaches 1 at the end of the clip's first pass, so this waits for
				// the opening animation to finish.
				while( _mapSelectAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f  ) {
					yield return null;
				}

				_stageSelectCursor.gameObject.SetActive(true);
				_stageSelectCursor.SetInitialPosition();
				break;
			}

			yield return null;
		}

		_SetState(State.SelectStage);
	}

	IEnumerator _SelectStage() {

		// カーソルが触れているステージを確認して更新する
		while(true) {
			var beforeStage = m_CurrentMapStage;

			MapStage nextStage = null;
			for(int i=0;i<m_MapStageArray.Length;i++){
				// If several stage colliders touch the cursor, the last one in array order wins.
				if( m_MapStageArray[i].mapCollider.IsTouching(_stageSelectCursor.cursorCollider) ){
					nextStage = m_MapStageArray[i];
				}
			}

			if( beforeStage != nextStage ) {
				m_CurrentMapStage = nextStage;

				if( m_CurrentMapStage != null ) {
					// A new target restarts the glide: _MoveAction_Init captures the start and end
					// points and hands over to _MoveAction for later frames.
					_moveAction = _MoveAction_Init;
				}

				// 選択中のステージ名だけ表示
				for(int i=0;i<m_MapStageArray.Length;i++){
					var stage = m_MapStageArray[i];
					stage.DispName(stage == nextStage);
				}
			}

			// The glide keeps running each frame until it reaches its target, even after the
			// cursor leaves all stages.
			if( _moveAction != null ) {
				_moveAction();
			}

		 	if (inputManager.GetButtonDown(InputValue.Attack) && m_CurrentMapStage != null ) {
				// Cleared stages with an AreaSelect open the area picker; every other stage uses
				// its own scene name directly.
				if( m_CurrentMapStage.isClear == true && m_CurrentMapStage.areaSelect != null ) {
					_SetState(State.SelectArea);
				} else {
					m_GotoSceneName = m_CurrentMapStage.StageName;
					_SetState(State.GotoStage);
				}
				// Breaking after _SetState ends this loop, so the new state's coroutine is the
				// only one running.
				break;
			}

			if (inputManager.GetButtonDown(InputValue.Jump)) {
				_SetState(State.CloseBook);
				break;
			}

			yield return null;
		}
	}

	IEnumerator _SelectArea() {

		// Saves the cursor position so a cancelled area pick can put the cursor back where it was.
		var cursorPosition =  _stageSelectCursor.transform.position;
		_stageSelectCursor.stopCursor = true;

		var areaSelect = m_CurrentMapStage.areaSelect;
		_SelectListObject.gameObject.SetActive(false);
		areaSelect.gameObject.SetActive(true);

		// Waits for the area coroutine to finish, then reads isDicide to choose between loading a
		// scene and returning to stage selection.
		yield return StartCoroutine(areaSelect._AreaSelectCoroutine());

		yield return null;
		if( areaSelect.isDicide ) {
			m_GotoSceneName = areaSelect.currentScene;
			_SetState(State.GotoStage);
		} else {
			// Undoes the setup above: the cursor is restored and released, the area panel hidden
			// and the stage list shown again.
			_stageSelectCursor.transform.position = cursorPosition;
			_stageSelectCursor.stopCursor = false;
			areaSelect.gameObject.SetActive(false);
			_SetState(State.SelectStage);
			_SelectListObject.gameObject.SetActive(true);
		}

	}

	IEnumerator _CloseBook() {

		_stageSelectCursor.gameObject.SetActive(false);

		// ステージ名を非表示
		for(int i=0;i<m_MapStageArray.Length;i++){
			m_MapStageArray[i].DispName(false);
		}

		// Clearing _moveAction stops any glide still running from stage selection.
		_moveAction = null;

		_mapSelectAnimator.Play("Map_out", 0 , 0f );
		_cursorStartLocalPosition = _stageSelectCursor.transform.localPosition;

		yield return null;

		while( _mapSelectAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f ) {
			yield return null;
		}

		_renderer.enabled = true;
		// Player control is handed back only after the closing animation completes.
		_player.GetComponent<DelegatableControl>().delegated = false;

		 _mapSelectAnimator.gameObject.SetActive(false);

		_SetState(State.WaitOpenBook);
	}

	IEnumerator _GotoStage() {
		var sequenceManager = Finder.GetManager<SequenceManager>();
		var costumeManager = Finder.GetManager<CostumeManager>();
		var sceneGroupType = sequenceManager.GetSceneNameToSceneGroupType(m_GotoSceneName);
		// Costume preloading starts at once and runs alongside the selection animation; the scene
		// changes only after both have finished.
		var preloadCoroutine = StartCoroutine(costumeManager.CreatePreLoadCache(sceneGroupType));

		Finder.GetManager<SoundManager>().FadeOutBGM(2f);
		_stageSelectCursor.enabled = false;

		_mapSelectAnimator.Play("Map_selected", 0 , 0f );
		yield return null;

		while( _mapSelectAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f ) {
			yield return null;
		}

		yield return preloadCoroutine;

		sequenceManager.ChangeScene(m_GotoSceneName, string.Empty);
	}

	/// <summary>
	/// These fields hold the glide's start, end and elapsed time, shared between _MoveAction_Init
	/// and _MoveAction.
	/// </summary>
	Vector3                mapPoint;
	Vector3                cursorPoint;
	float                  time;

	void _MoveAction_Init () {
		mapPoint = m_CurrentMapStage.transform.position;
		cursorPoint = _stageSelectCursor.transform.position;
		time = 0f;
		_moveAction = _MoveAction;
	}

	void _MoveAction () {
		if( time < moveToObjectTime ) {
			// Sine ease-out: t = sin(elapsed / duration * pi/2). With a duration of 0.3 and 0.15
			// elapsed, t = sin(pi/4) ≈ 0.71, so the cursor covers about 71% of the distance in
			// half the time.
			var t = Mathf.Sin(time / moveToObjectTime * Mathf.PI * 0.5f);
			Vector3 position = Vector3.zero;
			position.x = Mathf.Lerp(cursorPoint.x, mapPoint.x,t);
			position.y = Mathf.Lerp(cursorPoint.y, mapPoint.y,t);
			// Only x and y are interpolated; z stays at the cursor's starting depth.
			position.z = cursorPoint.z;
			_stageSelectCursor.transform.position = position;

			time += Time.deltaTime;
		}
		else {
			// On the first frame at or past the duration, the cursor snaps exactly onto the stage
			// and the action clears itself.
			Vector3 position = Vector3.zero;
			position.x = Mathf.Lerp(cursorPoint.x, mapPoint.x,1);
			position.y = Mathf.Lerp(cursorPoint.y, mapPoint.y,1);
			position.z = cursorPoint.z;
			_stageSelectCursor.transform.position = position;
			_moveAction = null;
		}
	}
}
