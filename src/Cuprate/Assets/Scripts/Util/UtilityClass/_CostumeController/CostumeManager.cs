/*
 * Replaces animation clips and animator controllers with costume variants whenever a scene starts,
 * unless the saved costume is Default. OnNewSceneStart runs CostumeCoroutine, which waits for four
 * managers, builds a CostumeFileLoader and calls Setup. Setup handles each object tagged Root: it
 * preloads clips for the current scene group into m_ClipCacheDict, wraps animators in
 * AnimatorOverrideControllers, and swaps the player and UI Labine controllers. m_EndNewSceneSetup
 * reports when this pass is done. The cache, keyed by "animator/clip", survives scene loads until
 * the next scene is Home or Sanctuary8 or CacheClear is called.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Sirenix.OdinInspector;
using System.Diagnostics;
using Manager.Sequence;
using UnityEngine.Serialization;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace Manager.Costume
{
    public class CostumeManager : ManagerBase
    {
        /// <summary>
        /// Must be assigned in the inspector: Initialize builds m_CostumeClipDict from it in Awake,
        /// and CreatePreLoadCache iterates its clips.
        /// </summary>
        [LabelText("コスチュームデータ")] public CostumeAnimationData m_AnimationData;

        /// <summary>
        ///     拡張で読み込んだClip群
        /// </summary>
        private Dictionary<string, AnimationClip> m_ClipCacheDict;

        /// <summary>
        /// AnimationClipから逆引きできる辞書
        /// (かつ置き換え先のパスを保存した辞書)
        /// </summary>
        private CostumeClipDict           m_CostumeClipDict;

        /// <summary>
        /// This field and the three manager fields below stay null until CostumeCoroutine finds
        /// them, and are then reused on later scenes.
        /// </summary>
        private DataManager               m_DataManager;
        private UIManager                 m_UiManager;

        private SequenceManager           m_SequenceManager;
        private AssetBundleManager        m_AssetBundleManager;
        /// <summary>
        /// Reads the save data on every access, so it depends on m_DataManager and reflects a
        /// costume change immediately.
        /// </summary>
        private bool                      IsDefaultCostume => m_DataManager.saveData.CostumeType == CostumeType.Default;

        /// <summary>
        /// Recreated at every scene start in CostumeCoroutine.
        /// </summary>
        private CostumeFileLoader         m_CostumeFileLoader;
        private void Awake()
        {
            Initialize();
        }

        private void Initialize()
        {
            // Built only once, in Awake, so later changes to m_AnimationData are not reflected
            // here.
            m_CostumeClipDict = new CostumeClipDict(m_AnimationData);

            m_ClipCacheDict = new Dictionary<string, AnimationClip>();
        }

        /// <summary>
        /// Cleared at scene start and set at the end of Setup, so callers polling
        /// GetEndNewSceneSetup see false while replacements are still running.
        /// </summary>
        private bool m_EndNewSceneSetup = false;
        public override bool GetEndNewSceneSetup() => m_EndNewSceneSetup;


        protected override void OnNewSceneStart()
        {
            m_EndNewSceneSetup = false;

            // The replacements finish frames later, not within this call.
            StartCoroutine(CostumeCoroutine());
        }

        protected override void OnBeforeLoadScene()
        {
            base.OnBeforeLoadScene();

            // Other transitions keep the cached clips so later scenes can reuse them; only loads
            // into Home or Sanctuary8 drop the cache.
            if (m_SequenceManager.GetNextSceneName() == "Home" ||
                m_SequenceManager.GetNextSceneName() == "Sanctuary8")
            {
                Debug.Log("cache clear");
                m_ClipCacheDict.Clear();
            }
        }

        /// <summary>
        /// キャッシュをクリアする
        /// </summary>
        public void CacheClear()
        {
            m_ClipCacheDict.Clear();
        }
        /// <summary>
        /// Each loop polls once per frame until Finder returns its manager. On later scenes the
        /// fields are already set, so the loops are skipped without yielding.
        /// </summary>
        IEnumerator CostumeCoroutine()
        {
            // 初期化前に他のマネージャーが来てしまった時対策
            while (m_DataManager == null)
            {
                m_DataManager = Finder.GetManager<DataManager>();
                yield return null;
            }
            while (m_UiManager == null)
            {
                m_UiManager = Finder.GetManager<UIManager>();
                yield return null;
            }
            while (m_SequenceManager == null)
            {
                m_SequenceManager = Finder.GetManager<SequenceManager>();
                yield return null;
            }
            
            //取得
            while (m_AssetBundleManager == null)
            {
                m_AssetBundleManager = Finder.GetManager<AssetBundleManager>();
                yield return null;
            }

            // Built only after AssetBundleManager is available, because the loader is given that
            // manager.
            m_CostumeFileLoader = new CostumeFileLoader(m_AssetBundleManager);
            
            yield return StartCoroutine(Setup());
        }
        /// <summary>
        /// 動的差し替えのセットアップ
        /// </summary>
        /// <returns></returns>
        public IEnumerator Setup()
        {
            Util.Update();
            yield return null;

            // Roots are processed one after another, and each RootSetup finishes before the next
            // one starts.
            foreach (var grap in GameObject.FindGameObjectsWithTag("Root"))
            {
                yield return StartCoroutine(RootSetup(grap));
            }

            m_EndNewSceneSetup = true;
        }

        // すでにロードしてあれば Cache を取得する
        private bool TryLoadStaticOneClip(string animatorName, AnimationClip clip, out AnimationClip outClip)
        {
            new Stopwatch().Start();
            // Synchronous lookup. Returns false when the database has no entry for this animator
            // and clip, returns the cached clip when there is one, and otherwise loads the clip
            // with LoadAnimationClip and caches a non-null result. A load exception is logged and,
            // like a null result, ends in false.
            outClip = null;

            //名前からバリエーションを取得したい
            if (!m_CostumeClipDict.TryGetValueAnimationClip(animatorName, clip.name, out var costumeClip))
            {
                return false;
            }

            // 一致のクリップが事前に拡張されていたら
            if (m_ClipCacheDict.TryGetValue(costumeClip.ClipHashString, out outClip))
            {
                return true;
            }

            try
            {
                outClip = m_CostumeFileLoader.LoadAnimationClip(costumeClip);
                //读取成功 加入缓存
                if (outClip != null)
                {
                    // The cache check above ensures the key is absent, and nothing yields in
                    // between, so Add cannot meet a duplicate.
                    m_ClipCacheDict.Add(costumeClip.ClipHashString,outClip);
                    return true;
                }
            }
            catch (Exception e)
            {
                // Execution then falls through to the general error below, so a failed load is
                // reported twice.
                Debug.LogError(animatorName + " の " + clip.name + " 読み込みに失敗");
                Debug.LogException(e);
            }
          
            Debug.LogError(costumeClip.m_AnimatorName + " は読みこめませんでした");
            return false;
        }
        /// <summary>
        /// 先読みクリップをキャッシュにストックしておく
        /// </summary>
        /// <param name="sceneGroupType"></param>
        /// <returns></returns>
        public IEnumerator CreatePreLoadCache(SceneGroupType sceneGroupType)
        {
            if (IsDefaultCostume) yield break;
            
            Util.Update();
            yield return null;

            // Loads each database clip whose groups include sceneGroupType, one LoadClip at a
            // time. Time spent inside LoadClip counts toward the 32 ms budget checked below. Clips
            // already cached return at once, so calling this for every Root loads each clip only
            // the first time.
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            foreach (var costumeClip in m_AnimationData.m_CostumeClips)
            {
                // Every clip's m_SceneGroupTypes must be non-null, because Contains is called on
                // it.
                if (costumeClip.m_SceneGroupTypes.Contains(sceneGroupType))
                {
                    Debug.Log("先読みします " + costumeClip.ClipHashString);
                    yield return StartCoroutine(LoadClip(costumeClip.ClipHashString));
                }

                if (stopWatch.ElapsedMilliseconds > 32)
                {
                    stopWatch.Reset();
                    stopWatch.Start();
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Order matters here: clips are preloaded before animators are checked so that
        /// TryLoadStaticOneClip usually finds them in the cache, and the UI controllers are swapped
        /// only after UIManager reports that its own setup has finished.
        /// </summary>
        private IEnumerator RootSetup(GameObject root)
        {
            // ギャラリー中ならギャラリー専用の演出が終わるまで待機
            while (m_SequenceManager.isGallery && !m_UiManager.GetEndNewSceneSetup())
            {
                // Waits frame by frame only while in the gallery; elsewhere the loop ends
                // immediately.
                yield return null;
            }

            // 先読みクリップをクリップ
            var sceneGroupType = m_SequenceManager.GetCurrentSceneGroupType();

            yield return StartCoroutine(CreatePreLoadCache(sceneGroupType));

            //置き換えたら発動
            foreach (var animator in root.GetComponentsInChildren<Animator>(true))
            {
                // Inactive children are included as well. A destroyed Animator compares equal to
                // null in Unity, which is the case logged below.
                if (animator != null)
                {
                    yield return StartCoroutine(CheckSameAnimator(animator));
                }
                else
                {
                    Debug.LogWarning("animator について どこかで参照が消えてます");
                }
            }


            //差し替えここまで

            // プレイヤーのコントローラーも差し替える
            foreach (var player in GameObject.FindGameObjectsWithTag("Player"))
            {
                // Each Player-tagged object with an Animator gets a controller: the inspector
                // default when the costume is Default, otherwise an override controller loaded
                // asynchronously from a fixed path.
                var animator = player.GetComponent<Animator>();

                if (animator == null) continue;

                if (IsDefaultCostume)
                {
                    //デフォルトのコントローラに差し替える
                    animator.runtimeAnimatorController = m_DefaultPlayerAnimationController;
                    continue;
                }
                
                //四月コス仕様のコントローラに差し替える
                var overrideControllerPath = "Assets/Animation/PlayerCos1/animation_player_cos1.overrideController";
                                                                                
                // The controller is assigned only if the loader invokes the callback; otherwise
                // the animator keeps its current controller.
                yield return StartCoroutine(m_CostumeFileLoader.LoadFileAsync<AnimatorOverrideController>(overrideControllerPath,
                    controller =>
                    {
                        animator.runtimeAnimatorController = controller;
                    }));
            }

            // Waits for UIManager even when no Labine swap follows, so this root's coroutine, and
            // therefore Setup, ends only after UI setup.
            yield return new WaitUntil(() => m_UiManager.GetEndNewSceneSetup());

            // Get Ui操作員　
            if (m_UiManager.UiLabine != null && m_UiManager.UiLabine.mainAnimator != null && m_UiManager.UiLabine.uiBlink != null)

            {
                // Reached only when UiLabine, its mainAnimator and uiBlink all exist; otherwise
                // these controllers are left as they are.
                if (IsDefaultCostume)
                {
                    //デフォルトのコントローラに差し替える
                    m_UiManager.UiLabine.mainAnimator.runtimeAnimatorController = m_DefaultPlayerAnimationControllerStand;
                    m_UiManager.UiLabine.uiBlink.animator.runtimeAnimatorController = m_DefaultPlayerAnimationControllerBlink;
                }
                else
                {
                    {
                        // 操作員差し替え

                        var labaneAnimator = m_UiManager.UiLabine.mainAnimator;

                        var standUiOverrideControllerPath =
                            "Assets/Animation/UICos1/UI_Labine/ui_stand_labiane_cos1.overrideController";
                        // The stand and blink controllers load one after the other, and each is
                        // assigned by its own callback.
                        yield return StartCoroutine(
                            m_CostumeFileLoader.LoadFileAsync<AnimatorOverrideController>(standUiOverrideControllerPath, // ここでディレクトリを指定
                                controller =>
                                {
                                    labaneAnimator.runtimeAnimatorController = controller;
                                }));

                        var blinkAnimator = m_UiManager.UiLabine.uiBlink.animator;
                        var blinkOverrideControllerPath = "Assets/Animation/UICos1/Canvas/Blink/ui_stand_blink_cos1.overrideController";
                        yield return StartCoroutine(
                            m_CostumeFileLoader.LoadFileAsync<AnimatorOverrideController>(blinkOverrideControllerPath, // ここでディレクトリを指定
                                controller =>
                                {
                                    blinkAnimator.runtimeAnimatorController = controller;
                                }));
                    }
                }
            }
        }

        /// <summary>
        /// 一つのアニメータの中身を調査して、
        /// アニメータがアドレス依存で置き換わったものは強制的に置き換える
        /// </summary>
        private IEnumerator CheckSameAnimator(Animator animator)
        {
            if (IsDefaultCostume) yield break;

            //すでにオーバーライドするアニメータになっているなら何もしない
            if (animator.runtimeAnimatorController is AnimatorOverrideController)
            {
                yield break;
            }

            var animatorController = animator.runtimeAnimatorController;
            if (animatorController == null) yield break;

            // The override starts as a pass-through of the existing controller. Each clip that
            // TryLoadStaticOneClip resolves is replaced by name, and a frame is yielded whenever
            // 32 ms have passed. Skipping animators that are already overrides keeps them from
            // being wrapped twice.
            var overrideController = new AnimatorOverrideController();
            overrideController.name = "override(" + animatorController.name + ")";
            overrideController.runtimeAnimatorController = animatorController;

            bool someThingIsChanged = false;

            var animatorName = animatorController.name;

            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            foreach (var clip in animatorController.animationClips)
            {
                //各クリップの入れ替え
                if (TryLoadStaticOneClip(animatorName, clip, out var CostumeClip))
                {
                    overrideController[clip.name] = CostumeClip;
                    someThingIsChanged = true;
                }

                if (stopWatch.ElapsedMilliseconds > 32)
                {
                    stopWatch.Reset();
                    stopWatch.Start();
                    yield return null;
                }
            }

            //差し替えがあったならコントローラーを差し替える
            if (someThingIsChanged)
            {
                // Animators with no replaced clip keep their original controller rather than an
                // unchanged wrapper.
                animator.runtimeAnimatorController = overrideController;
            }
        }

        /// <summary>
        /// 指定オブジェクトから1フレームで調べる版
        /// </summary>
        /// <param name="targetObject"></param>
        public void CheckAllAnimatorFromCache(GameObject targetObject)
        {
            if (IsDefaultCostume) return;

            // Called without includeInactive, so inactive children are skipped, unlike in
            // RootSetup.
            var animators = targetObject.GetComponentsInChildren<Animator>();
            foreach (var animator in animators)
            {
                // Never loads files: only clips already in m_ClipCacheDict are applied, all within
                // one frame, and uncached clips stay as they are.
                CheckSameAnimatorFromCache(animator);
            }
        }

        /// <summary>
        /// 一つのアニメータの中身を調査して、
        /// アニメータがアドレス依存で置き換わったものは強制的に置き換える
        /// </summary>
        private void CheckSameAnimatorFromCache(Animator animator)
        {
            //すでにオーバーライドするアニメータになっているなら何もしない
            if (animator.runtimeAnimatorController is AnimatorOverrideController)
            {
                return;
            }

            var animatorController = animator.runtimeAnimatorController;
            if (animatorController == null) return;

            // No costume check is made here; CheckAllAnimatorFromCache returns early for the
            // Default costume before calling this.
            var overrideController = new AnimatorOverrideController();
            overrideController.name = "override(" + animatorController.name + ")";
            overrideController.runtimeAnimatorController = animatorController;

            bool someThingIsChanged = false;

            var animatorName = animatorController.name;
            foreach (var clip in animatorController.animationClips)
            {
                //各クリップの入れ替え
                var ClipString = animatorName + "/" + clip.name;
                // The key is built exactly like CostumeClip.ClipHashString, so animator "Enemy"
                // with clip "Run" gives "Enemy/Run" and matches entries cached by either load
                // path.
                if (m_ClipCacheDict.TryGetValue(ClipString, out var costumeClip))
                {
                    overrideController[clip.name] = costumeClip;
                    someThingIsChanged            = true;
                }
            }

            //差し替えがあったならコントローラーを差し替える
            if (someThingIsChanged)
            {
                animator.runtimeAnimatorController = overrideController;
            }
        }

        /// <summary>
        /// Coroutine counterpart of TryLoadStaticOneClip, keyed by hash string. A key that is
        /// missing from the database ends silently, and a cached clip is handed to loadEndAction at
        /// once. Otherwise the clip is loaded asynchronously, cached, then handed over. When the
        /// load gives null, an error is logged and loadEndAction is never called.
        /// </summary>
        private IEnumerator LoadClip(string hashCipString, Action<AnimationClip> loadEndAction = null)
        {
            CostumeClip costumeClip;
            if (!m_CostumeClipDict.TryGetValueFromHashString(hashCipString, out costumeClip))
            {
                yield break;
            }

            //第1段階 置き換え対象のClipかどうか
            //第2段階 置き換えClipはキャッシュされているか、あるいはキャッシュするかどうか

            if (m_ClipCacheDict.TryGetValue(hashCipString, out var resultClip))
            {
                Debug.Log("contains!" + hashCipString);
                loadEndAction?.Invoke(resultClip);
                yield break;
            }

            AnimationClip animationClip = null;
            // animationClip stays null unless the loader's callback runs with a clip.
            yield return StartCoroutine(m_CostumeFileLoader.LoadAnimationClipAsync(costumeClip,
                clip =>
                {
                    animationClip = clip;
                }));

            if (animationClip != null)
            {
                m_ClipCacheDict.Add(hashCipString, animationClip);

                loadEndAction?.Invoke(animationClip);
                yield break;
            }

            Debug.LogError(costumeClip.m_AnimatorName + " は読みこめませんでした");
        }
       
        /// <summary>
        /// Example: ("a", "cos1") gives streamingAssetsPath followed by /game_bin/cos1/a; the name
        /// is used as it is, without Name2DataName mapping.
        /// </summary>
        public static string GetAssetBundleFilePathUseHash(string assetBundleName, string costumePrefix)
        {
            return  Application.streamingAssetsPath + "/game_bin/" + costumePrefix + "/" + assetBundleName;
        }

        public static string GetAssetBundleLabelFromHash(int hashCode, string costumePrefix)
        {
            // Example: hash 42 with prefix "cos1" makes "cos1_42", which StageDict.Name2DataName
            // turns into a bundle name that is then placed under "cos1/".
            var      processedFileName = costumePrefix + "_" + hashCode;
            var      assetBundleName   = StageDict.Name2DataName(processedFileName);
            assetBundleName = costumePrefix + "/" + assetBundleName;
            Debug.Log("対象ファイル : " + processedFileName + " / ファイル名 : " + assetBundleName);
            return assetBundleName;
        }

        public static string GetAssetBundleLabelFromFileName(string fileNameMain, string costumePrefix)
        {
            // Path.GetFileName drops any directory, so "Assets/Anim/run.anim" becomes "run.anim"
            // before the prefix is added.
            var      fileName          = Path.GetFileName(fileNameMain);
            var      processedFileName = costumePrefix + "_" + fileName;
            Debug.Log("対象ファイル : " + processedFileName);
            var      assetBundleName   = StageDict.Name2DataName(processedFileName);
            return costumePrefix + "/" + assetBundleName;
        }

        /// <summary>
        /// Uses the same name mapping as GetAssetBundleLabelFromFileName, but returns the full path
        /// under streamingAssetsPath/game_bin instead of the label.
        /// </summary>
        public static string GetAssetBundleFilePath(string fileNameMain, string costumePrefix)
        {
            var      fileName          = Path.GetFileName(fileNameMain);
            var      processedFileName = costumePrefix + "_" + fileName;
            Debug.Log("対象ファイル : " + processedFileName);
            var      assetBundleName   = StageDict.Name2DataName(processedFileName);
            return Application.streamingAssetsPath + "/game_bin/" + costumePrefix + "/" + assetBundleName;
        }

        /// <summary>
        /// For a non-default costume, the sprite is looked up by name in a fixed folder, so "face"
        /// becomes Assets/Textures/stand_cos1/face.png, and whatever LoadFile returns replaces the
        /// original.
        /// </summary>
        public Sprite CheckCostumeSprite(Sprite originalSprite)
        {
            if (IsDefaultCostume) return originalSprite;

            var assetDataPath = "Assets/Textures/stand_cos1/" + originalSprite.name + ".png";
            return m_CostumeFileLoader.LoadFile<Sprite>(assetDataPath);
        }

        /// <summary>
        /// These three controllers are assigned to the player, stand and blink animators when the
        /// costume is Default, in place of the costume override controllers.
        /// </summary>
        [LabelText("プレイヤーのデフォコントローラ")] public AnimatorOverrideController m_DefaultPlayerAnimationController;
        [LabelText("プレイヤーの立ち絵コントローラ")] public AnimatorOverrideController m_DefaultPlayerAnimationControllerStand;
        [LabelText("プレイヤーのまばたきコントローラ")] public AnimatorOverrideController m_DefaultPlayerAnimationControllerBlink;
    }
}
