using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// シーンを名前で加算ロードする
/// シーンがアセットバンドルにある場合は、先にバンドルを読み込んでおく
/// </summary>
public class SceneLoader
{
    private readonly AssetBundleManager m_AssetBundleManager;

    public SceneLoader(AssetBundleManager assetBundleManager)
    {
        m_AssetBundleManager = assetBundleManager;
    }

    /// <summary>
    /// シーンを読み込み、読み込み終わるまで待つ
    /// </summary>
    public IEnumerator LoadSceneAsync(string sceneName)
    {
        // The bundle must be loaded before the scene, or the scene name cannot be found.
        if (AssetBundleDefine.IsLoadFromAssetBundle)
        {
            yield return m_AssetBundleManager.LoadAssetBundleByCryptNameAsync(StageDict.Name2DataName(sceneName), null);
        }

        // Additive, so the scenes already loaded stay loaded.
        AsyncOperation asyncOperation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
        while (!asyncOperation.isDone)
        {
            yield return null;
        }
    }
}
