/*
 * A trigger zone that sends the player to another scene. When a collider on the PlayerBody layer
 * enters, the zone sets the player's DelegatableControl to delegated and starts it moving left,
 * right or not at all. It then publishes itself through changeSceneProp and can fade the BGM over
 * 2 seconds. Finally it asks SequenceManager to load sceneName at scenePositionName and
 * deactivates itself so it fires once. The do/while(false) lets each missing-prerequisite check
 * break out before anything changes.
 */
using UnityEngine;
using UniRx;
using Object = UnityEngine.Object;

[RequireComponent( typeof( Collider2D ) )]
public class ChangeScene : MonoBehaviour {

    public enum MoveState {
        Left,
        Right,
        Stop,
    }

    public string sceneName;
    public string  scenePositionName;
    public MoveState moveState;
    public bool m_IsFadeOutBGM = false;

    // プレイヤーコントローラ
    private PlayerControler _playerControler;
    private int m_LayerIndex = 0;

    public ReactiveProperty<ChangeScene> changeSceneProp = new ReactiveProperty<ChangeScene>();
    // ---------------------------------------------------------------------------------------

    void Awake() {
        // The player is looked up only once here, so if it is absent at Awake the trigger never
        // fires.
        _playerControler = Finder.GetScriptWithTag<PlayerControler>( "Player" );
        m_LayerIndex = LayerMask.NameToLayer( "PlayerBody" );
    }

    void OnTriggerEnter2D(Collider2D inCollider){
        var manager         = Finder.GetManager<SequenceManager>();
        var playerControler = _playerControler;
        // The match is by layer alone, so any PlayerBody collider qualifies, whichever object it
        // belongs to.
        bool isLayer        = ( inCollider.gameObject.layer == m_LayerIndex );

        do{
            if( false == isLayer ) { break; }

            // 仕方ないからコレもチェック・・・
            if( null == manager ) { break; }
            if( null == playerControler ) { break; }

            // プレイヤーの移動量を変更する
            var playerMoveAction = playerControler.gameObject.GetComponent<MoveAction>();
            var delegate_ = playerControler.gameObject.GetComponent<DelegatableControl>();
            if( null != delegate_ ) {
                delegate_.delegated = true;
            }
            if( null != playerMoveAction ) {
                switch( moveState ){
                    case MoveState.Left:    playerMoveAction.Move( -1 );    break;
                    case MoveState.Right:   playerMoveAction.Move( 1f );    break;
                    case MoveState.Stop:    playerMoveAction.Move( 0f );    break;
                }
            }

            changeSceneProp.Value = this;


            if( m_IsFadeOutBGM ){
                Finder.GetManager<SoundManager>().FadeOutBGM( 2f );
            }
            
            manager.ChangeScene( sceneName, scenePositionName );
            gameObject.SetActive(false);
        }while(false);
    }
}
