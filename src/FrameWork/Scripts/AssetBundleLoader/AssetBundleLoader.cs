/*
 * Loads AssetBundles from memory. A path is mapped through OriginalPathRule to a file path, and
 * the whole file is read with LoadByeStatic.OutAllData. The bytes then go to
 * AssetBundle.LoadFromMemory, or to its async form.
 */
using System.Collections;

using UnityEngine;


/// <summary> アセットバンドルのロードに関するメソッド群 </summary>
public static class AssetBundleLoader
{
	const string ManifestPath = "STREAMINGASSETS";

	/// <summary> マニフェストの読み込み </summary>
	public static AssetBundleManifest LoadManifest()
	{
		var result = AssetBundleLoader.LoadFromFileByCryptName(ManifestPath);
		var assetBundleManifest = result.LoadAsset<AssetBundleManifest>(
			"AssetBundleManifest");

		// Unloading with false drops the bundle but keeps the manifest object read from it usable.
		result.Unload(false);
		return assetBundleManifest;
	}

	/// <summary> マニフェストを基にアセットバンドルの実体を取得する </summary>
	public static AssetBundle LoadFromFileByCryptName(string path)
	{
		var newPath = OriginalPathRule.GetAssetBundleFilePath(path);
		Debug.Log("AssetBundleLoaderTarget : " + newPath);
		var allData = LoadByeStatic.OutAllData(newPath);
		return AssetBundle.LoadFromMemory(allData);
	}

	/// <summary> 非同期にアセットバンドルを処理する コールバックに実体を渡す </summary>
	public static IEnumerator LoadFromFileByCryptNameAsync(string path, System.Action<AssetBundle> loadAction)
	{
		var newPath = OriginalPathRule.GetAssetBundleFilePath(path);
		Debug.Log("AssetBundleLoaderTarget : " + newPath);
		var allData = LoadByeStatic.OutAllData(newPath);
		var acr = AssetBundle.LoadFromMemoryAsync(allData);
		yield return acr;

		if (acr == null)
		{
			throw new System.Exception(path + " は　読み込めませんでした");
		}

		// The callback runs only after the load request has finished, and it may be null.
		loadAction?.Invoke(acr.assetBundle);
	}
}
