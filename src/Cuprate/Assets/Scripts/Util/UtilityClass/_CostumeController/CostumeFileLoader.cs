/*
 * Loads costume assets out of asset bundles obtained from the AssetBundleManager given at
 * construction. Clip loads use the bundle label carried by the CostumeClip and load its
 * m_BasePath. File loads derive the label from the asset path with CostumePrefix and load by that
 * path. Each kind has a synchronous form that returns the asset and a coroutine form that hands it
 * to a callback.
 */
using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Manager.Costume
{
    /// <summary>
    /// コスチュームのファイルをアセットバンドルから読み込む
    /// </summary>
    public class CostumeFileLoader
    {
        /// <summary>
        /// コスチュームのアセットバンドルの接頭辞
        /// </summary>
        private const string CostumePrefix = "Cos1";

        private readonly AssetBundleManager m_AssetBundleManager;

        public CostumeFileLoader(AssetBundleManager assetBundleManager)
        {
            m_AssetBundleManager = assetBundleManager;
        }

        /// <summary>
        /// 差し替えクリップを読み込む
        /// </summary>
        public AnimationClip LoadAnimationClip(CostumeClip costumeClip)
        {
            var bundle = m_AssetBundleManager.LoadAssetBundleByCryptName(costumeClip.AssetBundleLabel);
            // A missing bundle gives null rather than an error.
            if (bundle == null)
            {
                return null;
            }
            return bundle.LoadAsset<AnimationClip>(costumeClip.m_BasePath);
        }

        /// <summary>
        /// 差し替えクリップを非同期に読み込む コールバックに実体を渡す
        /// </summary>
        public IEnumerator LoadAnimationClipAsync(CostumeClip costumeClip, Action<AnimationClip> loadAction)
        {
            AssetBundle bundle = null;
            // The manager's async load is yielded, so this coroutine resumes only after its
            // callback has stored the bundle; the bundle stays null if loading fails.
            yield return m_AssetBundleManager.LoadAssetBundleByCryptNameAsync(costumeClip.AssetBundleLabel, loaded => bundle = loaded);

            // Unlike LoadFileAsync, the callback still runs on failure and receives null.
            loadAction?.Invoke(bundle != null ? bundle.LoadAsset<AnimationClip>(costumeClip.m_BasePath) : null);
        }

        /// <summary>
        /// アセットのパスからコスチュームのファイルを読み込む
        /// </summary>
        public T LoadFile<T>(string assetPath) where T : Object
        {
            var label = CostumeManager.GetAssetBundleLabelFromFileName(assetPath, CostumePrefix);
            var bundle = m_AssetBundleManager.LoadAssetBundleByCryptName(label);
            if (bundle == null)
            {
                return null;
            }
            return bundle.LoadAsset<T>(assetPath);
        }

        /// <summary>
        /// アセットのパスからコスチュームのファイルを非同期に読み込む コールバックに実体を渡す
        /// </summary>
        public IEnumerator LoadFileAsync<T>(string assetPath, Action<T> loadAction) where T : Object
        {
            var label = CostumeManager.GetAssetBundleLabelFromFileName(assetPath, CostumePrefix);
            AssetBundle bundle = null;
            yield return m_AssetBundleManager.LoadAssetBundleByCryptNameAsync(label, loaded => bundle = loaded);

            T asset = bundle != null ? bundle.LoadAsset<T>(assetPath) : null;
            // On failure the error is logged and the callback is never invoked, so callers waiting
            // on it cannot rely on it firing.
            if (asset == null)
            {
                Debug.LogError(assetPath + " は読みこめませんでした");
                yield break;
            }
            loadAction?.Invoke(asset);
        }
    }
}
