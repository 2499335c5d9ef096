/*
 * Title-type scene that runs Util.Update on Awake and, once managers report setup done, asks the
 * SequenceManager to change to the Title scene; isStart keeps that request to a single call.
 */
using UnityEngine;

public class InitScene : SceneBehaviour, ISequenceObserver
{
    //------------------------------------
    // プロパティ宣言
    public override SceneType GetSceneType()
    {
        return SceneType.Title;
    }

    //------------------------------------
    // 変数宣言
    bool isStart;

    //------------------------------------
    // メソッド
    private void Awake() => Util.Update();

    /// <summary>
    /// マネージャのセットアップが終了した時に処理
    /// </summary>
    public void NotifyManagerSetupEnded()
    {
        var sequenceManager = Finder.GetManager<SequenceManager>();
        if (isStart == false && sequenceManager != null)
        {
            // タイトルへ
            sequenceManager.ChangeScene("Title");
            isStart = true;
        }
    }

	private void Update()
	{
	}
}
