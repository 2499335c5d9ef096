using System.Collections.Generic;
using System.Linq;
using NORROVIO.Start;
using NUnit.Framework.Api;
using NUnit.Framework.Interfaces;
using NUnit.Framework.Internal;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The game's own play-mode tests (namespace Tests: NUnit with [UnityTest]) run as Unity's test
/// runner runs them: NUnit's runner in the game's assembly, each [UnityTest] coroutine stepped
/// over the engine's frames, the scenes their [SetUp] loads built by the host.
/// </summary>
public class GamePlayModeTests : EngineTest
{
    public GamePlayModeTests()
    {
        // The game's scenes are registered first; JumpTest loads one of them, "Resident".
        GameScenes.RegisterAll();
        RegisterJumpTestScene();
    }

    public override void Dispose()
    {
        // JumpTest hands the game's input over to a TestInput: give it back to the keyboard.
        InputUtil.inst.SetIInput(new InputSystem.UnityInput());
        base.Dispose();
    }

    /// <summary>
    /// The "JumpTest" scene: nothing in the game keeps objects across a Single load
    /// (no DontDestroyOnLoad), so, as in Unity, the scene holds the resident managers
    /// itself, with a stage root, a floor, the stage camera and the player standing on the floor.
    /// </summary>
    static void RegisterJumpTestScene()
    {
        SceneManager.RegisterScene("JumpTest", () =>
        {
            // Additive, so the managers arrive inside the Single load that the game's test makes.
            SceneManager.LoadScene("Resident", LoadSceneMode.Additive);
            var root = GameScenes.NewRoot("Root");
            root.AddComponent<Stage>().stageParamArrays = new NORROVIO.BehaviourTree.BT_ParamArray[0];
            GameScenes.NewWall(root, "Floor", new Vector2(0f, -0.5f), new Vector2(40f, 1f));
            GameScenes.BuildPlayer(root, Vector3.zero);
            // The camera stands one unit above the player at the origin.
            GameScenes.BuildStageCamera(root, new Vector3(0f, 1f, 0f));
        });
    }

    /// <summary>Runs the NUnit tests of one class of the game's Tests namespace; the results of its test cases.</summary>
    static List<ITestResult> RunGameTests(string className, System.Action<ITestResult> finished = null)
    {
        var results = new List<ITestResult>();
        var runner = new NUnitTestAssemblyRunner(new DefaultTestAssemblyBuilder());
        // Zero workers makes NUnit run every test on the calling thread, the one that steps the
        // engine, instead of on worker threads.
        runner.Load(typeof(Tests.JumpTest).Assembly, new Dictionary<string, object> { ["NumberOfTestWorkers"] = 0 });
        runner.Run(new Listener(result =>
        {
            // Fixtures and namespaces report as suites too; only test cases are kept, so the names
            // compared below are case names.
            if (result.Test.IsSuite) return;
            results.Add(result);
            finished?.Invoke(result);
        }), TestFilter.FromXml("<filter><namespace>Tests</namespace><class>Tests." + className + "</class></filter>"));
        return results;
    }

    static void AssertAllPassed(List<ITestResult> results, params string[] names)
    {
        var failures = results.Where(r => r.ResultState.Status != TestStatus.Passed)
            .Select(r => r.Test.FullName + ": " + r.ResultState + "\n" + r.Message + "\n" + r.StackTrace);
        Assert.True(!failures.Any(), string.Join("\n", failures));
        // Sorted, so run order does not matter. A filter that matched nothing gives no results and
        // passes the check above, but fails here.
        Assert.Equal(names.OrderBy(n => n), results.Select(r => r.Test.Name).OrderBy(n => n));
    }

    [Fact]
    public void JumpTest_PlayerHoldingRightAndJumpIsGroundedAgain()
    {
        var player = Vector3.zero;
        float time = 0f;
        var results = RunGameTests("JumpTest", result =>
        {
            // Read as each case finishes, while its scene is still loaded; after the run these
            // hold the last case's end state.
            player = GameObject.FindGameObjectWithTag("Player").transform.position;
            time = Time.time;
        });

        AssertAllPassed(results, "JumpTestWithEnumeratorPasses");
        // Its coroutine ran over the frames: 3 s of waiting, then 1.3 s going right.
        Assert.True(time > 4.3f, "game time at the end: " + time);
        // The player ends more than one unit right of the start at x = 0.
        Assert.True(player.x > 1f, "player at the end: " + player);
    }

    [Fact]
    public void TestAssetBundleLoader_ManifestAndBundlesLoadInTheResidentScene()
    {
        var results = RunGameTests("TestAssetBundleLoader");

        AssertAllPassed(results, "ManifestIsLoaded", "ManagerGetFile", "ManagerGetCosFile",
            "TestAssetBundleLoaderWithEnumeratorPasses");
        Assert.NotNull(Finder.GetManager<AssetBundleManager>());
    }

    sealed class Listener : ITestListener
    {
        readonly System.Action<ITestResult> m_Finished;
        public Listener(System.Action<ITestResult> finished) { m_Finished = finished; }
        public void TestStarted(ITest test) { }
        public void TestFinished(ITestResult result) { m_Finished(result); }
        public void TestOutput(TestOutput output) { }
        public void SendMessage(TestMessage message) { }
    }
}
