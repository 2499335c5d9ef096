/*
 * Drives the game's menus with key presses: pause and options, the stage select book and the equip
 * menu. BootToHome reaches Home through the real title screen, while BootInto loads Resident
 * together with a room registered by the test, optionally built up by BuildBook or BuildEquip.
 * Both boots end by caching the sequence, data and options managers in fields, so every test must
 * boot before using them. Persistence is checked by saving, calling Restart and booting again, and
 * SaveFlag uses that same route to prepare a save before the real boot.
 */
using System;
using Manager.Costume;
using Menu;
using NORROVIO.Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Pause and options, the stage select book and the equip menu.</summary>
public class MenuTests : EngineTest
{
    /// <summary>
    /// Set only by RegisterRoom's builder, so after BootToHome, which loads the game's own Home, it
    /// keeps its earlier value.
    /// </summary>
    GameObject m_Player;
    DataManager m_Data;
    SequenceManager m_Sequence;
    /// <summary>
    /// The options panel that Escape shows.
    /// </summary>
    UI_Configuration m_Options;

    // ---------- pause and options ----------

    [Fact]
    public void PauseOpensTheOptionsWhoseChangesAreSavedAndReadBack()
    {
        BootToHome();
        var time = Finder.GetManager<TimeManager>();
        var sound = Finder.GetManager<SoundManager>();

        // While paused, timeScale is 0 and the attack key does nothing; the check near the end of
        // the test shows the same key attacks once play resumes.
        Key(KeyCode.Escape);
        Assert.True(time.isPause);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(m_Options.gameObject.activeSelf);
        var hammer = GameObject.FindGameObjectWithTag("Player").GetComponent<HammerAction>();
        Key(KeyCode.X);
        Assert.False(hammer.isAttacking);

        // Slider changes reach SoundManager's group base volumes within one step.
        m_Options.SliderBGM.value = 0.3f;
        m_Options.SliderSE.value = 0.4f;
        m_Options.SliderVoice.value = 0.5f;
        EngineHost.Step();
        Assert.Equal(0.3f, sound.GroupVolumes[(int)SOUND_TYPE.BGM].BaseVolume);
        Assert.Equal(0.4f, sound.GroupVolumes[(int)SOUND_TYPE.SE].BaseVolume);
        Assert.Equal(0.5f, sound.GroupVolumes[(int)SOUND_TYPE.VOICE].BaseVolume);

        // Pressing a binding button makes it take the next key pressed; here that is A for jump's
        // first slot, and its label then shows it.
        var jump = KeyButton(InputValue.Jump, 0);
        jump.Press();
        Key(KeyCode.A);
        Assert.Equal("A", jump.GetComponentInChildren<Text>().text);

        m_Options.ToggleFullScreen.isOn = true;
        m_Options.LanguageToggleArray[(int)LanguageType.TC].isOn = true;
        // Default size reads off once full screen is on.
        Assert.False(m_Options.ToggleDefaultSize.isOn);

        Key(KeyCode.Escape);
        Assert.False(time.isPause);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(m_Options.gameObject.activeSelf);
        Key(KeyCode.X);
        Assert.True(hammer.isAttacking);

        // After Restart the new boot must read the sound, binding, screen and language settings
        // back from the save.
        Restart();
        BootToHome();
        Assert.Equal(0.3f, Finder.GetManager<SoundManager>().GroupVolumes[(int)SOUND_TYPE.BGM].BaseVolume);
        Assert.Equal(KeyCode.A, Slot(InputValue.Jump, 0).m_KeyCode);
        Assert.Equal(ScreenSizeType.FullScreen, m_Data.ScreenData.ScreenSizeType);
        Assert.Equal(LanguageType.TC, m_Data.GetLanguageType());
    }

    [Fact]
    public void KeyConfigTakesTheNextKeyOrAxisClearingDuplicatesAndResetRestoresDefaults()
    {
        BootToHome();
        Key(KeyCode.Escape);

        // X is attack's default first key, as the reset checks below show, so binding it to
        // shoot's second slot takes it away from attack and leaves KeyCode.None there.
        KeyButton(InputValue.Shoot, 1).Press();
        Key(KeyCode.X);
        Assert.Equal(KeyCode.X, Slot(InputValue.Shoot, 1).m_KeyCode);
        Assert.Equal(KeyCode.None, Slot(InputValue.Attack, 0).m_KeyCode);

        KeyButton(InputValue.Up, 1).Press();
        // One step of a negative value on Axis 3 is bound as Axis_3_N, and the axis is set back to
        // 0 so it does not stay pushed.
        Input.SetAxis("Axis 3", -1f);
        EngineHost.Step();
        Input.SetAxis("Axis 3", 0f);
        Assert.Equal(AxisType.Axis_3_N, Slot(InputValue.Up, 1).m_AxisType);

        // Reset puts back the defaults: X for attack and Keypad1 for shoot's second slot, with the
        // button label following.
        m_Options.ButtonKeyConfig_AllReset.Press();
        Assert.Equal(KeyCode.X, Slot(InputValue.Attack, 0).m_KeyCode);
        Assert.Equal(KeyCode.Keypad1, Slot(InputValue.Shoot, 1).m_KeyCode);
        Assert.Equal("X", KeyButton(InputValue.Attack, 0).GetComponentInChildren<Text>().text);
    }

    [Fact]
    public void BackHomeLeavesTheStageButNotHomeAndQuitEndsTheGame()
    {
        BootInto("Forest1");

        Key(KeyCode.Escape);
        Assert.True(m_Options.ButtonBackHome.interactable);
        // Back Home puts timeScale back to 1 even though it is pressed while paused.
        m_Options.ButtonBackHome.Press();
        Assert.Equal(1f, Time.timeScale);
        Assert.True(RunUntilInGame("Home"));

        Key(KeyCode.Escape);
        // In Home itself the Back Home button can't be pressed; Quit then sets
        // Application.quitRequested within 600 frames.
        Assert.False(m_Options.ButtonBackHome.interactable);
        m_Options.ButtonQuitGame.Press();
        Assert.True(EngineHost.RunUntil(() => Application.quitRequested, 600));
    }

    // ---------- stage select book ----------

    MapStage m_Forest, m_Farm, m_Laboratory;
    GameObject m_Map;

    [Fact]
    public void BookOpensOnAttackAndTheCursorChoosesTheStageToGoTo()
    {
        // Farm1 is registered as a plain room so that choosing it on the map has a scene to load.
        BootInto("Room", BuildBook);
        RegisterRoom("Farm1");
        Assert.False(m_Map.activeSelf);

        Key(KeyCode.X);
        Assert.True(m_Map.activeSelf);
        Assert.True(m_Player.GetComponent<PlayerControler>().delegated);
        // The same 1.2 s as in Choose is waited after opening before any cursor input is given.
        EngineHost.RunSeconds(1.2f);

        Hold(KeyCode.RightArrow, () => m_Farm.nameCanvasGroup.alpha == 1f);
        // Only the stage under the cursor shows its name, so Forest's name has gone to alpha 0.
        Assert.Equal(0f, m_Forest.nameCanvasGroup.alpha);
        Key(KeyCode.X);
        Assert.True(RunUntilInGame("Farm1"));
    }

    [Fact]
    public void ClearedStageOpensItsAreaSelect()
    {
        // With DeepForest cleared, Forest takes the clear colour, white, and Farm, not cleared,
        // takes gray.
        SaveFlag(FlagID.ClearDeepForest);
        BootInto("Room", BuildBook);
        RegisterRoom("Forest2");
        Assert.Equal(Color.white, m_Forest.GetComponent<Image>().color);
        Assert.Equal(Color.gray, m_Farm.GetComponent<Image>().color);

        Key(KeyCode.X);
        EngineHost.RunSeconds(1.2f);
        Hold(KeyCode.LeftArrow, () => m_Forest.nameCanvasGroup.alpha == 1f);
        Key(KeyCode.X);
        // A cleared stage with an area object opens that area select instead of loading a scene.
        Assert.True(m_Forest.areaSelect.gameObject.activeSelf);
        EngineHost.RunSeconds(0.6f);

        // Right moves from Area1 to Area2, and the second entry of m_AreaArray is Forest2, the
        // scene expected to load.
        Key(KeyCode.RightArrow);
        Key(KeyCode.X);
        Assert.True(RunUntilInGame("Forest2"));
    }

    [Fact]
    public void StageIsHiddenUntilItsOpenFlagIsSaved()
    {
        BootInto("Room", BuildBook);
        // Laboratory's open flag is ClearFarm, so a fresh save hides it and a save holding
        // ClearFarm shows it.
        Assert.False(m_Laboratory.gameObject.activeSelf);

        Restart();
        SaveFlag(FlagID.ClearFarm);
        BootInto("Room", BuildBook);
        Assert.True(m_Laboratory.gameObject.activeSelf);
    }

    void BuildBook(GameObject root)
    {
        var book = GameScenes.Child(root, "StageSelectBook").AddComponent<StageSelectBook>();
        book.gameObject.AddComponent<SpriteRenderer>();
        var area = book.gameObject.AddComponent<BoxCollider2D>();
        area.size = new Vector2(2, 2);
        area.isTrigger = true;
        book.m_ClearColor = Color.white;
        book.m_NoClearColor = Color.gray;
        book.m_MentionRoot = GameScenes.Child(book.gameObject, "Mention");
        book.m_MentionFarm = GameScenes.Child(book.gameObject, "MentionFarm");
        book.m_MentionLaboratory = GameScenes.Child(book.gameObject, "MentionLaboratory");
        book.m_MentionGallery = GameScenes.Child(book.gameObject, "MentionGallery");

        m_Map = GameScenes.Child(root, "MapSelect");
        // The map sits 5 units up; the stage positions are local to stage_list beneath it.
        m_Map.transform.position = new Vector3(0, 5, 0);
        m_Map.AddComponent<Animator>();
        var cursor = GameScenes.Child(m_Map, "map_cursor");
        // In Unity 2D, trigger contacts need a Rigidbody2D on at least one side; the stages carry
        // none, so the kinematic body on the cursor provides it.
        cursor.AddComponent<Rigidbody2D>().isKinematic = true;
        var cursorCollider = cursor.AddComponent<BoxCollider2D>();
        cursorCollider.size = new Vector2(0.2f, 0.2f);
        cursorCollider.isTrigger = true;
        cursor.AddComponent<StageSelectCursor>();

        var forestAreas = GameScenes.Child(m_Map, "ForestAreas");
        forestAreas.AddComponent<Animator>();
        forestAreas.AddComponent<AreaSelect>().m_AreaArray = new[] { "Forest1", "Forest2" };
        var points = GameScenes.Child(forestAreas, "AreaPointList");
        var thumbnails = GameScenes.Child(forestAreas, "ThumbnailGroup");
        // For i = 1 and 2 this gives the points Area1 at (1, -2) and Area2 at (2, -2), each with a
        // thumbnail named after it.
        for (int i = 1; i <= 2; i++)
        {
            GameScenes.Child(points, "Area" + i).transform.localPosition = new Vector3(i, -2, 0);
            GameScenes.Child(thumbnails, "Area" + i + "Thumbnail").AddComponent<CanvasGroup>();
        }
        // Kept inactive until a cleared Forest is chosen.
        forestAreas.SetActive(false);

        var list = GameScenes.Child(m_Map, "stage_list");
        // Forest and Farm have no open flag, so they show from the start; Laboratory opens with
        // ClearFarm.
        m_Forest = NewMapStage(list, "Forest1", new Vector3(-3, 0, 0), FlagID.ClearDeepForest, FlagID.None, forestAreas);
        m_Farm = NewMapStage(list, "Farm1", new Vector3(3, 0, 0), FlagID.ClearFarm, FlagID.None, null);
        m_Laboratory = NewMapStage(list, "Laboratory1", new Vector3(0, 3, 0), FlagID.ClearLaboratory, FlagID.ClearFarm, null);
    }

    static MapStage NewMapStage(GameObject list, string scene, Vector3 position, FlagID clear, FlagID open, GameObject areas)
    {
        var go = GameScenes.Child(list, scene);
        go.transform.localPosition = position;
        go.AddComponent<Image>();
        var collider = go.AddComponent<BoxCollider2D>();
        collider.isTrigger = true;
        var stage = go.AddComponent<MapStage>();
        stage.StageName = scene;
        stage.m_ClearFlag = clear;
        stage.m_OpenFlag = open;
        stage.m_AreaObject = areas;
        // The alpha of this CanvasGroup is what the book tests read to find the stage under the
        // cursor.
        stage.nameCanvasGroup = GameScenes.Child(go, "Name").AddComponent<CanvasGroup>();
        return stage;
    }

    // ---------- equip menu ----------

    EquipEvent m_Equip;

    [Fact]
    public void EquipMenuChangesSwordArrowsAndCostumeAndSavesOnLeaving()
    {
        // ClearFinalBoss is saved first so that the arrow and costume menus are open; the next
        // test shows them locked without it.
        SaveFlag(FlagID.ClearFinalBoss);
        BootInto("Room", BuildEquip);
        var menu = m_Equip.m_EquipMenuRoot;
        // The equip event stands at x 1.5 and the player at 0, so she walks right until the guide
        // shows.
        Hold(KeyCode.RightArrow, () => m_Equip.m_GuideText.enabled);

        Key(KeyCode.X);
        Assert.True(m_Player.GetComponent<PlayerControler>().delegated);
        EngineHost.RunSeconds(1.2f);
        Choose(m_Equip.m_SwordMenuRoot, 1);
        Assert.True(m_Data.IsEasyMode);
        // Choosing the second sword turns on easy mode and switches the hammer to an animator
        // whose name starts with hammer_easy.
        Assert.StartsWith("hammer_easy", m_Player.GetComponent<HammerAction>().hammerAnimator.name);

        Key(KeyCode.DownArrow);
        Choose(m_Equip.m_ArrowMenuRoot, 1);
        Assert.True(m_Data.IsInfinityArrow);

        Key(KeyCode.DownArrow);
        Choose(m_Equip.m_CostumeMenuRoot, 1);
        // After the costume change, the equip menu's cursor comes back, and up to 1200 frames are
        // allowed for it.
        Assert.True(EngineHost.RunUntil(() => menu.m_IsShowCursor.Value, 1200));
        Assert.Equal(CostumeType.Cos1, m_Data.saveData.CostumeType);

        // Z leaves the menu and gives the player back her control; the restart below shows the
        // choices were saved on leaving.
        Key(KeyCode.Z);
        Assert.True(EngineHost.RunUntil(() => !m_Player.GetComponent<PlayerControler>().delegated, 300));
        Assert.False(menu.IsExection);

        Restart();
        BootInto("Room");
        Assert.True(m_Data.IsEasyMode);
        Assert.True(m_Data.IsInfinityArrow);
        Assert.Equal(CostumeType.Cos1, m_Data.saveData.CostumeType);
    }

    [Fact]
    public void ArrowsAndCostumeAreLockedUntilTheFinalBossIsCleared()
    {
        BootInto("Room", BuildEquip);
        Hold(KeyCode.RightArrow, () => m_Equip.m_GuideText.enabled);
        Key(KeyCode.X);
        EngineHost.RunSeconds(1.2f);
        // Without the flag, the equip item at index 2 is disabled.
        Assert.True(m_Equip.m_EquipMenuArray[2].m_IsDisabled.Value);

        Key(KeyCode.DownArrow);
        Key(KeyCode.X);
        EngineHost.RunSeconds(1.2f);
        // Down and X there open no arrow menu, and infinite arrows stay off.
        Assert.False(m_Equip.m_ArrowMenuRoot.IsExection);
        Assert.False(m_Data.IsInfinityArrow);
    }

    /// <summary>Opens the sub-menu under the cursor and decides its item at index.</summary>
    static void Choose(SelectMenu subMenu, int index)
    {
        // The sub-menu is opened and then gets 1.2 s to come in before the cursor moves index
        // times and the item is decided.
        Key(KeyCode.X);
        Assert.True(subMenu.IsExection);
        EngineHost.RunSeconds(1.2f);
        for (int i = 0; i < index; i++) Key(KeyCode.DownArrow);
        Key(KeyCode.X);
    }

    void BuildEquip(GameObject root)
    {
        var go = GameScenes.Child(root, "EquipEvent");
        go.transform.position = new Vector3(1.5f, 0, 0);
        m_Equip = go.AddComponent<EquipEvent>();
        var area = GameScenes.Child(go, "GuideArea").AddComponent<BoxCollider2D>();
        area.size = new Vector2(0.5f, 2);
        area.isTrigger = true;
        m_Equip.m_DispButtonGuide = area;
        m_Equip.m_GuideText = GameScenes.Child(go, "Guide").AddComponent<SpriteRenderer>();
        m_Equip.m_Mention = GameScenes.Child(go, "Mention");
        m_Equip.m_EquipParent = GameScenes.Child(go, "Equip");
        m_Equip.m_Animator = GameScenes.Child(go, "Stand").AddComponent<Animator>();
        m_Equip.m_ChangeEquipSE = GameScenes.Clip("se_equip");
        m_Equip.m_EquipMenuRoot = NewMenu(go, "EquipMenu");
        m_Equip.m_SwordMenuRoot = NewMenu(go, "SwordMenu");
        m_Equip.m_ArrowMenuRoot = NewMenu(go, "ArrowMenu");
        m_Equip.m_CostumeMenuRoot = NewMenu(go, "CostumeMenu");
        // One item for each enum value; costumes offer only Default and Cos1, so index 1 is Cos1.
        m_Equip.m_EquipMenuArray = Array.ConvertAll(Values<EquipEvent.EquipTarget>(), t => new EquipEvent.EquipItem { m_Target = t });
        m_Equip.m_SwordMenuArray = Array.ConvertAll(Values<EquipEvent.SwordTarget>(), t => new EquipEvent.SwordItem { m_Target = t });
        m_Equip.m_ArrowMenuArray = Array.ConvertAll(Values<EquipEvent.ArrowTarget>(), t => new EquipEvent.ArrowItem { m_Target = t });
        m_Equip.m_CostumeMenuArray = Array.ConvertAll(new[] { CostumeType.Default, CostumeType.Cos1 }, t => new EquipEvent.CostumeItem { m_Target = t });
    }

    static T[] Values<T>()
    {
        // Enum.GetValues returns an array of the enum's own type, so the cast holds.
        return (T[])Enum.GetValues(typeof(T));
    }

    static SelectMenu NewMenu(GameObject parent, string name)
    {
        var go = GameScenes.Child(parent, name);
        var menu = go.AddComponent<SelectMenu>();
        menu.m_Animator = go.AddComponent<Animator>();
        menu.m_LayoutGroup = go.AddComponent<VerticalLayoutGroup>();
        var item = GameScenes.Child(go, "Item").AddComponent<MenuItem>();
        item.m_CursorAnimator = GameScenes.Child(item.gameObject, "Cursor").AddComponent<Animator>();
        item.m_Image = item.gameObject.AddComponent<Image>();
        item.m_Text = GameScenes.Child(item.gameObject, "Text").AddComponent<Text>();
        item.m_Mention = GameScenes.Child(item.gameObject, "Mention").AddComponent<Image>();
        // The single item built above is the menu's m_MenuItemBase.
        menu.m_MenuItemBase = item;
        menu.m_ClipInSE = GameScenes.Clip("se_menu_in");
        menu.m_ClipOutSE = GameScenes.Clip("se_menu_out");
        menu.m_ClipSelectSE = GameScenes.Clip("se_menu_select");
        menu.m_ClipDisableSE = GameScenes.Clip("se_menu_disable");
        return menu;
    }

    // ---------- helpers ----------

    /// <summary>Presses a key for a frame and lets it up for a frame.</summary>
    static void Key(KeyCode key)
    {
        Tap(key);
        EngineHost.Step();
    }

    static void Hold(KeyCode key, Func<bool> until)
    {
        // The key is held until the condition is met, up to 600 frames, then released with one
        // more step so the next press starts from a key that is up.
        Input.SetKey(key, true);
        Assert.True(EngineHost.RunUntil(until, 600));
        Input.SetKey(key, false);
        EngineHost.Step();
    }

    Button KeyButton(InputValue value, int index)
    {
        // Indexed first by the InputValue's number, then by the slot index.
        return m_Options.m_ArrayButtonSetting[(int)value].m_ButtonArray[index];
    }

    SaveData.OneInput Slot(InputValue value, int index)
    {
        return m_Data.saveData.inputDatasArray[(int)value].m_OneInputArray[index];
    }

    /// <summary>A fresh start of the program on the same data folder.</summary>
    static void Restart()
    {
        // Clearing input as well keeps a held key from carrying over into the next boot.
        EngineHost.Reset();
        Input.ClearAll();
    }

    /// <summary>A save in which the flag is set, as an earlier play would leave it.</summary>
    void SaveFlag(FlagID flag)
    {
        // Boots into a plain room only to get a DataManager, then saves the flag there and resets,
        // so the next boot reads it back.
        BootInto("Room");
        m_Data.saveData.SetFlag(flag, true);
        m_Data.Save();
        Restart();
    }

    bool InGame(string scene)
    {
        // All three must hold at once: the scene name, the game state, and the time manager's
        // setup.
        return m_Sequence.GetCurrentSceneName() == scene && m_Sequence.isStateGame && Finder.GetManager<TimeManager>().setupOk;
    }

    bool RunUntilInGame(string scene)
    {
        return EngineHost.RunUntil(() => InGame(scene), 3000);
    }

    void FindManagers()
    {
        m_Sequence = Finder.GetManager<SequenceManager>();
        m_Data = Finder.GetManager<DataManager>();
        m_Options = Finder.GetManager<UIManager>().UIConfiguration;
    }

    /// <summary>Starts the program and presses keys through the title until Home plays.</summary>
    void BootToHome()
    {
        GameScenes.RegisterAll();
        GameScenes.Boot();
        // m_Sequence is assigned inside the condition so that InGame below can use it.
        EngineHost.RunUntil(() => (m_Sequence = Finder.GetManager<SequenceManager>()) != null, 100);
        // At most 40 presses of Return, each followed by 0.5 s, so about 20 s of game time,
        // stopping as soon as Home is in game.
        for (int i = 0; i < 40 && !InGame("Home"); i++)
        {
            Key(KeyCode.Return);
            EngineHost.RunSeconds(0.5f);
        }
        // Only the scene name is asserted, so a run that reaches Home without reaching the in-game
        // state still passes here.
        Assert.Equal("Home", m_Sequence.GetCurrentSceneName());
        FindManagers();
    }

    /// <summary>Starts the program's resident scene straight into a room of its own.</summary>
    void BootInto(string scene, Action<GameObject> build = null)
    {
        GameScenes.RegisterAll();
        RegisterRoom(scene, build);
        SceneManager.LoadScene("Resident");
        SceneManager.LoadScene(scene, LoadSceneMode.Additive);
        // m_Sequence is assigned in the condition here as well, because RunUntilInGame reads it.
        EngineHost.RunUntil(() => (m_Sequence = Finder.GetManager<SequenceManager>()) != null, 100);
        Assert.True(RunUntilInGame(scene));
        FindManagers();
    }

    /// <summary>A floor with the player standing at x = 0, and what build adds.</summary>
    void RegisterRoom(string scene, Action<GameObject> build = null)
    {
        // The builder runs when the scene loads and sets m_Player; build then adds its objects to
        // the same root.
        SceneManager.RegisterScene(scene, () =>
        {
            var root = GameScenes.NewRoot("Root");
            var stage = root.AddComponent<Stage>();
            stage.noWaitGround = true;
            stage.stageParamArrays = new NORROVIO.BehaviourTree.BT_ParamArray[0];
            GameScenes.NewWall(root, "Ground", new Vector2(0, -0.5f), new Vector2(20f, 1f));
            GameScenes.BuildStageCamera(root, Vector3.zero);
            m_Player = GameScenes.BuildPlayer(root, Vector3.zero);
            if (build != null) build(root);
        });
    }
}
