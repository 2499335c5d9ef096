/*
 * Keeps loaded AssetBundles by name and frees the ones left unused between two release passes.
 * Each entry carries a dirty mark that is set when it is added and on every cache hit.
 * ReleaseUnTouchAssetCache unloads the entries whose mark is clear and clears the mark on the
 * rest.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;


/// <summary>
/// AssetBundleを扱うクラス内で使う
/// </summary> 
public class AssetBundleCacheDict
{
	class CacheBundle
	{
		public UnityEngine.AssetBundle AssetBundle { get; set; } = null;
		public bool IsDirty { get; set; } = false;
		public CacheBundle(AssetBundle bundle)
		{
			IsDirty = true;
			AssetBundle = bundle;
		}
	}

	readonly System.Collections.Generic.Dictionary<string, CacheBundle> m_Dict;
	public AssetBundleCacheDict()
	{
		m_Dict = new Dictionary<string, CacheBundle>();
	}

	//  キャッシュがあれば、キャッシュを使い isDirty を見えるようにします。
	//  キャッシュがなければ false
	public bool TryGetCache(string bundleName, out AssetBundle bundle)
	{
		bundle = null;

		if (m_Dict.ContainsKey(bundleName))
		{
			var hit = m_Dict[bundleName];
			Debug.Log("use cache");
			// A hit marks the entry again, so the next release pass keeps it.
			hit.IsDirty = true;
			bundle = hit.AssetBundle;
			return true;
		}
		else
		{
			return false;
		}

	}

	//  バンドルをキャッシュに追加
	public void Add(string bundleName, AssetBundle bundle)
	{
		// Adding a name that is already cached throws an ArgumentException from Dictionary.Add.
		m_Dict.Add(bundleName, new CacheBundle(bundle));
	}

	//  一度も触られていないキャッシュを解放
	public void ReleaseUnTouchAssetCache()
	{
		List<string> removeKeyList = new List<string>();
		var nameArray = m_Dict.Keys.ToArray();

		//  対象のバンドル情報を取得
		foreach (var bundleName in nameArray)
		{
			//  未タッチなキャッシュバンドル
			if (!m_Dict[bundleName].IsDirty)
			{
				// For example, a bundle that is added and never fetched survives the first pass
				// with its mark cleared, and is unloaded on the second pass.
				removeKeyList.Add(bundleName);
			}
			//  次回判定のためにクリーンアップ
			else
			{
				m_Dict[bundleName].IsDirty = false;
			}
		}

		//  実体を消して、キーを削除（多分バンドルを解放でアセット取れなくなるしキーも削除して大丈夫）
		foreach (var removeTarget in removeKeyList)
		{
			// Unloading with false frees the bundle but leaves in place any assets already loaded
			// from it.
			var removeCache = m_Dict[removeTarget];
			Debug.Log("remove : " + removeTarget);
			//  一度すべての開放
			removeCache.AssetBundle.Unload(false);
			removeCache.AssetBundle = null;
			m_Dict.Remove(removeTarget);
		}
	}
}
