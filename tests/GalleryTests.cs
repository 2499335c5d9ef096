/*
 * Starts the program with the resident scene and then a gallery. The gallery's data gates three
 * stages and three stand sprites behind save flags, and Farm is marked cleared before the gallery
 * loads. The tests drive the stage, enemy and take menus with key taps. The chosen take loads
 * "GalleryCook", whose GalleryScene runs the take's steps in order: hide an effect, move the cook,
 * play, wait for an event, flash, voice, set a bool, move the camera, swap the dead sprite. Played
 * clip names are recorded through AudioSource.Played.
 */
using System.Collections.Generic;
using System.Linq;
using GalleryDB;
using Menu;
using NORROVIO.AnimationSupport.Function;
using NORROVIO.Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The gallery started as the first scene after the start program's resident scene: its
/// menus list what the save's flags unlocked, and a chosen take loads its scene and plays.
/// </summary>
public class GalleryTests : EngineTest
{
    /// <summary>
    /// The sprites are kept as fields, so the checks can use Assert.Same on the very objects.
    /// </summary>
    readonly Sprite m_StandDefault = new Sprite { name = "stand_default" };
    readonly Sprite m_StandFarm = new Sprite { name = "stand_farm" };
    readonly Sprite m_DeadSprite = new Sprite { name = "dead_cook" };
    readonly AudioClip m_EatVoice = GameScenes.Clip("voice_dead");
    readonly AudioClip m_DamageVoice = GameScenes.Clip("voice_damage");

    SelectMenu m_StageMenu, m_EnemyMenu, m_TakeMenu;
    GalleryScene m_CookScene;
    Animator m_Cook;
    GameObject m_Effect;
    /// <summary>
    /// Names of played clips, in the order they were played.
    /// </summary>
    readonly List<string> m_Played = new List<string>();

    public GalleryTests() => AudioSource.Played += OnPlayed;
    /// <summary>
    /// The handler is removed from the static event before disposal, so later tests do not feed
    /// clips into this instance.
    /// </summary>
    public override void Dispose() { AudioSource.Played -= OnPlayed; base.Dispose(); }
    void OnPlayed(AudioSource source, AudioClip clip) => m_Played.Add(clip.name);

    /// <summary>
    /// Every take starts in the GalleryCook scene, which BuildCookScene builds.
    /// </summary>
    static OneData Take(string take) => new OneData { m_TakeName = take, m_StartSceneName = "GalleryCook" };

    GalleryData NewGalleryData()
    {
        var data = ScriptableObject.CreateInstance<GalleryData>();
        // With only ClearFarm set, the Underground stand stays locked, so only default and farm
        // can be cycled.
        data.m_StandSpriteDataArray = new[]
        {
            new StandSpriteData { m_Sprite = m_StandDefault, m_FlagID = FlagID.None },
            new StandSpriteData { m_Sprite = m_StandFarm, m_FlagID = FlagID.ClearFarm },
            new StandSpriteData { m_Sprite = new Sprite { name = "stand_locked" }, m_FlagID = FlagID.ClearUnderGround },
        };
        data.m_DamagedVoiceClipArray = new[] { m_DamageVoice };
        // With only Farm cleared, the stage menu should list Village and Farm but not Underground.
        data.m_StageArray = new[]
        {
            new OneStage { m_StageName = "Village", m_FlagID = FlagID.None, m_EnemyArray = new[]
                { new OneEnemy { m_Name = "Cook", m_DataArray = new[] { Take("CookEat"), Take("CookHold") } } } },
            new OneStage { m_StageName = "Farm", m_FlagID = FlagID.ClearFarm, m_EnemyArray = new[]
                { new OneEnemy { m_Name = "Pig", m_DataArray = new[] { Take("PigEat") } } } },
            new OneStage { m_StageName = "Underground", m_FlagID = FlagID.ClearUnderGround, m_EnemyArray = new[]
                { new OneEnemy { m_Name = "Slug", m_DataArray = new[] { Take("SlugEat") } } } },
        };
        return data;
    }

    static SelectMenu NewMenu(GameObject parent, string name, bool nestEnd)
    {
        var go = GameScenes.Child(parent, name);
        var menu = go.AddComponent<SelectMenu>();
        menu.m_IsNestEnd = nestEnd;
        menu.m_Animator = go.AddComponent<Animator>();
        // The menu's in and out clips are 0.25 s each, and Press waits 60 frames after each tap.
        menu.m_Animator.runtimeAnimatorController = new RuntimeAnimatorController("menu", new AnimationClip("in", 0.25f), new AnimationClip("out", 0.25f));
        menu.m_LayoutGroup = GameScenes.Child(go, "Layout").AddComponent<VerticalLayoutGroup>();
        // This item is the template the menu copies for each entry.
        var item = GameScenes.Child(menu.m_LayoutGroup.gameObject, "Item").AddComponent<MenuItem>();
        item.m_Image = item.gameObject.AddComponent<Image>();
        item.m_CursorAnimator = item.gameObject.AddComponent<Animator>();
        menu.m_MenuItemBase = item;
        return menu;
    }

    void BuildGallery()
    {
        var root = GameScenes.NewRoot("Root");
        var gallery = root.AddComponent<Gallery>();
        gallery.m_GalleryData = NewGalleryData();
        gallery.m_Labian = GameScenes.Child(root, "Labian");
        gallery.m_GuideAnimator = GameScenes.Child(root, "Guide").AddComponent<Animator>();
        gallery.m_StageSelect = m_StageMenu = NewMenu(root, "StageSelect", false);
        gallery.m_EnemySelect = m_EnemyMenu = NewMenu(root, "EnemySelect", false);
        // Only the take menu ends the nesting.
        gallery.m_AnimSelect = m_TakeMenu = NewMenu(root, "AnimSelect", true);
        gallery.m_MaxZoomScale = 3;
        gallery.m_MoveSpeed = 5f;
        var transition = GameScenes.Child(root, "Transition");
        gallery.m_Transition = transition.AddComponent<Animator>();
        gallery.m_TransitionRawImage = transition.AddComponent<RawImage>();
        gallery.m_TransitionRawImage.texture = new RenderTexture(1064, 552, 0);
        gallery.m_ModeSE = GameScenes.Clip("se_config_test");
        gallery.m_ClipArea = GameScenes.Child(root, "ClipArea").AddComponent<ClipArea>();
        gallery.m_ClipArea.width = 60f;
        gallery.m_ClipArea.height = 40f;
        var camera = GameScenes.Child(root, "NormalCamera", "MainCamera");
        camera.transform.position = new Vector3(0f, 0f, -10f);
        camera.AddComponent<Camera>().orthographicSize = StaticValue.worldHeight / 2f;
        camera.AddComponent<DelegatableControl>();
        camera.AddComponent<CameraTransform>();
    }

    /// <summary>A take's scene: the cook with its animation events, and the takes.</summary>
    void BuildCookScene()
    {
        var root = GameScenes.NewRoot("Root");
        m_CookScene = root.AddComponent<GalleryScene>();
        // The stage camera starts at (1, 2), away from the camera point at (7, 3), so the move
        // step can be checked.
        GameScenes.BuildStageCamera(root, new Vector3(1f, 2f, 0f));
        var cook = GameScenes.Child(root, "Cook");
        m_Cook = cook.AddComponent<Animator>();
        // "eat" lasts 0.5 s, which the timing of the attack events in the first test depends on.
        m_Cook.runtimeAnimatorController = new RuntimeAnimatorController("Cook", new AnimationClip("eat", 0.5f), new AnimationClip("hold", 1f));
        cook.AddComponent<VariousAnimEvent>();
        cook.AddComponent<GalleryDummy.GalleryDummyCook>();
        GameScenes.Child(cook, "Damage").AddComponent<DamageSender>();
        GameScenes.Child(cook, "DeadSprite").AddComponent<DeadSpriteChanger>();
        m_Effect = GameScenes.Child(root, "Effect");
        var cameraPoint = GameScenes.Child(root, "CameraPoint");
        cameraPoint.transform.position = new Vector3(7f, 3f, 0f);
        // CookHold has no steps, and CookEat's steps run in the order listed.
        m_CookScene.m_TakeArray = new[]
        {
            new GalleryDB.Take { m_Name = "CookHold", m_TakeDataArray = new TakeData[0] },
            new GalleryDB.Take { m_Name = "CookEat", m_TakeDataArray = new[]
            {
                new TakeData { m_TakeDataType = TakeDataType.SetActive, m_TargetObject = m_Effect, m_IsActive = false },
                new TakeData { m_TakeDataType = TakeDataType.SetPosition, m_Transform = cook.transform, m_SetPosition = new Vector3(3f, 0f, 0f) },
                new TakeData { m_TakeDataType = TakeDataType.PlayAnimation, m_TargetAnimator = m_Cook, m_PlayStateName = "eat", m_IsEndPlayAnim = true },
                new TakeData { m_TakeDataType = TakeDataType.Wait_VariusAnimEvent, m_VariusAnimEvent = cook.GetComponent<VariousAnimEvent>(), m_VAEEventName = "CookAttack_ON" },
                new TakeData { m_TakeDataType = TakeDataType.RedFlash },
                new TakeData { m_TakeDataType = TakeDataType.PlaySound, m_SoundType = SOUND_TYPE.VOICE, m_AudioClip = m_EatVoice },
                new TakeData { m_TakeDataType = TakeDataType.SetAnimationBool, m_AnimParamBoolAnimator = m_Cook, m_AnimParamBoolName = "eaten", m_AnimParamBool = true },
                new TakeData { m_TakeDataType = TakeDataType.SetCameraByTransform, m_Transform = cameraPoint.transform },
                new TakeData { m_TakeDataType = TakeDataType.SetDeadSprite, m_DeadSprite = m_DeadSprite },
            } },
        };
    }

    /// <summary>Starts the program with the gallery as its first scene, Farm cleared in the save.</summary>
    void StartGallery()
    {
        GameScenes.RegisterAll();
        SceneManager.RegisterScene("Gallery", BuildGallery);
        SceneManager.RegisterScene("GalleryCook", BuildCookScene);
        SceneManager.LoadScene("Resident");
        // One step lets the resident scene's managers exist before the save flag is set. The flag
        // is set before the gallery loads, so its menus see Farm as cleared.
        EngineHost.Step();
        Finder.GetManager<DataManager>().saveData.SetFlag(FlagID.ClearFarm, true);
        SceneManager.LoadScene("Gallery", LoadSceneMode.Additive);
        Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<RootSequence>().isStateGame, 1200));
        // Five more frames let the menus fill after the game state is reached.
        EngineHost.RunFrames(5);
    }

    /// <summary>
    /// Inactive items are included, and each item's data is cast to T to read its name.
    /// </summary>
    static string[] Items<T>(SelectMenu menu, System.Func<T, string> name) where T : MenuItemDataBase =>
        menu.GetComponentsInChildren<MenuItem>(true).Select(item => name((T)item.ItemData)).ToArray();

    static void Press(KeyCode key, int framesAfter = 60)
    {
        Tap(key);
        EngineHost.RunFrames(framesAfter);
    }

    UI_Labine Portrait => Finder.GetManager<UIManager>().UiLabine;

    /// <summary>Opens the menus with the decide key down to the cook's first take.</summary>
    void ChooseFirstCookTake()
    {
        Press(KeyCode.X);
        Press(KeyCode.X);
        Press(KeyCode.X);
        // The takes are listed in data order.
        Assert.Equal(new[] { "CookEat", "CookHold" }, Items<OneData>(m_TakeMenu, d => d.m_TakeName));
        // m_Cook stays null until the cook scene has been built, so the null check keeps the wait
        // from throwing.
        Press(KeyCode.X, 0);
        Assert.True(EngineHost.RunUntil(() => m_Cook != null && m_Cook.GetCurrentAnimatorStateInfo(0).IsName("eat"), 600));
    }

    [Fact]
    public void MenusListUnlockedEntriesAndAChosenTakePlaysItsStepsInOrder()
    {
        StartGallery();
        Assert.Equal(new[] { "Village", "Farm" }, Items<OneStage>(m_StageMenu, s => s.m_StageName));

        Press(KeyCode.X);
        Press(KeyCode.X);
        Assert.Equal(new[] { "Cook" }, Items<OneEnemy>(m_EnemyMenu, e => e.m_Name));
        ChooseFirstCookTake();

        // The steps before the animation ran; an attack event while it plays is not yet awaited.
        Assert.False(m_Effect.activeSelf);
        Assert.Equal(new Vector3(3f, 0f, 0f), m_Cook.transform.position);
        // At 0.25 s this event falls inside the 0.5 s "eat" clip, and the checks show that nothing
        // after the wait step has run.
        EngineHost.RunSeconds(0.25f);
        m_Cook.SendMessage("CookAttack_ON", new AnimationEvent());
        EngineHost.RunSeconds(1f);
        Assert.False(Portrait.maskAnimator.GetBool("dead"));
        Assert.DoesNotContain(m_EatVoice.name, m_Played);

        // This event comes 1.25 s after the first, past the clip's end, and the remaining steps
        // then run within two frames.
        m_Cook.SendMessage("CookAttack_ON", new AnimationEvent());
        EngineHost.RunFrames(2);
        Assert.True(Portrait.maskAnimator.GetBool("dead"));
        Assert.Contains(m_EatVoice.name, m_Played);
        Assert.True(m_Cook.GetBool("eaten"));
        // The camera now sits on the camera point at (7, 3).
        Assert.Equal(new Vector2(7f, 3f), GameObject.FindWithTag("MainCamera").GetComponent<CameraTransform>().position);
        Assert.Same(m_DeadSprite, Portrait.deadImage.sprite);
        Assert.True(m_CookScene.isChangedSprite);
    }

    [Fact]
    public void DamageEventsDuringATakePlayTheGalleryDamageVoice()
    {
        StartGallery();
        ChooseFirstCookTake();
        EngineHost.Step();

        // No DamageSender is found among the cook's children once the take runs. Even so, a
        // DamageSender_Send message to the Damage child plays the gallery's damage voice.
        Assert.Null(m_Cook.GetComponentInChildren<DamageSender>());
        m_Cook.transform.Find("Damage").SendMessage("DamageSender_Send", "hit");
        Assert.Contains(m_DamageVoice.name, m_Played);
    }

    [Fact]
    public void StandSpritesCycleThroughTheUnlockedOnes()
    {
        StartGallery();
        // The unlocked stand sprites are default and farm, and the default one shows first.
        Assert.Same(m_StandDefault, Portrait.deadImage.sprite);

        // Down goes to farm and then wraps past the locked Underground sprite back to default. Up
        // steps back to farm.
        Press(KeyCode.DownArrow, 2);
        Assert.Same(m_StandFarm, Portrait.deadImage.sprite);
        Press(KeyCode.DownArrow, 2);
        Assert.Same(m_StandDefault, Portrait.deadImage.sprite);
        Press(KeyCode.UpArrow, 2);
        Assert.Same(m_StandFarm, Portrait.deadImage.sprite);
    }
}
