/*
 * Keeps the main, game-over and configuration UI scenes loaded and moves the main canvas into each
 * new scene. On the title scene the manager reports ready at once and does no UI work.
 * OnNewSceneStart does one of two things. The first time, it queues a one-off setup state whose
 * coroutine registers the three UI scenes, fetches their components and then calls _StartSetup.
 * After that, it calls _StartSetup directly. OnBeforeLoadScene undoes _StartSetup before each
 * load. The manager also holds a dead-UI flag that RestrictResetUiDead can keep across one scene
 * start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using NORROVIO_UI;
using UnityEngine.SceneManagement;

public class UIManager : ManagerBase
{
    private HandlerStateFunc m_HandlerStatFunc = null;
    private bool m_UIIsOk;
    public UI_Canvas UiMain { get; private set; }
    public UI_Labine UiLabine { get; private set; }
    private UI_GameOver UIGameOver { get; set; }
     public UI_Configuration UIConfiguration { get; private set; }
    public Animator AnimatorBg { get; private set; }
    public bool IsUiDead { get; private set; }

    // 死亡フラグリセット禁止
    public bool RestrictResetUiDead{
        get; set;
    }

    private bool UseUI {
        // sceneBehaviour comes from the base class; any scene reporting SceneType.Title skips all
        // UI setup.
        get{ return ( SceneType.Title != sceneBehaviour.GetSceneType() ); }
    }

    public override bool GetEndNewSceneSetup()
    {
        // ゲームオーバーのUIを非表示にしておく
        if( null != UIGameOver ){
            // The game-over UI is hidden on every readiness check, including on the title scene,
            // before the early return.
            UIGameOver.gameObject.SetActive( false );
        }
        if( false == UseUI ){ return true; }
        return m_UIIsOk;
    }

    // Use this for initialization
    void Awake ()
    {
        m_HandlerStatFunc = new HandlerStateFunc();
    }

    protected override void OnNewSceneStart ()
    {
        if( RestrictResetUiDead ){
            RestrictResetUiDead = false;
        }else{
            IsUiDead = false;
        }
        if( false == UseUI ){ return; }
        if( false == m_UIIsOk ){
            m_HandlerStatFunc.SetActionCurrent( _ExecState_Setup );
            return;
        }
        _StartSetup();
    }

    protected override void OnBeforeLoadScene()
    {
        if( null == UiMain ) {
            return;
        }

        // Undoes _StartSetup: the canvas goes back under this manager, switches to overlay with no
        // camera and stops rendering until the next scene places it again.
        UiMain.transform.SetParent( transform );
        UiMain.canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        UiMain.canvas.worldCamera = null;
        UiMain.canvas.enabled = false;
    }

    private void _StartSetup ()
    {
        // The new scene must contain objects tagged "Root" and "UICamera"; a missing one makes
        // FindGameObjectWithTag or FindWithTag return null and the following member access throw.
        var rootObj = GameObject.FindGameObjectWithTag( "Root" );
        UiMain.transform.SetParent( rootObj.transform );
        UiMain.canvas.enabled = true;
        var camera = GameObject.FindWithTag( "UICamera" ).GetComponent<Camera>();
        UiMain.canvas.worldCamera = camera;
        UiMain.canvas.renderMode = RenderMode.ScreenSpaceCamera;
        UiMain.canvas.sortingLayerName = "UI_Main";

        // Every GameObject carrying a Behaviour under the canvas is re-tagged "UI", which the tag
        // lookups in the setup coroutine search by.
        foreach( var i in UiMain.GetComponentsInChildren<Behaviour>() ){
            i.tag = "UI";
        }        
    }

    void _ExecState_Setup(){
        if( false == m_HandlerStatFunc.isFirst ){ return; }
        StartCoroutine( _ExecCoroutine_SetUp() );
    }

    IEnumerator _ExecCoroutine_SetUp(){
        SequenceManager seqManager = null;
        do{
            seqManager = Finder.GetManager<SequenceManager>();
            yield return null;
        }while( null == seqManager );

        // Each registration is awaited in turn, so all three UI scenes are loaded before any
        // tagged lookup below runs.
        yield return StartCoroutine( seqManager.ResisterUIScene( "UI_Main" ) );
        yield return StartCoroutine( seqManager.ResisterUIScene( "UI_GameOver" ) );
        yield return StartCoroutine( seqManager.ResisterUIScene( "UI_Configuration" ) );

        UiMain          = Finder.GetScriptWithTag<UI_Canvas>( "UI" );
        UiLabine        = UiMain.labine;
        AnimatorBg      = UiMain.BG;
        UIGameOver      = Finder.GetScriptWithTag<UI_GameOver>( "UI" );

        UIGameOver.gameObject.SetActive( false );

        UIConfiguration = Finder.GetScriptWithTag<UI_Configuration>( "UI" );
        // The configuration UI is hidden only after it reports IsSetup, so its own setup runs
        // while it is still active.
        yield return new WaitUntil( () => UIConfiguration.IsSetup );        
        UIConfiguration.gameObject.SetActive( false );

        // m_UIIsOk is set before _StartSetup, so later scene starts take the direct _StartSetup
        // path in OnNewSceneStart.
        m_UIIsOk = true;

        _StartSetup();

        m_HandlerStatFunc.SetActionCurrent( _ExecState_Game ); 
    }

    void _ExecState_Game(){
        
    }

    void Update(){
        if( null != m_HandlerStatFunc ){
            m_HandlerStatFunc.Update();
        }
    }

    public void SetDeadUI( bool inIsDead ){
        IsUiDead = inIsDead;
        // The dead state is mirrored onto the player's applyEatAnimation.
        Finder.GetManager<PlayerManager>().applyEatAnimation = inIsDead;

        if( false == inIsDead ){
            // UiLabine is set only by the setup coroutine, so a revive call made before setup
            // finishes would dereference null.
            UiLabine.ResumeSprite();
        }
    }
    public void RunGameOver() {
        // Before setup, UIGameOver is null, so this does nothing and IsRunningGameOver reports
        // false.
        if( null == UIGameOver ){ return; }
        UIGameOver.gameObject.SetActive( true );
        UIGameOver.Run();
    }

    public bool IsRunningGameOver() {
        if( null == UIGameOver ){ return false; }
        return UIGameOver.isRunning;
    }
}
