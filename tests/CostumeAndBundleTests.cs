/*
 * Starts the game the way the start program does: a Resident scene of managers loads alone, then a
 * village room loads additively, and the test waits for RootSequence to reach its game state.
 * SaveCostume writes a costume through DataManager and then resets the engine. It therefore has to
 * run before StartGame, and the tests rely on the saved choice surviving that reset. The tests
 * then check three things: controller names after the costume is applied, how enemies spawned
 * later pick up preloaded clips, and how AssetBundleManager decrypts, caches, releases and handles
 * missing encrypted bundles.
 */
using System;
using System.Collections;
using System.Linq;
using Manager.Costume;
using Manager.Sequence;
using NORROVIO.Start;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The shipped encrypted asset bundles (StreamingAssets/game_bin) read through the game's
/// loader with the key the start program registers, and the costume chosen in the save
/// applied when a scene starts.
/// </summary>
public class CostumeAndBundleTests : EngineTest
{
    /// <summary>
    /// This is the base path of the only costume clip. Its Cos1 bundle label is derived from this
    /// path in BuildResident, not written out by hand.
    /// </summary>
    const string VillagerClipPath = "Assets/Animation/EnemyCos1/Villager/villager_hold_loop_cos1.anim";
    /// <summary>
    /// This natural bundle name is loaded by the decrypt and cache tests. The name carries no
    /// encrypted form.
    /// </summary>
    const string StandCos1Bundle = "Cos1/Cos1_ui_stand_labiane_cos1.overrideController";

    /// <summary>
    /// The default controllers are kept as fields so the default-costume test can use Assert.Same.
    /// The Cos1 tests expect these names with "_cos1" appended, for example "animation_player"
    /// becomes "animation_player_cos1".
    /// </summary>
    readonly AnimatorOverrideController m_DefaultPlayer = new AnimatorOverrideController { name = "animation_player" };
    readonly AnimatorOverrideController m_DefaultStand = new AnimatorOverrideController { name = "ui_stand_labiane" };

    /// <summary>
    /// This works only once the Resident scene has built the managers. Before that there is nothing
    /// to find.
    /// </summary>
    T Manager<T>() where T : MonoBehaviour => Finder.GetManager<T>();

    /// <summary>The resident managers as the start program has them, with the costume data.</summary>
    void BuildResident()
    {
        // The root and each manager child are tagged "Manager". The Add helper tags every child it
        // creates the same way.
        var root = new GameObject("RootSequence") { tag = "Manager" };
        root.AddComponent<AllManager>();
        // Each component goes on its own child, named after the component's type.
        T Add<T>() where T : Component => GameScenes.Child(root, typeof(T).Name, "Manager").AddComponent<T>();

        var sequence = Add<SequenceManager>();
        sequence.m_SceneGroupData = ScriptableObject.CreateInstance<SceneGroupData>();
        // There is one scene group, Village, and it holds only "Village1". Any other room, such as
        // "Farm1", belongs to no group, and the spawn test depends on that.
        sequence.m_SceneGroupData.m_SceneGroupArray = new[]
        {
            new SceneGroup { m_GroupType = SceneGroupType.Village, m_SceneNameArray = new[] { "Village1" } },
        };
        Add<PlayerManager>();
        Add<InputManager>();
        Add<TransitionManager>();
        Add<UIManager>();
        var sound = Add<SoundManager>();
        // The mixer gets three groups, and the sound and flag tables are set to non-null empty
        // arrays. Nothing in these tests plays sound or reads flags.
        sound.m_AudioMixer = new AudioMixer();
        sound.arrayGroup = new[] { new AudioMixerGroup(), new AudioMixerGroup(), new AudioMixerGroup() };
        sound.soundDataContainer = ScriptableObject.CreateInstance<SoundDataContainer>();
        sound.soundDataContainer.arrayData = new SoundFileData[0];
        var data = Add<DataManager>();
        data.flagData = ScriptableObject.CreateInstance<FlagData>();
        data.flagData.flagArray = new Flag[0];
        Add<AssetBundleManager>();
        Add<TimeManager>();
        Add<EnemyManager>();
        var costume = Add<CostumeManager>();
        costume.m_AnimationData = ScriptableObject.CreateInstance<CostumeAnimationData>();
        // This is the only costume entry: the Villager animator's "hold_loop" clip. It is limited
        // to the Village group, which decides whether a villager spawned later can take the
        // replacement.
        costume.m_AnimationData.m_CostumeClips = new[]
        {
            new CostumeClip
            {
                m_AnimatorName = "Villager", m_AnimationClipName = "hold_loop", m_BasePath = VillagerClipPath,
                m_AssetBundleLabelCos1 = CostumeManager.GetAssetBundleLabelFromFileName(VillagerClipPath, "Cos1"),
                m_SceneGroupTypes = new[] { SceneGroupType.Village },
            },
        };
        costume.m_DefaultPlayerAnimationController = m_DefaultPlayer;
        costume.m_DefaultPlayerAnimationControllerStand = m_DefaultStand;
        // The blink controller is not kept in a field because it is only checked by name
        // ("ui_stand_blink_cos1") after the costume is applied.
        costume.m_DefaultPlayerAnimationControllerBlink = new AnimatorOverrideController { name = "ui_stand_blink" };
        Add<CameraManager>();
        // RootSequence is added after every manager child exists on the root. UICamera is added
        // after it.
        root.AddComponent<RootSequence>();
        GameScenes.Child(root, "UICamera", "UICamera").AddComponent<Camera>();
    }

    /// <summary>
    /// The controller has two 1 s clips. Index 1, "hold_loop", is the one the costume entry names,
    /// so the tests read animationClips[1].
    /// </summary>
    static RuntimeAnimatorController VillagerController() =>
        new RuntimeAnimatorController("Villager", new AnimationClip("wait", 1f), new AnimationClip("hold_loop", 1f));

    /// <summary>
    /// This stays unset when BuildRoom is called with withVillager false. Those tests spawn their
    /// villager through SpawnVillager instead.
    /// </summary>
    Animator m_Villager;

    /// <summary>A village room: ground, the player, the stage camera and, when asked, a villager.</summary>
    void BuildRoom(bool withVillager)
    {
        var root = GameScenes.NewRoot("Root");
        root.AddComponent<Stage>().stageParamArrays = new NORROVIO.BehaviourTree.BT_ParamArray[0];
        GameScenes.NewWall(root, "Ground", new Vector2(0f, -0.5f), new Vector2(20f, 1f));
        GameScenes.BuildPlayer(root, Vector3.zero);
        GameScenes.BuildStageCamera(root, Vector3.zero);
        // Rooms without a villager stop here and have no "enemy" child.
        if (!withVillager) return;
        // The villager sits at root/enemy/Villager and starts with the plain two-clip controller.
        m_Villager = GameScenes.Child(GameScenes.Child(root, "enemy"), "Villager").AddComponent<Animator>();
        m_Villager.runtimeAnimatorController = VillagerController();
    }

    /// <summary>
    /// Starts the game as the start program does, with the given room as its first scene
    /// ("Village1" is in the Village scene group, "Farm1" in none).
    /// </summary>
    void StartGame(string room = "Village1", bool withVillager = true)
    {
        // The room's builder is the same whatever its name. Only the name changes which scene
        // group it falls in: Village1 is in the Village group, Farm1 in none.
        GameScenes.RegisterAll();
        SceneManager.RegisterScene("Resident", BuildResident);
        SceneManager.RegisterScene(room, () => BuildRoom(withVillager));
        SceneManager.LoadScene("Resident");
        // The room loads additively so the Resident managers stay loaded. The wait allows up to
        // 1200 frames for isStateGame and fails the test otherwise.
        SceneManager.LoadScene(room, LoadSceneMode.Additive);
        Assert.True(EngineHost.RunUntil(() => UnityEngine.Object.FindObjectOfType<RootSequence>()?.isStateGame == true, 1200));
    }

    void SaveCostume(CostumeType costume)
    {
        GameScenes.RegisterAll();
        SceneManager.RegisterScene("Resident", BuildResident);
        SceneManager.LoadScene("Resident");
        // Two frames run before DataManager is read.
        EngineHost.RunFrames(2);
        Manager<DataManager>().saveData.SetCostumeType(costume);
        Manager<DataManager>().Save();
        // Reset and Resources.Clear wipe the engine state. The next StartGame builds everything
        // fresh, and only the saved costume is expected to carry over.
        EngineHost.Reset();
        Resources.Clear();
    }

    Animator SpawnVillager()
    {
        // The villager is created outside any scene load, so only CheckAllAnimatorFromCache can
        // change its controller. The spawn test shows that the clips it can draw on depend on the
        // current room's scene group.
        var spawned = new GameObject("Villager(Clone)").AddComponent<Animator>();
        spawned.runtimeAnimatorController = VillagerController();
        Manager<CostumeManager>().CheckAllAnimatorFromCache(spawned.gameObject);
        return spawned;
    }

    /// <summary>Runs a game coroutine on a manager, frame by frame, to its end.</summary>
    static void Run(MonoBehaviour host, IEnumerator routine)
    {
        bool done = false;
        // The outer coroutine yields on the inner one, so done becomes true only after the game
        // routine has finished.
        IEnumerator RunToEnd() { yield return host.StartCoroutine(routine); done = true; }
        host.StartCoroutine(RunToEnd());
        // The routine must finish within 300 frames.
        Assert.True(EngineHost.RunUntil(() => done, 300));
    }

    [Fact]
    public void SavedCostumeIsAppliedToPlayerEnemiesAndPortraitAtTheNextStart()
    {
        // The costume is saved in a run that is reset before the start. This proves the choice
        // comes back from the save and not from state left in memory.
        SaveCostume(CostumeType.Cos1);

        StartGame();

        var player = GameObject.FindGameObjectWithTag("Player").GetComponent<Animator>();
        Assert.Equal("animation_player_cos1", player.runtimeAnimatorController.name);
        var villagerClips = m_Villager.runtimeAnimatorController.animationClips;
        // With Cos1, the villager's plain controller is swapped for an override controller. Only
        // "hold_loop" is replaced and "wait" keeps its name.
        Assert.IsType<AnimatorOverrideController>(m_Villager.runtimeAnimatorController);
        Assert.Equal(new[] { "wait", "villager_hold_loop_cos1" }, villagerClips.Select(c => c.name));
        // The replacement clip is 1.5 s long, against the 1 s default it replaces, so it must come
        // from the bundle.
        Assert.Equal(1.5f, villagerClips[1].length);
        var portrait = Manager<UIManager>().UiLabine;
        Assert.Equal("ui_stand_labiane_cos1", portrait.mainAnimator.runtimeAnimatorController.name);
        // Both portrait animators, the stand and the blink, take their Cos1 controllers.
        Assert.Equal("ui_stand_blink_cos1", portrait.uiBlink.animator.runtimeAnimatorController.name);
    }

    [Fact]
    public void Cos1PlayerControllerSwingsTheHammerAsLongAsTheDefault()
    {
        SaveCostume(CostumeType.Cos1);
        StartGame();
        var player = GameObject.FindGameObjectWithTag("Player");
        var hammer = player.GetComponent<HammerAction>();
        Tap(KeyCode.X);
        Assert.True(hammer.isAttacking);
        // The 30-frame limit checks that the Cos1 controller keeps the default attack length.
        Assert.True(EngineHost.RunUntil(() => !hammer.isAttacking, 30));   // 0.45 s, as without the costume
        var controller = (AnimatorOverrideController)player.GetComponent<Animator>().runtimeAnimatorController;
        // The override controller's indexer maps the default clip name "labiane_attack1" to its
        // Cos1 replacement.
        Assert.Equal("labiane_attack1_cos1", controller["labiane_attack1"].name);
    }

    [Fact]
    public void EnemySpawnedLaterTakesOnlyTheClipsPreloadedForTheScenesGroup()
    {
        SaveCostume(CostumeType.Cos1);
        StartGame("Village1", withVillager: false);
        // Village1 is in the Village group, so the clip preloaded for that group replaces
        // hold_loop on the spawned villager.
        Assert.Equal("villager_hold_loop_cos1", SpawnVillager().runtimeAnimatorController.animationClips[1].name);

        EngineHost.Reset();
        // No new save is made before this start, so Cos1 is still the saved costume. Farm1 belongs
        // to no group, so nothing was preloaded and the spawned villager keeps "hold_loop".
        StartGame("Farm1", withVillager: false);
        Assert.Equal("hold_loop", SpawnVillager().runtimeAnimatorController.animationClips[1].name);
    }

    [Fact]
    public void DefaultCostumeKeepsTheDefaultControllers()
    {
        // No costume has been saved, so StartGame runs with the default costume.
        StartGame();

        Assert.Same(m_DefaultPlayer, GameObject.FindGameObjectWithTag("Player").GetComponent<Animator>().runtimeAnimatorController);
        // The villager keeps its own plain controller rather than being given an override.
        Assert.Equal("Villager", m_Villager.runtimeAnimatorController.name);
        Assert.IsNotType<AnimatorOverrideController>(m_Villager.runtimeAnimatorController);
        Assert.Same(m_DefaultStand, Manager<UIManager>().UiLabine.mainAnimator.runtimeAnimatorController);
    }

    [Fact]
    public void ShippedManifestAndBundlesDecryptWithTheRegisteredKey()
    {
        StartGame();
        var bundles = Manager<AssetBundleManager>();

        // The manifest must list exactly five bundles. Name2DataName turns a stage name into its
        // encrypted bundle name, compared here without regard to case.
        var manifest = AssetBundleLoader.LoadManifest();
        Assert.Equal(5, manifest.GetAllAssetBundles().Length);
        Assert.Contains(StageDict.Name2DataName("Forest2_2"), manifest.GetAllAssetBundles(), StringComparer.OrdinalIgnoreCase);

        // Loading by natural name and loading by encrypted name (below) both have to decrypt with
        // the key the start program registers.
        var stand = bundles.LoadAssetBundleByNaturalName(StandCos1Bundle);
        Assert.Equal("ui_stand_labiane_cos1",
            stand.LoadAsset<AnimatorOverrideController>("Assets/Animation/UICos1/UI_Labine/ui_stand_labiane_cos1.overrideController").name);
        Assert.NotNull(bundles.LoadAssetBundleByCryptName(StageDict.Name2DataName("Forest2_2")));
    }

    [Fact]
    public void CacheKeepsAUsedBundleAndReleasesItAfterAnUntouchedRelease()
    {
        StartGame();
        var bundles = Manager<AssetBundleManager>();
        var stand = bundles.LoadAssetBundleByNaturalName(StandCos1Bundle);
        // A second load of the same name returns the cached AssetBundle instance.
        Assert.Same(stand, bundles.LoadAssetBundleByNaturalName(StandCos1Bundle));

        bundles.ReleaseUnUseAssetBundle();   // loaded since the last release: kept
        Assert.Same(stand, bundles.LoadAssetBundleByNaturalName(StandCos1Bundle));
        bundles.ReleaseUnUseAssetBundle();   // used since the last release: kept
        Assert.NotEmpty(stand.GetAllAssetNames());
        bundles.ReleaseUnUseAssetBundle();   // untouched since the last release: unloaded

        // After unloading, the old instance lists no assets. The next load then builds a new
        // instance with its assets back.
        Assert.Empty(stand.GetAllAssetNames());
        var reloaded = bundles.LoadAssetBundleByNaturalName(StandCos1Bundle);
        Assert.NotSame(stand, reloaded);
        Assert.NotEmpty(reloaded.GetAllAssetNames());
    }

    [Fact]
    public void MissingBundleGivesNullAndTheSceneStillLoads()
    {
        StartGame();
        var bundles = Manager<AssetBundleManager>();
        // Both the synchronous load and the async load report a missing bundle with null instead
        // of throwing.
        Assert.Null(bundles.LoadAssetBundleByNaturalName("NoSuchStage"));

        bool called = false;
        AssetBundle fromAsync = null;
        // The callback must still be called, with null, once the async load finishes.
        Run(bundles, bundles.LoadAssetBundleByCryptNameAsync(StageDict.Name2DataName("NoSuchStage"), b => { called = true; fromAsync = b; }));
        Assert.True(called);
        Assert.Null(fromAsync);

        SceneManager.RegisterScene("NoBundleRoom", () => new GameObject("RoomObject"));
        // A scene with no bundle behind it still loads through SequenceManager's loader.
        Run(bundles, Manager<SequenceManager>().SceneLoader.LoadSceneAsync("NoBundleRoom"));
        Assert.NotNull(GameObject.Find("RoomObject"));
    }
}
