using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// アセットバンドルの読み込みとキャッシュを管理するマネージャ
/// </summary>
public class AssetBundleManager : ManagerBase
{
    /// <summary>
    /// 読み込み済みのアセットバンドル
    /// </summary>
    private AssetBundleCacheDict m_CacheDict;

    /// <summary>
    /// 非同期読み込み中のアセットバンドル名
    /// </summary>
    private readonly HashSet<string> m_LoadingNames = new HashSet<string>();

    private void Awake()
    {
        m_CacheDict = new AssetBundleCacheDict();
    }

    /// <summary>
    /// 暗号化された名前でアセットバンドルを取得する
    /// ファイルが無い場合(ビルドに含まれているもの)は null
    /// </summary>
    public AssetBundle LoadAssetBundleByCryptName(string cryptName)
    {
        AssetBundle bundle;
        // The cache is checked first, so a cached bundle is returned without looking for the file.
        if (m_CacheDict.TryGetCache(cryptName, out bundle))
        {
            return bundle;
        }
        // A missing file returns null without logging.
        if (!_ExistsAssetBundle(cryptName))
        {
            return null;
        }

        bundle = AssetBundleLoader.LoadFromFileByCryptName(cryptName);
        // A null load result is logged and not cached, so the next call tries again.
        _AddCache(cryptName, bundle);
        return bundle;
    }

    /// <summary>
    /// 元の名前("フォルダ/ファイル名")でアセットバンドルを取得する
    /// </summary>
    public AssetBundle LoadAssetBundleByNaturalName(string naturalName)
    {
        return LoadAssetBundleByCryptName(_NaturalNameToCryptName(naturalName));
    }

    /// <summary>
    /// 暗号化された名前でアセットバンドルを非同期に取得する コールバックに実体を渡す
    /// ファイルが無い場合(ビルドに含まれているもの)は null を渡す
    /// </summary>
    public IEnumerator LoadAssetBundleByCryptNameAsync(string cryptName, Action<AssetBundle> loadAction)
    {
        AssetBundle bundle;
        // Waits while another request loads the same name, so the bundle is loaded only once, then
        // reads it from the cache.
        while (m_LoadingNames.Contains(cryptName))
        {
            yield return null;
        }
        if (!m_CacheDict.TryGetCache(cryptName, out bundle) && _ExistsAssetBundle(cryptName))
        {
            // The name is marked before the yield and cleared after, which makes other requests
            // for it wait above.
            m_LoadingNames.Add(cryptName);
            yield return AssetBundleLoader.LoadFromFileByCryptNameAsync(cryptName, loaded => bundle = loaded);
            m_LoadingNames.Remove(cryptName);
            _AddCache(cryptName, bundle);
        }

        // The callback receives null when the file is missing or the load failed.
        loadAction?.Invoke(bundle);
    }

    /// <summary>
    /// 前回の解放から一度も使われていないアセットバンドルを解放する
    /// </summary>
    public void ReleaseUnUseAssetBundle()
    {
        m_CacheDict.ReleaseUnTouchAssetCache();
    }

    private void _AddCache(string cryptName, AssetBundle bundle)
    {
        if (bundle == null)
        {
            Debug.LogError(cryptName + " は読み込めませんでした");
            return;
        }
        m_CacheDict.Add(cryptName, bundle);
    }

    private static bool _ExistsAssetBundle(string cryptName)
    {
        return File.Exists(OriginalPathRule.GetAssetBundleFilePath(cryptName));
    }

    /// <summary>
    /// フォルダ名はそのまま、ファイル名だけを暗号化する
    /// </summary>
    private static string _NaturalNameToCryptName(string naturalName)
    {
        // For example, "stage/a" becomes "stage/" plus Name2DataName("a"). With no slash, the
        // whole name is converted.
        var index = naturalName.LastIndexOf('/');
        if (index < 0)
        {
            return StageDict.Name2DataName(naturalName);
        }
        return naturalName.Substring(0, index) + "/" + StageDict.Name2DataName(naturalName.Substring(index + 1));
    }
}
