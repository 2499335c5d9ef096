/*
 * Checks the spear enemy inside the shared enemy room. Spear builds a one-HP spear from the common
 * enemy body, then adds a thrust box of power 2, an after-death box of power 1, and short wait
 * times and speeds. The test starts its battle, lets one thrust land on the player, strikes the
 * spear while it waits, and checks that it sinks to its dead height.
 */
using NORROVIO.Start;
using UnityEngine;
using Xunit;

/// <summary>The Sanctuary's enemies (the Ironmaiden's spears).</summary>
public class EnemySanctuaryTests : EnemyRoomTest
{
    /// <summary>A spear hovering at <paramref name="at"/>, its long body reaching down to the floor.</summary>
    static IronmaidenSpear Spear(GameObject enemies, Vector3 at)
    {
        // HP 1 means the single hammer strike in the test is enough to set isDied.
        var go = Enemy(enemies, "Spear", at, 1);
        var body = go.transform.Find("body").GetComponent<BoxCollider2D>();
        body.size = new Vector2(0.3f, 1f);
        body.offset = new Vector2(0, -0.4f);
        var spear = go.AddComponent<IronmaidenSpear>();
        // The spear's game position sits on its own object under the holder, placed at the spear's
        // start point.
        spear.m_GamePositionTransform = GameScenes.Child(enemies, "SpearPosition").transform;
        spear.m_GamePositionTransform.position = at;
        spear.m_Attack = Arm(Area(go, "attack", new Vector2(0.3f, 0.3f), Vector2.zero), 2);
        // The after-death box is armed weaker (power 1) than the thrust (power 2).
        spear.m_DeadEndAttack = Arm(Area(go, "deadAttack", new Vector2(0.3f, 0.3f), Vector2.zero), 1);
        spear.m_BeforeAttackTime = spear.m_BeforeBackTime = spear.m_BeforeWaitTime = 0.1f;
        spear.m_InitSpeed = spear.m_Accel = spear.m_InitSpeedBack = 4;
        spear.m_Interval = new Vector2(0.1f, 0.2f);
        spear.m_DeadSpeed = 2;
        spear.m_DeadAccel = 5;
        // This offset is the height the test expects the beaten spear to come to rest at (0.3).
        spear.m_OffsetDeadPosY = 0.3f;
        return spear;
    }

    [Fact]
    public void SpearThrustsAtThePlayerAndFallsToTheFloorWhenBeaten()
    {
        IronmaidenSpear spear = null;
        Room(new Vector3(-0.5f, 0, 0), enemies => spear = Spear(enemies, new Vector3(0.5f, 1, 0)));
        var go = spear.gameObject;
        Assert.True(spear.m_DeadEndAttack.enabled);   // waits for the battle event
        spear.BattleStart();   // Sanctuary3's event
        Assert.True(EngineHost.RunUntil(() => PlayerHP < 5, 200));
        // The first drop below 5 comes from the thrust box's power 2, which leaves 3.
        Assert.Equal(3, PlayerHP);
        // The box is switched off after the hit, so one thrust cannot drain the player over many
        // frames.
        Assert.False(spear.m_Attack.enabled);   // one hit per thrust

        EngineHost.RunUntil(() => Is(go, "wait"), 300);
        Strike(go);
        Assert.True(go.GetComponent<DeadAction>().isDied);
        EngineHost.RunSeconds(1.5f);
        // 1.5 s at a fall speed of 2 and an acceleration of 5 covers the 0.7 drop from y 1 to y
        // 0.3.
        Assert.Equal(0.3f, go.transform.position.y, 3);
        Assert.True(Is(go, "dead"));
        Assert.True(spear.m_DeadEndAttack.enabled);
    }
}
