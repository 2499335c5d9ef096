/*
 * A scene exit that also records a stage clear. It fires only when the entering collider's owner,
 * found through Finder.SearchOwner, is the player cached at Awake. It then sets the player's
 * DelegatableControl to delegated and the move direction, and publishes itself through
 * changeSceneProp. Next it sets m_ClearFlagID in the save data, saves, and always fades the BGM
 * over 2 seconds. Last, it requests the scene change and deactivates itself so it fires once.
 */
using UnityEngine;
using UniRx;
using Object = UnityEngine.Object;

[RequireComponent( typeof( Collider2D ) )]
public class ClearChangeScene : MonoBehaviour
{
    public enum MoveState
    {
        Left,
        Right,
        Stop,
    }

    public string      sceneName;
    public string      scenePositionName;
    public MoveState   moveState;

    // プレイヤーコントローラ
    private PlayerControler _playerControler;

    [Sirenix.OdinInspector.LabelText( "クリアフラグ" )]
    public FlagID m_ClearFlagID;

    void Awake(){
        _playerControler = Finder.GetScriptWithTag<PlayerControler>( "Player" );
    }

    public ReactiveProperty<ClearChangeScene> changeSceneProp = new ReactiveProperty<ClearChangeScene>();
    // ---------------------------------------------------------------------------------------

    void OnTriggerEnter2D(Collider2D inCollider)
    {
        var manager         = Finder.GetManager<SequenceManager>();
        var playerControler = _playerControler;

        do{
            // 仕方ないからコレもチェック・・・
            if( null == manager ) { break; }
            if( null == playerControler ) { break; }
            if( Finder.SearchOwner<PlayerControler>( inCollider ) != playerControler ) { break; }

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

            // The clear flag is written and saved before the scene change is requested.
            Finder.GetManager<DataManager>().saveData.SetFlag( m_ClearFlagID, true );
            Finder.GetManager<DataManager>().Save();

            // フェードアウト
            Finder.GetManager<SoundManager>().FadeOutBGM( 2f );

            manager.ChangeScene( sceneName, scenePositionName );
            gameObject.SetActive(false);
        }while(false);
    }

}
