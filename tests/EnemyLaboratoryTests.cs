/*
 * Builds Laboratory enemies in test rooms. RatKing is built with its prefab's colliders and
 * positions, and each test uses rates to leave it a single move: a slap, a root-motion walk, or a
 * dash into a hold the player mashes out of. SearchArea lays a 12 × 4 path-search grid over the
 * floor and a ledge. One test checks which cells stand on ground and that the computed path climbs
 * the ledge. Another lets DarkRabiane's follower walk across that grid to the player.
 */
using AreaSearch;
using Enemy.Laboratory;
using NORROVIO.AnimationSupport.Function;
using NORROVIO.Start;
using UnityEngine;
using VsRabiane;
using Xunit;

/// <summary>The Laboratory's enemies (RatKing, DarkRabiane's follower and its path search).</summary>
public class EnemyLaboratoryTests : EnemyRoomTest
{
    /// <summary>The RatKing boss at the origin as its prefab holds it; <paramref name="setup"/> picks its moves.</summary>
    static RatKing RatKing(GameObject enemies, System.Action<RatKing> setup)
    {
        var go = Enemy(enemies, "RatKing", Vector3.zero, 1);
        go.AddComponent<AnimPlaySound>();
        go.AddComponent<RootMoveAction>();
        var ratKing = go.AddComponent<RatKing>();
        // The attack area is 2 wide and centred on the RatKing. The test players at x 0.8 or 1.5
        // start outside it until the RatKing closes in.
        ratKing.m_AttackArea = Area(go, "attackArea", new Vector2(2, 0.6f), new Vector2(0, 0.3f));
        ratKing.m_Attack01 = Arm(Area(go, "attack01", new Vector2(1, 0.6f), new Vector2(0.5f, 0.3f), false), 2);
        ratKing.m_Attack02 = Area(go, "attack02", Vector2.one, Vector2.zero, false);
        ratKing.m_AttackJump = Area(go, "attackJump", Vector2.one, Vector2.zero, false);
        ratKing.m_HoldArea = Area(go, "holdArea", new Vector2(0.4f, 0.6f), new Vector2(0.4f, 0.3f), false);
        ratKing.m_StartDashStopArea = Area(go, "dashStop", Vector2.one, Vector2.zero);
        // The body collider is found on the "body" child, not created here, so Enemy must have
        // built that child.
        ratKing.m_Body = go.transform.Find("body").GetComponent<Collider2D>();
        ratKing.m_GroundPoint = Area(go, "groundPoint", new Vector2(0.4f, 0.1f), Vector2.zero);
        ratKing.m_DoorCollider2D = Area(go, "door", Vector2.one, Vector2.zero);
        ratKing.m_WaitTimeRange = new Vector2(0.1f, 0.2f);
        ratKing.m_EscapeSpeed = 1;
        // The bound player is moved to bindPosition, as the hold test asserts. The release
        // position, 2 units to the right, is where she lands when let go.
        var bindAt = GameScenes.Child(go, "bindPosition");
        bindAt.transform.localPosition = new Vector3(0.4f, 0.2f, 0);
        ratKing.m_HoldData = new EnemyBase.HoldData { m_LoopHoldAnimName = "hold", m_BindPlyPos = bindAt.transform };
        ratKing.m_HoldReleasePosition = GameScenes.Child(go, "releasePosition").transform;
        ratKing.m_HoldReleasePosition.localPosition = new Vector3(2, 0, 0);
        // setup runs last, so a test can override any field set above, as the hold test does with
        // m_HoldData.
        setup(ratKing);
        return ratKing;
    }

    [Fact]
    public void RatKingSlapsThePlayerAndEscapesWhenBeaten()
    {
        RatKing ratKing = null;
        Room(new Vector3(0.8f, 0, 0), enemies => ratKing = RatKing(enemies, r =>
        {
            r.m_AttackRate = 100;
            // Attack is the only move with a nonzero rate.
            r.m_DashRate = r.m_WalkRate = r.m_JumpRate = 0;
        }));
        var go = ratKing.gameObject;
        ratKing.StartBattle();   // the room event starts the fight
        Assert.True(EngineHost.RunUntil(() => Is(go, "attack"), 300));
        AnimEvent(go, "RatKingAttack01_ON");
        EngineHost.RunFrames(3);
        AnimEvent(go, "RatKingAttack01_OFF");
        Assert.Equal(3, PlayerHP);

        Strike(go);
        Assert.True(go.GetComponent<DeadAction>().isDied);
        Assert.True(Is(go, "dead"));
        // Once dead, the RatKing leaves battle and must start its escape within 120 frames.
        Assert.False(ratKing.IsBattle);
        Assert.True(EngineHost.RunUntil(() => ratKing.IsEscape, 120));
        Assert.True(Is(go, "escape"));
    }

    [Fact]
    public void RatKingWalksToThePlayerByItsWalkClipsRootMotion_AndStopsWhenTheClipChanges()
    {
        RatKing ratKing = null;
        Room(new Vector3(3, 0, 0), enemies => ratKing = RatKing(enemies, r =>
        {
            r.m_WalkRate = 100;
            r.m_AttackRate = r.m_DashRate = r.m_JumpRate = 0;
            r.m_WalkCountRange = new Vector2Int(1, 2);
            // This walk clip moves 0.5 units per second over its 1 s length by average speed. A
            // one-clip walk should therefore carry the RatKing about 0.5 from the origin.
            r.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController("RatKing",
                new AnimationClip("walk", 1f) { averageSpeed = new Vector3(0.5f, 0, 0) });
        }));
        var go = ratKing.gameObject;
        ratKing.StartBattle();
        Assert.True(EngineHost.RunUntil(() => Is(go, "walk"), 60));
        Assert.True(EngineHost.RunUntil(() => Is(go, "wait"), 70));
        EngineHost.RunFrames(2);
        float x = go.transform.position.x;
        // The asserted 0.45..0.55 is the 0.5 from one pass of the walk clip.
        Assert.InRange(x, 0.45f, 0.55f);
        EngineHost.RunFrames(3);
        // Three more frames in "wait" leave x unchanged, so root motion stops once the clip is no
        // longer "walk".
        Assert.Equal(x, go.transform.position.x);
    }

    [Fact]
    public void RatKingHoldBindsThePlayerUntilSheMashesFree()
    {
        RatKing ratKing = null;
        Room(new Vector3(1.5f, 0, 0), enemies => ratKing = RatKing(enemies, r =>
        {
            r.m_DashRate = 100;
            r.m_AttackRate = r.m_WalkRate = r.m_JumpRate = 0;
            r.m_DashSpeed = 1;
            // A 3 s dash at speed 1 reaches the player at x 1.5 well within the 400-frame wait.
            r.m_DashTimeRange = new Vector2(3, 3);
            // The mash threshold is 5. The release weapon, armed at 1, is what brings her HP to 4
            // after the release.
            r.m_HoldData.m_HoldData = new GachaGachaSystem.Data { threshold = 5 };
            r.m_HoldData.m_HoldReleseWeapon = Arm(Area(r.gameObject, "throw", Vector2.one, Vector2.zero, false), 1)
                .GetComponent<Weapon>();
            r.m_RatKingStatus = EngineHost.BuildPrefab("RatKingStatus", s => s.AddComponent<RatKingStatus>()).GetComponent<RatKingStatus>();
        }));
        var go = ratKing.gameObject;
        var player = Player.GetComponent<PlayerControler>();
        ratKing.StartBattle();
        Assert.True(EngineHost.RunUntil(() => Is(go, "hold"), 400));
        Assert.True(player.isBinded);
        // While bound, the player's body collider is off and she sits exactly at bindPosition.
        Assert.False(Player.transform.Find("body").GetComponent<Collider2D>().enabled);
        Assert.Equal(go.transform.Find("bindPosition").position, Player.transform.position);

        // holding Jump (Z) does not free her, mashing it does: the RatKing throws, and its clip's event lets her go
        Input.SetKey(KeyCode.Z, true);
        // Thirty frames with the key held down still leave the RatKing in "hold".
        EngineHost.RunFrames(30);
        Assert.True(Is(go, "hold"));
        int frames = 0;
        for (; frames < 120 && !Is(go, "hold_throw"); frames++)
        {
            // The key is released on even frames and pressed on odd ones, giving one fresh press
            // every other frame.
            Input.SetKey(KeyCode.Z, frames % 2 == 1);
            EngineHost.Step();
        }
        Input.SetKey(KeyCode.Z, false);
        Assert.True(Is(go, "hold_throw"));
        Assert.InRange(frames, 10, 20);   // threshold 5: six presses, one every other frame
        // Entering "hold_throw" alone does not free her. Only the "RatKingHoldRelease" event
        // unbinds her.
        Assert.True(player.isBinded);
        AnimEvent(go, "RatKingHoldRelease");
        Assert.False(player.isBinded);
        Assert.Equal(4, PlayerHP);
        Assert.Equal(ratKing.m_HoldReleasePosition.position.x, Player.transform.position.x);
        // After the release, the player carries the RatKingStatus instance from the prefab as her
        // additive status.
        Assert.IsType<RatKingStatus>(player.additiveStatus);
    }

    /// <summary>
    /// The path search of DarkRabiane's room: 1 x 1 cells over x -3..9, y 0..4 (the calculation
    /// space offset 3 to the right of its object), the floor and a ledge at x 6..9, top at y 2.
    /// </summary>
    static AreaSearchManager SearchArea(GameObject enemies)
    {
        GameScenes.NewWall(enemies, "Ledge", new Vector2(7.5f, 1.5f), new Vector2(3f, 1f));
        var search = GameScenes.Child(enemies, "AreaSearch").AddComponent<AreaSearchManager>();
        search.transform.position = new Vector3(0, 2, 0);
        // With the object at (0, 2), this rect and the 12 × 4 divisions give the 1 × 1 cells over
        // x -3..9, y 0..4. For example, cell (0, 0) is centred at (-2.5, 0.5).
        search.m_Rect = new Rect(3, 0, 12, 4);
        search.m_DivideNumH = 12;
        search.m_DivideNumV = 4;
        search.m_SearchColliderDepth = 0.6f;
        // Only colliders on the "Ground" layer count when testing cells.
        search.m_SearchColliderLayer = 1 << LayerMask.NameToLayer("Ground");
        search.m_UpCheckGrid = 2;
        search.m_UpCheckGridWidth = 1;
        return search;
    }

    [Fact]
    public void AreaSearchCellsStandOnTheGroundAndThePathClimbsTheLedge()
    {
        AreaSearchManager search = null;
        Room(Vector3.zero, enemies => search = SearchArea(enemies));
        Assert.True(search.TryGetRect(0, 0, out var start) && start.IsGroundPoint);
        Assert.Equal(new Vector2(-2.5f, 0.5f), start.WorldPosition);
        // Cell (10, 1) is centred at (7.5, 1.5), inside the ledge that spans x 6..9, y 1..2, so it
        // is not a ground point. Cell (3, 1), at (0.5, 1.5), is in open air.
        Assert.True(search.TryGetRect(10, 1, out var inLedge) && !inLedge.IsGroundPoint);
        Assert.True(search.TryGetRect(3, 1, out var inAir) && !inAir.IsGroundPoint);
        Assert.True(search.TryGetRect(10, 2, out var onLedge) && onLedge.IsGroundPoint);
        // The point (7.4, 2.1) falls in column floor(7.4 + 3) = 10, row floor(2.1) = 2. That is
        // the on-ledge cell (10, 2), returned as the same object.
        Assert.True(search.TryGetRectFromPosition(new Vector3(7.4f, 2.1f, 0), out var found));
        Assert.Same(onLedge, found);

        search.SetStartRect(start);
        search.SetGoalRect(onLedge);
        search.StartDijkstra();
        // The path is followed through the ToRect links from LatestStartRect. Every cell passed
        // must stand on ground, and the 20-step cap ends the walk if the links never reach the
        // goal.
        var cell = search.LatestStartRect;
        for (int steps = 0; cell != onLedge && cell != null && steps < 20; steps++)
        {
            Assert.True(cell.IsGroundPoint);
            cell = cell.ToRect;
        }
        Assert.Same(onLedge, cell);
    }

    [Fact]
    public void RabianeFollowerWalksToThePlayerAndStopsBesideHer()
    {
        RabianeFollower follower = null;
        Room(new Vector3(5.5f, 0, 0), enemies =>
        {
            var search = SearchArea(enemies);
            // DarkRabiane starts at x -2.5, over cell (0, 0), and the player stands 8 units away
            // at x 5.5.
            var rabiane = Enemy(enemies, "DarkRabiane", new Vector3(-2.5f, 0, 0), 5);
            rabiane.AddComponent<JumpAction>();
            follower = rabiane.AddComponent<RabianeFollower>();
            follower.m_AreaSearchManager = search;
            follower.m_Target = Player.transform;
        });
        follower.Play();   // DarkRabiane's battle start
        EngineHost.RunSeconds(2f);
        // After 2 s it must have moved more than 1 unit right of its start.
        Assert.True(follower.transform.position.x > -1.5f, follower.transform.position.ToString());
        EngineHost.RunSeconds(10f);
        float distance = Player.transform.position.x - follower.transform.position.x;
        // After 12 s in all, it stops 1.5 to 2.5 units short of the player and reports that it has
        // reached its destination.
        Assert.True(distance > 1.5f && distance < 2.5f, "distance " + distance);
        Assert.True(follower.IsReachDestination);
    }
}
