using NORROVIO.Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The game's own test components (the TI_TestBase stage tests, the Test_Base tests,
/// TestGroundSpeed and the debug objects) placed in the Home room with the player,
/// their coroutines run by the engine's frames.
/// </summary>
public class GameStageTestsTests : EngineTest
{
    public GameStageTestsTests()
    {
        GameScenes.RegisterAll();
    }

    static SequenceManager Sequence => Finder.GetManager<SequenceManager>();
    static InputSystem.InputBind Binder => Finder.GetManager<InputManager>().binder;
    static GameObject Player => GameObject.FindGameObjectWithTag("Player");

    /// <summary>The resident scene and Home as the game loads it; runs until the game is on.</summary>
    static void LoadHome()
    {
        SceneManager.LoadScene("Resident");
        SceneManager.LoadScene("Home", LoadSceneMode.Additive);
        // The cap is 600 frames, so a game that never reaches its game state fails instead of
        // hanging.
        Assert.True(EngineHost.RunUntil(() => Sequence.isStateGame, 600));
    }

    static T Place<T>(string name) where T : Component
    {
        return new GameObject(name).AddComponent<T>();
    }

    [Fact]
    public void TI_JumpTest_MeasuresTheHeldJumpOnceThePlayerStands()
    {
        LoadHome();
        var catapult = Place<TI_Catapult>("TI_Catapult");
        var jumpTest = Place<JumpTest>("TI_JumpTest");
        // The test writes the sustained time it measures into this Text, which is read below.
        jumpTest.sustaimTime = new GameObject("SustainTime").AddComponent<Text>();

        // Both wait for the managers and the player on the ground.
        Assert.True(EngineHost.RunUntil(() => catapult.groundChecker != null, 60));
        Assert.Same(Player.GetComponent<PlayerControler>(), catapult.playerControler);
        Assert.NotNull(catapult.input);

        // Held, the jump sustains; the test shows the sustained time until the player lands.
        var jump = Player.GetComponent<JumpAction>();
        float start = Player.transform.position.x;
        Input.SetKey(KeyCode.Z, true);
        Assert.True(EngineHost.RunUntil(() => jump.isSustain, 10));
        int sustainFrames = 0;
        // Counts the frames the jump sustains. The 300-frame cap keeps a sustain that never ends
        // from looping forever.
        for (; jump.isSustain && sustainFrames < 300; sustainFrames++) EngineHost.Step();
        // One frame more, still in the air, so the shown time is read before she lands.
        EngineHost.Step();
        Assert.True(jump.isJumping);

        // Invariant culture, so a decimal point parses the same on any machine locale.
        float measured = float.Parse(jumpTest.sustaimTime.text, System.Globalization.CultureInfo.InvariantCulture);
        // The test counts from its own 4-frame cycle, so up to 4 frames either way.
        Assert.InRange(measured, (sustainFrames - 4) * Time.deltaTime, (sustainFrames + 4) * Time.deltaTime);

        // Its bound axis turns her each jump: the first goes right, the next left.
        Assert.True(EngineHost.RunUntil(() => !jump.isJumping, 300));
        float landed = Player.transform.position.x;
        // Z is let up for a frame, so the next press starts a new jump instead of continuing a
        // held key.
        Input.SetKey(KeyCode.Z, false);
        EngineHost.Step();
        Input.SetKey(KeyCode.Z, true);
        Assert.True(EngineHost.RunUntil(() => jump.isJumping, 10));
        Assert.True(EngineHost.RunUntil(() => !jump.isJumping, 300));
        Input.SetKey(KeyCode.Z, false);
        // The first jump moves more than one unit right of the start, the second more than one
        // unit left of the landing.
        Assert.True(landed > start + 1f && Player.transform.position.x < landed - 1f, start + " " + landed + " " + Player.transform.position.x);
    }

    [Fact]
    public void TI_Zombie_WhyHandsUp_MirrorsThePlayerUntilOutOfTheSearchArea()
    {
        LoadHome();
        // The player stands under the search area, which spans x 0.5 to 1.5 and y 0 to 1.
        Player.transform.position = new Vector3(1f, 0f, 0f);
        var zombie = new GameObject("Zombie");
        var searchArea = new GameObject("search_area");
        searchArea.transform.SetParent(zombie.transform, false);
        // The world position is set after parenting, so the zombie's own position at the origin
        // does not shift the area.
        searchArea.transform.position = new Vector3(1f, 0.5f, 0f);
        var area = searchArea.AddComponent<BoxCollider2D>();
        area.isTrigger = true;
        area.size = new Vector2(1f, 1f);

        var test = Place<TI_Zombie_WhyHandsUp>("TI_Zombie_WhyHandsUp");
        test.zombie = zombie;
        test.changeTime = 0.3f;
        test.checkTime = 0.3f;
        Assert.True(EngineHost.RunUntil(() => test.groundChecker != null, 60));
        // 0.2 s is short of changeTime (0.3 s), so she has not turned yet.
        EngineHost.RunSeconds(0.2f);
        Assert.Equal(1f, Player.transform.position.x, 2);

        EngineHost.RunSeconds(0.4f);
        // Mirrored to x = -1, outside the area's 0.5 to 1.5 span.
        Assert.Equal(-1f, Player.transform.position.x, 2);
        // Out of the area the test ends: no more turns (the next would come 0.6 s after the first).
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(-1f, Player.transform.position.x, 2);
    }

    [Fact]
    public void Test_Base_TestsWalkThePlayerThroughTheBoundInputOnceTheDataManagerIsSetUp()
    {
        // Placed before the managers exist, the test waits for them; no key is pressed.
        var deepForest = Place<Test_DeepForest>("Test_DeepForest");
        // Five frames run with no managers at all; the test must survive them.
        EngineHost.RunFrames(5);
        SceneManager.LoadScene("Resident", LoadSceneMode.Additive);
        SceneManager.LoadScene("Home", LoadSceneMode.Additive);
        // Player is null until Home builds it; the walk takes it past x = -1.
        Assert.True(EngineHost.RunUntil(() => Player != null && Player.transform.position.x < -1f, 120));

        // Destroyed first, so its input does not compete with Test_DeepForest2.
        Object.Destroy(deepForest.gameObject);
        Place<Test_DeepForest2>("Test_DeepForest2");
        Assert.True(EngineHost.RunUntil(() => Player.transform.position.x > 0f, 120));

        var controler = Place<Test_InputControler>("Test_InputControler");
        controler.arrayBindData = new[]
        {
            new Test_InputControler.BindData { cmd = Test_InputControler.Cmd.Walk, direction = Test_InputControler.Direction.Left },
            new Test_InputControler.BindData { cmd = Test_InputControler.Cmd.Wait, time = 0.5f },
            new Test_InputControler.BindData { cmd = Test_InputControler.Cmd.GachaGacha, time = 0.3f },
            new Test_InputControler.BindData { cmd = Test_InputControler.Cmd.Walk, direction = Test_InputControler.Direction.Right },
        };
        float x = Player.transform.position.x;
        EngineHost.RunSeconds(0.8f);
        // The walk left comes first in the bound script and covers more than one unit within 0.8
        // s.
        Assert.True(Player.transform.position.x < x - 1f);
        x = Player.transform.position.x;
        EngineHost.RunSeconds(0.5f);
        // By then the final Walk Right has moved her more than half a unit back.
        Assert.True(Player.transform.position.x > x + 0.5f);
    }

    [Fact]
    public void TestGroundSpeed_RecordsWhereThePlayerLeavesAndLandsOnTheGround()
    {
        LoadHome();
        var ground = GameObject.FindGameObjectWithTag("Root").transform.Find("Ground");
        var record = ground.gameObject.AddComponent<TestGroundSpeed>();

        Input.SetKey(KeyCode.RightArrow, true);
        Tap(KeyCode.Z);
        EngineHost.RunSeconds(3f);
        Input.SetKey(KeyCode.RightArrow, false);

        // She leaves the ground close to her start near x = 0.
        Assert.InRange(record.playerPosOut.x, -0.1f, 0.2f);
        Assert.True(record.playerPosIn.x > record.playerPosOut.x + 0.5f, "in " + record.playerPosIn + " out " + record.playerPosOut);
        // She lands at the height she left from, y = 0 to one decimal place.
        Assert.Equal(0f, record.playerPosIn.y, 1);
    }

    [Fact]
    public void DebugObjects_StandInOnlyWithoutTheManagersAndRefindPlayersOnP()
    {
        var alone = Place<DebugOnlyObject>("DebugOnly");
        EngineHost.Step();
        // Unity's overloaded != treats a destroyed object as null, so this checks that it survived
        // a frame without the managers.
        Assert.True(alone != null);

        LoadHome();
        var withManagers = Place<DebugOnlyObject>("DebugOnly");
        var finder = Place<TestCode_FindPlayerArray>("FindPlayers");
        string logged = null;
        System.Action<LogType, string> onLog = (type, message) => logged = message;
        Debug.Logged += onLog;
        Tap(KeyCode.P);
        // Unhooked right after the tap, so later logs cannot overwrite what the P press logged.
        Debug.Logged -= onLog;

        // With the managers present, the same component removes itself.
        Assert.True(withManagers == null);
        // Exactly one player is found: the one Home built.
        Assert.Equal(new[] { Player }, finder.arrayControler);
        Assert.StartsWith("Reget: ", logged);
    }
}
