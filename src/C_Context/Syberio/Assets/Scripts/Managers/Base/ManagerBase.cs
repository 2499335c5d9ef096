using UnityEngine;

/// <summary>
/// 全てのマネージャの基底クラス
/// </summary>
/// <remarks>
/// マネージャ起動条件として（Finderから直接参照される）
/// GetComponentの結果が null でないからSetActiveするなど
/// 何かしらの建前でオブジェクト自体を非アクティブにしないといけない場合があり
/// MonoBehaviourの基底クラスから狙え（OnEnableやOnDisableは詐欺だ）
/// Coroutineも不味い気がします。
/// ※非アクティブ状態時にCoroutine登録しても、それ以前のアクティブ時に始動した背景処理が動いてしまうため
/// </remarks>
public abstract class ManagerBase : MonoBehaviour
{
    /// <summary>
    /// シーンの根幹
    /// </summary>
    public SceneBehaviour sceneBehaviour { get; private set; }

    /// <summary>
    /// シーン開始直後 1フレーム目の最奥のAwakeより直前に呼ばれる処理
    /// （シーン開始時にゲーム初期化だけ行いたい場合などに呼ぶ）
    /// </summary>
    public void ExecNewSceneStart()
    {
        // Target Sceneのrootオブジェクト
        var targetSceneRootObject = GameObject.FindGameObjectWithTag("Root");

        // ゲームに於けるSceneBehavior参照
        this.sceneBehaviour = targetSceneRootObject.GetComponent<SceneBehaviour>();

        // 子クラスのIsSetupOkの実行を妨げないように
        OnNewSceneStart();
    }
    
    /// <summary>
    /// シーン開始以前に行う処理仕込み用
    /// SEを鳴らしたいなどの用途で
    /// シーン開始直後の場合は、下記の処理内に到達したのが遅く
    /// InitializeParamから始まる処理は、ほぼ一足遅い
    /// </summary>
    public void ExecBeforeLoadScene()
    {
        // Subclasses override only the protected OnBeforeLoadScene hook; callers always go through
        // this public entry.
        OnBeforeLoadScene();
    }
    /// <summary>
    /// マネージャ以下MonoBehaviourのセットアップが終了したかどうか
    /// </summary>
    /// <remarks>
    /// シーンchangeが行われた後、同じシーンを特定タイミングでイベントをハンドルさせ
    /// 毎フレームセットアップされているかどうかだけをcheckさせるため
    /// それで、setupが終了したタイミングで
    /// これ以降に処理されるMonoBehaviourのAwakeやその他EventSystemを介した登録関数が実行されるように
    /// </remarks>
    /// <returns>セットアップが終了したらtrue</returns>
    public virtual bool GetEndNewSceneSetup()
    {
        // By default a manager counts as set up at once; PlayerManager and InputManager override
        // this to report their own readiness flags.
        return true;
    }

    /// <summary>
    /// シーン開始直後 1フレーム目の最奥のAwakeより直前に呼ばれる処理
    /// （シーン開始時にゲーム初期化だけ行いたい場合などに呼ぶ）
    /// </summary>
    protected virtual void OnNewSceneStart()
    {
    }

    /// <summary>
    /// InitialiaizeParamの前に呼ばれる
    /// 主にEffectManagerで使われる
    /// </summary>
    protected virtual void OnBeforeLoadScene()
    {
    }
}
