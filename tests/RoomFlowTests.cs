/*
 * Checks the rules of moving between rooms and of death. Each test registers room scenes through
 * RoomScene.Room, whose build callbacks add doors, scene positions or a killing weapon, then
 * enters the first room with Enter. The player is walked with Hold while RunUntil, counted in
 * seconds, polls SequenceManager, PlayerManager and UIManager for the expected change. Check adds
 * any logged errors to a failure message. The Theory runs the same killing room once for each
 * dead-process type and reduces what follows to "game over", the next scene's name or an empty
 * string.
 */
using System;
using DeadProcess;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the rooms' flow rests on: doors answer only the player's body and the clear door
/// saves its flag, the next room places the player at the named position, the dead processes
/// lead to game over or finish in the next room, and game over waits for its screen and a key before the restart scene.
/// </summary>
public class RoomFlowTests : RoomScene
{
    [Fact]
    public void Doors_AnswerOnlyThePlayersBody_TheClearDoorSavesItsFlag_TheNextRoomPlacesThePlayerAtTheNamedPosition()
    {
        GameObject enemy = null;
        Room("DeepForest3", root =>
        {
            // The back door at x = -3 is behind her, so her walk right only ever meets the exit at
            // x = 3.
            Area(root, "BackDoor", -3f).gameObject.AddComponent<ChangeScene>().sceneName = "DeepForest2";
            var exit = Area(root, "Exit", 3f).gameObject.AddComponent<ClearChangeScene>();
            exit.gameObject.layer = LayerMask.NameToLayer("OnlyPlayer");   // meets only the player's body
            exit.sceneName = "Village1";
            exit.scenePositionName = "forest";
            exit.m_ClearFlagID = FlagID.ClearDeepForest;
            // A kinematic trigger body on the EnemyBody layer, starting left of both doors.
            enemy = At(root, "Enemy", -6f);
            enemy.layer = LayerMask.NameToLayer("EnemyBody");
            enemy.AddComponent<Rigidbody2D>().isKinematic = true;
            enemy.AddComponent<BoxCollider2D>().isTrigger = true;
        });
        Room("Village1", root =>
        {
            var start = At(root, "default", -5f, 0f).AddComponent<ScenePosition>();
            start.isDefault = true;
            At(root, "forest", 7f, 0f).AddComponent<ScenePosition>().positionName = "forest";
        });
        Enter("DeepForest3");

        var body = enemy.GetComponent<Rigidbody2D>();
        // At 4 units per second it crosses x = -3 and x = 3 and passes x = 5 within the 5 s
        // allowed.
        body.velocity = new Vector2(4f, 0f);
        Check(RunUntil(() => enemy.transform.position.x > 5f, 5), "the enemy walks through both doors");
        body.velocity = Vector2.zero;
        EngineHost.RunFrames(3);
        // Neither door reacted to it: no scene change has started and the flag is not set.
        Assert.False(Sequence.changeSceneIsCalled);
        Assert.False(Data.saveData.IsFlag(FlagID.ClearDeepForest));

        Check(Hold(KeyCode.RightArrow, () => Sequence.changeSceneIsCalled, 5), "the player takes the exit");
        Assert.Equal("Village1", Sequence.GetNextSceneName());
        // Control is delegated to the scene change once the exit is taken.
        Assert.True(player.GetComponent<DelegatableControl>().delegated);
        var saved = SaveData.Load();
        saved.flagData = Data.flagData;
        Assert.True(saved.IsFlag(FlagID.ClearDeepForest));

        Check(RunUntil(() => Sequence.GetCurrentSceneName() == "Village1" && !Sequence.nowChanging, 10), "Village1 loads");
        // Placed at the "forest" position, x = 7, not at the default at x = -5.
        Assert.Equal(7f, player.transform.position.x);
    }

    [Fact]
    public void GameOver_KeysAreIgnoredWhileItsScreenRuns_ThenAKeyLoadsTheStagesRestartScene_NotTheRoomOfDeath()
    {
        // Forest2 is marked as a restart scene. Its door leads to Forest3, where the killer stands
        // at x = 1.
        Room("Forest2", root => Area(root, "Door", 2f).gameObject.AddComponent<ChangeScene>().sceneName = "Forest3", restartScene: true);
        Room("Forest3", root => Killer(root, 1f));
        Enter("Forest2");
        Check(Hold(KeyCode.RightArrow, () => Sequence.changeSceneIsCalled, 5), "the player takes the door");
        Check(RunUntil(() => Sequence.GetCurrentSceneName() == "Forest3" && Sequence.isStateGame, 10), "Forest3 loads");
        // Kept so the test can confirm the room was not reloaded while the screen ran.
        var dead = player;
        Check(Hold(KeyCode.RightArrow, () => dead.GetComponent<DeadAction>().isDied, 5), "the blow kills");
        Check(RunUntil(() => Is(dead.GetComponent<Animator>(), "dead") && UI.IsUiDead, 3), "the default death plays");
        Check(RunUntil(() => Players.isGameOver, 3), "game over");

        Check(RunUntil(() => UI.IsRunningGameOver(), 1), "the game over screen runs");
        // An X tap during the screen is ignored: 5 s later the screen is over and the player
        // object is the same one.
        Tap(KeyCode.X);
        EngineHost.RunSeconds(5f);
        Assert.False(UI.IsRunningGameOver());
        Assert.Same(dead, player);

        // Only a tap after the screen ends loads the restart scene, Forest2, rather than Forest3.
        Tap(KeyCode.X);
        Check(RunUntil(() => Sequence.GetCurrentSceneName() == "Forest2" && Sequence.isStateGame, 10), "the restart scene loads");
        Assert.False(UI.IsUiDead);
    }

    [Fact]
    public void SceneChangeDeath_IsFinishedInTheNextRoomAsItsParamSays_TwiceInARow()
    {
        // Each killer also carries a process that changes to the target scene; the handle flag
        // selects how the next room finishes the death.
        Action<GameObject, string, bool> killTo = (root, scene, handle) => Killer(root, 1f).gameObject
            .AddComponent<SceneChangeAndDeadProcess>().param = new SceneChangeAndDead.Param { targetScene = scene, afterChangeSceneHandle = handle };
        Room("Sanctuary7", root => killTo(root, "Sanctuary8", false));
        Room("Sanctuary8", root => killTo(root, "Sanctuary9", true));
        Room("Sanctuary9", null);
        // The process is checked for leftovers: no child named SceneChangeAndDead may remain under
        // DamageManager.
        var waiting = Finder.GetManager<DamageManager>().transform;
        var glid = GameObject.FindWithTag("UICamera").GetComponent<NORROVIO.Camera.PostProcess.Glid>();
        Enter("Sanctuary7");

        Check(Hold(KeyCode.RightArrow, () => player.GetComponent<DeadAction>().isDied, 5), "the first blow kills");
        Check(RunUntil(() => Sequence.GetCurrentSceneName() == "Sanctuary8" && !Sequence.nowChanging, 10), "Sanctuary8 loads");
        Assert.Null(waiting.Find("SceneChangeAndDead"));
        // With the handle flag false, the next room leaves her free.
        Assert.False(Player.isBinded);

        Check(Hold(KeyCode.RightArrow, () => player.GetComponent<DeadAction>().isDied, 5), "the second blow kills");
        Check(RunUntil(() => Sequence.GetCurrentSceneName() == "Sanctuary9" && !Sequence.nowChanging, 10), "Sanctuary9 loads");
        Assert.Null(waiting.Find("SceneChangeAndDead"));
        // With the handle flag true, she arrives bound and hidden, and the Glid's current value
        // must return to 1.
        Assert.True(Player.isBinded && !player.GetComponent<Renderer>().enabled);
        Check(RunUntil(() => glid.data.current == 1f, 3), "the Glid fades back in");
    }

    [Fact]
    public void GameOver_ItsScreenRunsItsWholeLengthAtEveryDeath()
    {
        Room("Forest3", root => Killer(root, 1f), restartScene: true);
        Enter("Forest3");
        for (int death = 1; death <= 3; death++)
        {
            var dead = player;
            Check(Hold(KeyCode.RightArrow, () => UI.IsRunningGameOver(), 10), "the game over screen runs " + death);
            Tap(KeyCode.X);
            // Tapping X 1.9 s in must not cut the screen short. RunUntil with 0.2 s allows
            // (int)(0.2 * 60) + 1 = 13 frames for it to end.
            EngineHost.RunSeconds(1.9f);
            Check(UI.IsRunningGameOver(), "the screen runs on " + death);
            Check(RunUntil(() => !UI.IsRunningGameOver(), 0.2f), "and ends");
            Tap(KeyCode.X);
            Check(RunUntil(() => player != dead && Sequence.isStateGame, 10), "the restart scene loads");
        }
    }

    [Fact]
    public void SilentGameOver_EndsWithTheNextRoom_WhoseDoorCarriesTheHpOn()
    {
        Room("Laboratory5", null);
        Room("Laboratory4", root => Area(root, "Door", 2f).gameObject.AddComponent<ChangeScene>().sceneName = "Laboratory3");
        Room("Laboratory3", null);
        Enter("Laboratory5");
        // The silent game over is raised before Laboratory4 is entered.
        Players.RiseSilentGameOver();   // as Laboratory5GoYuri does
        Enter("Laboratory4");
        // HP 2 must survive the door into Laboratory3.
        player.GetComponent<HP_Status>().hp = 2;
        Check(Hold(KeyCode.RightArrow, () => Sequence.changeSceneIsCalled, 5), "the player takes the door");
        Check(RunUntil(() => Sequence.GetCurrentSceneName() == "Laboratory3" && !Sequence.nowChanging, 10), "Laboratory3 loads");
        Assert.Equal(2, player.GetComponent<HP_Status>().hp);
    }

    [Theory]
    [InlineData(typeof(BindDead), "game over")]
    [InlineData(typeof(DeadLineGameOver), "game over")]
    [InlineData(typeof(PlayerAnimationAndGameOver), "game over")]
    [InlineData(typeof(AnimationAndGameOver), "game over")]
    [InlineData(typeof(RatKingWreckGameOver), "game over")]
    [InlineData(typeof(NightMareEyeDead), "go_eye1")]
    [InlineData(typeof(NoGameOver), "")]
    public void DeadProcess_OfTheKillingWeapon_DecidesWhatFollowsTheDeath(Type process, string outcome)
    {
        // The process type is added to the killer's owner through the Type overload of
        // AddComponent.
        Room("Sanctuary7", root => Killer(root, 1f).gameObject.AddComponent(process));
        Enter("Sanctuary7");
        Check(Hold(KeyCode.RightArrow, () => player.GetComponent<DeadAction>().isDied, 5), "the blow kills");
        // The result is not asserted. The check below reads game over first, then a started scene
        // change, and otherwise an empty string, as NoGameOver expects.
        RunUntil(() => Players.isGameOver || Sequence.changeSceneIsCalled, 20);
        Assert.Equal(outcome, Players.isGameOver ? "game over" : Sequence.changeSceneIsCalled ? Sequence.GetNextSceneName() : "");
    }
}
