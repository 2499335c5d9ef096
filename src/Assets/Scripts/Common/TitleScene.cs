/*
 * Runs the title screen as a per-frame state machine: Update calls whichever step method is stored
 * in _action, and each step adds Time.deltaTime to _timer, then resets _timer and swaps _action
 * once its condition holds. Nothing runs until NotifyManagerSetupEnded installs the first step and
 * makes the black overlay transparent. A key press after timeTitleWait leads to one of two paths.
 * If the saved ReadEndGuide flag is set, it waits a short 0.8 seconds; otherwise it fades the
 * title out and waits on the description. Both paths end by fading to black and changing to the
 * Home scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class TitleScene : SceneBehaviour, ISequenceObserver {

    public AudioClip decideSE;
    public Image    blackImage;
    public Image    titleImage;
    public float    timeTitleWait;
    public float    timeTitleToDescription;
    public float    timeDescriptionWait;
    public float    timeToGame;

    private float _timer = 0;

    private System.Action _action;
    private SequenceManager sequenceManager;
    private DataManager m_DataManager;

    public override SceneType GetSceneType()
    {
        return SceneType.Title;
    }

    public void NotifyManagerSetupEnded()
    {
        m_DataManager = Finder.GetManager<DataManager>();
        _action = _SeqTitle;
        // Color.white minus Color.black is (1,1,1,0), a white colour with zero alpha, so the
        // overlay starts invisible until _SeqFadeEnd raises its alpha.
        blackImage.color = Color.white - Color.black;
    }

    private void Awake()
    {
    }

    void _SeqTitle() {
        _timer += Time.deltaTime;

        if (timeTitleWait < _timer && Input.anyKeyDown) {
            _timer = 0;
            _action = _SeqChangeDescription;
            Finder.GetManager<SoundManager>().PlaySE(SOUND_TYPE.SE, decideSE);

            // ガイド読了済みなら飛ばす
            if ( m_DataManager.saveData.IsFlag( FlagID.ReadEndGuide ) ){
                _action = _SeqSmallWait;
            }else{
                _action = _SeqChangeDescription;
            }
        }
    }

    void _SeqChangeDescription() {
        _timer += Time.deltaTime;

        if (timeTitleToDescription > _timer) {
            // Only alpha changes, falling from 1 to 0; for example, with timeTitleToDescription 2
            // and _timer 0.5, alpha is 1 - 0.25 = 0.75.
            titleImage.color = Color.white - Color.black * _timer / timeTitleToDescription;
        } else {
            // Subtracting Color.black lowers alpha by a full 1, so the title ends fully
            // transparent whatever fraction the last frame left.
            titleImage.color = titleImage.color - Color.black;
            _timer = 0;
            _action = _SeqWaitDescription;
        }
    }

    void _SeqWaitDescription() {
        _timer += Time.deltaTime;
        // Input.anyKey is also true while a key is held, so the key pressed on the title screen
        // can end this wait as soon as timeDescriptionWait has passed.
        if (timeDescriptionWait < _timer && Input.anyKey) {
            // ガイド読了済みにしておく
            m_DataManager.saveData.SetFlag( FlagID.ReadEndGuide, true );
            _timer = 0;
            _action = _SeqFadeEnd;
        }
    }
    
    void _SeqSmallWait() {
        _timer += Time.deltaTime;
        if (_timer > 0.8f) {
            _timer = 0;
            _action = _SeqFadeEnd;
        }
    }

    void _SeqFadeEnd() {
        _timer += Time.deltaTime;
        if (timeToGame > _timer) {
            // Color.black scaled by t/T keeps the RGB at 0 and raises alpha from 0 to 1 over
            // timeToGame.
            blackImage.color = Color.black * _timer / timeToGame;
        } else {
            var manager = Finder.GetManager<SequenceManager>();
            // If no SequenceManager is found yet, this step stays current and retries every frame;
            // switching to the empty _SeqEnd makes sure ChangeScene is requested only once.
            if (manager != null) {
                _action = _SeqEnd;
                manager.ChangeScene("Home","left");
            }
        }
    }

    void _SeqEnd() {

    }

    private void Update()
    {
        // _action stays null until NotifyManagerSetupEnded, so the scene is idle before manager
        // setup finishes.
        if (null != _action) { _action(); }
    }
}
