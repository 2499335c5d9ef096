/*
 * Loads the "Transition" UI scene and forwards fade, loading and flash requests to the
 * UI_Transition found there. A HandlerStateFunc stepped from Update drives the setup. On its first
 * run, the setup state starts a coroutine that waits for a SequenceManager and registers the UI
 * scene. It then picks up the UI_Transition tagged "UI", reports readiness through
 * GetEndNewSceneSetup and moves to an empty game state. The forwarding members use uiTrasition,
 * which stays null until that coroutine completes.
 */
using System.Collections;
using System.Collections.Generic;
using NORROVIO;
using NORROVIO_UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TransitionManager : ManagerBase
{
    private bool _uiIsOk = false;
    private HandlerStateFunc _handlerStatFunc  = null;
    public UI_Transition     uiTrasition { get; private set; }

    void Awake(){
        _handlerStatFunc = new HandlerStateFunc();
        _handlerStatFunc.SetActionCurrent( _ExecState_Setup );
    }

    private void _ExecState_Setup(){
        // The state function runs every frame, so the isFirst guard starts the coroutine only
        // once.
        if( _handlerStatFunc.isFirst == false ){ return; }
        StartCoroutine( _ExecCoroutine_SetUp() );
    }

    private IEnumerator _ExecCoroutine_SetUp(){

        SequenceManager manager = null;
        do{
            manager = Finder.GetManager<SequenceManager>();
            // Yields a frame between lookups so the search polls until the SequenceManager exists.
            yield return null;
        }while( null == manager );

        // The UI_Transition lookup must come after registration completes, or the tagged object
        // may not exist yet.
        yield return StartCoroutine( manager.ResisterUIScene( "Transition" ) );
        uiTrasition = Finder.GetScriptWithTag<UI_Transition>( "UI" );

        _uiIsOk = true;

       _handlerStatFunc.SetActionCurrent( _ExecState_Game ); 
    }

    private void _ExecState_Game(){

    }

    public override bool GetEndNewSceneSetup()
    {
        return _uiIsOk;
    }

    public void FadeIn() {
        uiTrasition.FadeIn();
    }

    public void Loadding() {
        uiTrasition.Loadding();
    }

    public void LoaddingEnd() {
        uiTrasition.LoaddingEnd();
    }

    public void FadeOut() {
        uiTrasition.FadeOut();
    }
    
    public void StartFlash( FlashParam flashParam ) {
        uiTrasition.StartFlash(flashParam);
    }

    public bool isPlayingAnimation {
        get { return uiTrasition.isPlayingAnimation; }
    }

    void Update(){
        if( null != _handlerStatFunc ){
            _handlerStatFunc.Update();
        }
    }
}
