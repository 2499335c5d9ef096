/*
 * Drives the game from a cold start and checks the rules that start rests on. Each test boots the
 * game through GameScenes and advances time with EngineHost. Restart starts the program again on
 * the same data folder, so saved values can be read back. The helpers StartToTitle, StartToHome
 * and RunUntilInGame wait for SequenceManager to report a scene and the game state. m_Loaded
 * records each scene the engine reports as loaded. The manager properties look their target up
 * again on every access.
 */
using System.Collections.Generic;
using System.IO;
using NORROVIO.Common;
using NORROVIO.Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The start of the game as the program runs it (resident scene → Init → Title → guide → Home)
/// and the rules the flow rests on: scene changes and positions, the save file, sound volumes,
/// the key config and the fades.
/// </summary>
public class BootTests : EngineTest
{
    /// <summary>
    /// Names of each scene reported through SceneManager.sceneLoaded during this test, in load
    /// order. The first test compares the first five entries with the expected boot chain.
    /// </summary>
    readonly List<string> m_Loaded = new List<string>();

    public BootTests()
    {
        // xUnit creates a new instance for each test, so each test gets its own empty list and
        // subscribes before anything boots.
        SceneManager.sceneLoaded += OnLoaded;
    }

    public override void Dispose()
    {
        // sceneLoaded is a static event, so the handler is removed before base cleanup; otherwise
        // this instance would keep collecting names after its test.
        SceneManager.sceneLoaded -= OnLoaded;
        base.Dispose();
    }

    void OnLoaded(Scene scene, LoadSceneMode mode) => m_Loaded.Add(scene.name);

    /// <summary>
    /// These properties are expression-bodied, so each access looks the manager up again; after
    /// Restart they reach the new instances rather than ones from the previous start.
    /// </summary>
    static SequenceManager Sequence => Finder.GetManager<SequenceManager>();
    static DataManager Data => Finder.GetManager<DataManager>();
    static GameObject Player => GameObject.FindGameObjectWithTag("Player");

    // ---------- boot, title, guide, home ----------

    [Fact]
    public void FirstStart_TitleTakesAKeyAfterItsWait_TheGuideAnother_ThenHomeIsSaved()
    {
        // A tap right at the title: per the assertion below, a key this early is ignored and the
        // title image keeps full alpha.
        var title = StartToTitle();
        Tap(KeyCode.Z);
        EngineHost.RunSeconds(1.2f);
        Assert.Equal(1f, title.titleImage.color.a);   // too early: the title ignores the key

        // The second tap comes after the wait; three seconds later the title image has faded out
        // but the scene is still Title, so the guide is showing.
        Tap(KeyCode.Z);
        EngineHost.RunSeconds(3f);
        Assert.True(title.titleImage.color.a <= 0f);   // the guide shows and waits for a key
        Assert.Equal("Title", Sequence.GetCurrentSceneName());

        // The third tap leaves the guide; RunUntilInGame gives Home 5 s, i.e. 300 frames.
        // Transition is expected in the load list between Init and Title.
        Tap(KeyCode.Z);
        Assert.True(RunUntilInGame("Home", 5f));
        Assert.Equal(new[] { "Resident", "Init", "Transition", "Title", "Home" }, m_Loaded.GetRange(0, 5));
        Assert.Equal(-3.2f, Player.transform.position.x, 3);
        Assert.True(Finder.GetManager<UIManager>().UiMain.GetComponent<Canvas>().enabled);

        // Reaching Home writes the save: the file must hold the ReadEndGuide flag under the
        // "flag-" prefix, and a second file, savedata2, must exist beside it.
        string saved = File.ReadAllText(Path.Combine(dataFolder, "SaveData", "savedata"));
        Assert.Contains("flag-" + FlagID.ReadEndGuide, saved);
        Assert.True(File.Exists(Path.Combine(dataFolder, "SaveData", "savedata2")));
    }

    [Fact]
    public void SecondStart_ReadsTheGuideFlagBack_AndOneKeyLeadsHome()
    {
        // A full first run writes the guide flag; the fresh start then reads it.
        StartToHome();
        Restart();

        var title = StartToTitle();
        // The flag is already read back before any key is pressed, which is what lets the title
        // skip the guide below.
        Assert.True(Data.saveData.IsFlag(FlagID.ReadEndGuide));
        EngineHost.RunSeconds(1.2f);
        Tap(KeyCode.Z);
        EngineHost.RunSeconds(1f);
        // One second after the key the title image still has full alpha, where the first start had
        // faded it for the guide; Home must follow within 2 s (120 frames).
        Assert.Equal(1f, title.titleImage.color.a);   // no guide
        Assert.True(RunUntilInGame("Home", 2f));
    }

    // ---------- rules of the flow ----------

    [Fact]
    public void ChangeScene_PlacesThePlayerAtTheNamedPositionOrTheDefault_HPIsRestoredFromHomeAndCarriedBetweenRooms()
    {
        // Hall is built on demand: a floor, an unnamed default position at x = -2, a position
        // named "door" at x = 5 facing left, a player and a stage camera.
        SceneManager.RegisterScene("Hall", () =>
        {
            var root = GameScenes.NewRoot("Root");
            root.AddComponent<Stage>().stageParamArrays = new NORROVIO.BehaviourTree.BT_ParamArray[0];
            GameScenes.NewWall(root, "Floor", new Vector2(0f, -0.5f), new Vector2(20f, 1f));
            var start = GameScenes.Child(root, "default").AddComponent<ScenePosition>();
            start.isDefault = true;
            start.transform.position = new Vector3(-2f, 0f, 0f);
            var door = GameScenes.Child(root, "door").AddComponent<ScenePosition>();
            door.positionName = "door";
            door.defaultDirection = TypeDirection.Left;
            door.transform.position = new Vector3(5f, 0f, 0f);
            GameScenes.BuildPlayer(root, Vector3.zero);
            GameScenes.BuildStageCamera(root, new Vector3(0f, 1f, 0f));
        });
        StartToHome();
        // HP is lowered in Home; the assertion after the change expects 5, so entering Hall from
        // Home does not carry the 3 across.
        Player.GetComponent<HP_Status>().hp = 3;

        // With a named position the player lands on "door" at x = 5 and faces left, since isRight
        // is false.
        Sequence.ChangeScene("Hall", "door");
        Assert.True(RunUntilInGame("Hall", 10f));
        Assert.Equal(5f, Player.transform.position.x);
        Assert.False(Player.GetComponent<DirectionHandler>().isRight);
        Assert.Equal(5, Player.GetComponent<HP_Status>().hp);

        Player.GetComponent<HP_Status>().hp = 2;
        Player.GetComponent<Stamina_Status>().stamina = 7;
        // With no position name the player goes to the isDefault marker at x = -2. A Hall-to-Hall
        // change carries HP 2 and stamina 7 unchanged.
        Sequence.ChangeScene("Hall");
        // This waits on nowChanging rather than the scene name, because the name is already Hall
        // before this change begins.
        Assert.True(EngineHost.RunUntil(() => !Sequence.nowChanging, 600));
        Assert.Equal(-2f, Player.transform.position.x);
        Assert.Equal(2, Player.GetComponent<HP_Status>().hp);
        Assert.Equal(7, Player.GetComponent<Stamina_Status>().stamina);
    }

    [Fact]
    public void SaveData_FlagsCostumeVolumesAndKeys_AreReadBackOnTheNextStart_FromTheBackupIfTheFileIsBroken()
    {
        StartToTitle();
        // A flag, the costume, the BGM volume and the first jump binding are changed, then saved
        // once.
        Data.saveData.SetFlag(FlagID.ClearDeepForest, true);
        Data.saveData.SetCostumeType(Manager.Costume.CostumeType.Cos1);
        Finder.GetManager<SoundManager>().SetGroupVolume(SOUND_TYPE.BGM, 0.25f);
        JumpKeys()[0].m_KeyCode = KeyCode.A;
        Data.Save();
        // The main file is overwritten with cut-off JSON after the save, so the next start cannot
        // parse it; the checks below still expect every saved value.
        File.WriteAllText("SaveData/savedata", "{ \"_version\": ");
        Restart();

        StartToTitle();
        Assert.True(Data.saveData.IsFlag(FlagID.ClearDeepForest));
        // ClearFarm was never set, so it must read back false; this keeps a load that reports
        // every flag as set from passing.
        Assert.False(Data.saveData.IsFlag(FlagID.ClearFarm));
        Assert.Equal(Manager.Costume.CostumeType.Cos1, Data.saveData.CostumeType);
        // This flag was never set directly: the test expects choosing Cos1 to come back with
        // MentionEnd_Cos1 set as well.
        Assert.True(Data.saveData.IsFlag(FlagID.MentionEnd_Cos1));
        Assert.Equal(0.25f, Data.saveData.GetGroupVolume(SOUND_TYPE.BGM));
        Assert.Equal(KeyCode.A, JumpKeys()[0].m_KeyCode);
        // Only slot 0 was rebound; slot 1 keeps Keypad0.
        Assert.Equal(KeyCode.Keypad0, JumpKeys()[1].m_KeyCode);
    }

    [Fact]
    public void SoundManager_GroupVolumeAndGroupFadeSetTheMixer_AFadingBgmAskedAgainFadesBackIn()
    {
        StartToTitle();
        var sound = Finder.GetManager<SoundManager>();
        // Setting a group volume both writes the mixer's exposed SEVolume parameter and stores 0.5
        // in the save data.
        sound.SetGroupVolume(SOUND_TYPE.SE, 0.5f);
        Assert.Equal(-42.5f, Mixer(sound, "SEVolume"));
        Assert.Equal(0.5f, Data.saveData.GetGroupVolume(SOUND_TYPE.SE));

        // A one-second fade out of the SE group: halfway the mixer sits between -62 and -60, and
        // after 1.1 s at -80.
        sound.FadeGroup(SOUND_TYPE.SE, SOUND_FADE.OUT, 1f);
        EngineHost.RunSeconds(0.5f);
        Assert.InRange(Mixer(sound, "SEVolume"), -62f, -60f);
        EngineHost.RunSeconds(0.6f);
        Assert.Equal(-80f, Mixer(sound, "SEVolume"));
        // ResumeFadeGroup puts the mixer straight back to the level from SetGroupVolume, with no
        // frame run in between.
        sound.ResumeFadeGroup(SOUND_TYPE.SE);
        Assert.Equal(-42.5f, Mixer(sound, "SEVolume"));

        int played = 0;
        // This counts only starts of the bgm_home clip through AudioSource.Played, so the test can
        // see whether asking again restarts it.
        System.Action<AudioSource, AudioClip> count = (source, clip) => played += clip.name == "bgm_home" ? 1 : 0;
        AudioSource.Played += count;
        var bgm = GameScenes.Clip("bgm_home");
        sound.PlaySE(SOUND_TYPE.BGM, bgm);
        sound.FadeOutBGM(1f);
        EngineHost.RunSeconds(0.5f);
        var source = sound.arrayArrayAudioSource[(int)SOUND_TYPE.BGM][0];
        Assert.InRange(source.source.volume, 0.25f, 0.35f);
        // The same clip is asked for mid-fade. Afterwards played is still 1, so the clip was not
        // started again; the same source instead ends at volume 0.6 and is still playing.
        sound.PlaySE(SOUND_TYPE.BGM, bgm);
        EngineHost.RunSeconds(1.5f);
        AudioSource.Played -= count;
        source = sound.arrayArrayAudioSource[(int)SOUND_TYPE.BGM][0];
        Assert.Equal(1, played);
        Assert.True(source.isUsing && source.source.isPlaying);
        Assert.Equal(0.6f, source.source.volume, 3);

        // A full fade out with time to spare ends with the BGM source stopped, not just silent.
        sound.FadeOutBGM(1f);
        EngineHost.RunSeconds(1.2f);
        Assert.False(sound.arrayArrayAudioSource[(int)SOUND_TYPE.BGM][0].source.isPlaying);
    }

    [Fact]
    public void InputManager_MapsKeysAndAxesThroughTheKeyConfig_AChangedConfigTakesEffect_AHeldKeyCanBeIgnored()
    {
        StartToTitle();
        var input = Finder.GetManager<InputManager>();
        // Z is held for two steps: on the first, jump reads as pressed this frame and anyKeyDown
        // is set; on the second it reads only as held.
        Input.SetKey(KeyCode.Z, true);
        EngineHost.Step();
        Assert.True(input.GetButtonDown(InputValue.Jump) && input.anyKeyDown);
        EngineHost.Step();
        Assert.True(input.GetButton(InputValue.Jump) && !input.GetButtonDown(InputValue.Jump));
        Input.SetKey(KeyCode.Z, false);

        Input.SetAxis("Axis 6", -1f);   // the pad's stick (Axis_6_N) is Left
        // X is held with the stick left: Attack reads true while Jump does not.
        Input.SetKey(KeyCode.X, true);
        EngineHost.Step();
        Assert.Equal(new Vector2(-1f, 0f), input.GetAxisRawVec());
        Assert.True(input.GetButton(InputValue.Attack) && !input.GetButton(InputValue.Jump));

        // After SetRepushIgnoreAll, a key still held reads as not pressed; it must be released for
        // a step before a new tap registers.
        input.SetRepushIgnoreAll();
        EngineHost.Step();
        Assert.False(input.GetButton(InputValue.Attack));
        Input.SetKey(KeyCode.X, false);
        Input.SetAxis("Axis 6", 0f);
        EngineHost.Step();
        Tap(KeyCode.X);
        Assert.True(input.GetButtonDown(InputValue.Attack));

        // This rebinds jump slot 0 in the live save data without calling Save, and the change
        // takes effect at once.
        JumpKeys()[0].m_KeyCode = KeyCode.A;
        Input.SetKey(KeyCode.Z, true);
        Input.SetKey(KeyCode.A, true);
        // With Z and A both held, Jump reads true for the step taken while A was down. On the next
        // step only Z is held and Jump is false, so Z no longer maps to Jump.
        EngineHost.Step();
        Input.SetKey(KeyCode.A, false);
        Assert.True(input.GetButton(InputValue.Jump));
        EngineHost.Step();
        Assert.False(input.GetButton(InputValue.Jump));
    }

    [Fact]
    public void Transition_FadesFinish_AndAFlashCoversThePanelThenClearsIt()
    {
        StartToTitle();
        var transition = Finder.GetManager<TransitionManager>();
        // Fade out and fade in each report playing after one step and must finish within 120
        // frames.
        transition.FadeOut();
        EngineHost.Step();
        Assert.True(transition.isPlayingAnimation);
        Assert.True(EngineHost.RunUntil(() => !transition.isPlayingAnimation, 120));
        transition.FadeIn();
        EngineHost.Step();
        Assert.True(transition.isPlayingAnimation);
        Assert.True(EngineHost.RunUntil(() => !transition.isPlayingAnimation, 120));

        var panel = transition.uiTrasition.m_PanelImage;
        // The flash phases add up to 0.2 + 0.3 + 0.2 = 0.7 s. At 0.3 s the panel is fully opaque
        // and the loading text hidden. At 0.6 s the flash is still playing; at 0.9 s it is done,
        // with the panel clear and the loading text shown again.
        transition.StartFlash(new NORROVIO_UI.FlashParam { m_Color = Color.white, m_FadeOutTime = 0.2f, m_FadeTime = 0.3f, m_FadeInTime = 0.2f });
        EngineHost.RunSeconds(0.3f);
        Assert.Equal(1f, panel.color.a);
        Assert.False(transition.uiTrasition.m_LoadingText.enabled);
        EngineHost.RunSeconds(0.3f);
        Assert.True(transition.isPlayingAnimation);
        EngineHost.RunSeconds(0.3f);
        Assert.False(transition.isPlayingAnimation);
        Assert.Equal(0f, panel.color.a);
        Assert.True(transition.uiTrasition.m_LoadingText.enabled);
    }

    // ---------- helpers ----------

    /// <summary>Starts the program and runs until the title waits for its key.</summary>
    static TitleScene StartToTitle()
    {
        GameScenes.RegisterAll();
        GameScenes.Boot();
        // Waits up to 600 frames for four things: SequenceManager exists, it reports Title, it is
        // in the game state, and InputManager has finished setup. Sequence is null-checked first
        // since it can be missing early in the boot.
        Assert.True(EngineHost.RunUntil(() => Sequence != null && Sequence.GetCurrentSceneName() == "Title" && Sequence.isStateGame
            && Finder.GetManager<InputManager>().setupOk, 600));
        return Object.FindObjectOfType<TitleScene>();
    }

    /// <summary>The first start: title, guide, home.</summary>
    static void StartToHome()
    {
        StartToTitle();
        // These are the same steps as the first start: wait out the title's delay, tap, let the
        // guide appear, then tap again.
        EngineHost.RunSeconds(1.2f);
        Tap(KeyCode.Z);
        EngineHost.RunSeconds(2f);
        Tap(KeyCode.Z);
        Assert.True(RunUntilInGame("Home", 5f));
    }

    /// <summary>
    /// Indexes the live save data, so writing m_KeyCode on an element changes the binding in place.
    /// </summary>
    static SaveData.OneInput[] JumpKeys() => Data.saveData.inputDatasArray[(int)InputValue.Jump].m_OneInputArray;

    static float Mixer(SoundManager sound, string name)
    {
        // Fails the test if the mixer has no exposed parameter by that name, instead of going on
        // with a default value.
        Assert.True(sound.m_AudioMixer.GetFloat(name, out float value));
        return value;
    }

    /// <summary>A fresh start of the program on the same data folder.</summary>
    static void Restart()
    {
        EngineHost.Reset();
        // Held keys and axes are cleared too, so nothing pressed before the restart carries into
        // the new start.
        Input.ClearAll();
    }

    static bool RunUntilInGame(string scene, float seconds)
    {
        // Converts seconds to frames at 60 per second: 5 s gives 300 frames and 2 s gives 120.
        return EngineHost.RunUntil(() => Sequence.GetCurrentSceneName() == scene && Sequence.isStateGame, (int)(seconds * 60f));
    }
}
