using UnityEngine;

/// <summary>
/// AssetBundleを使うか EditorResourcesを使うかのディファインクラス
/// </summary>
public static class AssetBundleDefine
{
	/// <summary>
	/// This is always true, so the bundle path is always the one chosen.
	/// </summary>
	public static bool IsLoadFromAssetBundle => true;
}
