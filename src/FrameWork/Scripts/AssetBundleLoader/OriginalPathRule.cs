/*
 * Maps an encrypted bundle name to its file path: the streaming assets folder, then a fixed
 * subfolder, then the name.
 */
using UnityEngine;

/// <summary>
/// アセットバンドルのファイルの置き場所の規則
/// </summary>
public static class OriginalPathRule
{
    /// <summary>
    /// 暗号化された名前からアセットバンドルのファイルパスを取得する
    /// </summary>
    public static string GetAssetBundleFilePath(string cryptName)
    {
        return Application.streamingAssetsPath + "/game_bin/" + cryptName;
    }
}
