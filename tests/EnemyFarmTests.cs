/*
 * Puts a VillagerFat in a room with the player to its right, lets it find her and reach its attack
 * state, and fires the attack clip's "jump" event by hand. It then checks that the tackle costs
 * her HP, and that one hammer strike kills it, turns off its attack collider and stops it acting.
 */
using Enemy.Farm;
using UnityEngine;
using Xunit;

/// <summary>The Farm's enemies (VillagerFat's jump tackle).</summary>
public class EnemyFarmTests : EnemyRoomTest
{
    [Fact]
    public void VillagerFatTacklesThePlayerAndDiesUnderTheHammer()
    {
        VillagerFat villager = null;
        // The player stands at x 1.5. The find area (8 wide) spans x -4..4 and the jump area (4
        // wide) spans x -2..2, so she is inside both from the first frame.
        Room(new Vector3(1.5f, 0, 0), enemies =>
        {
            var go = Enemy(enemies, "VillagerFat", Vector3.zero, 1);
            go.AddComponent<JumpAction>();
            go.AddComponent<RootMoveAction>();
            go.AddComponent<VariousAnimEvent>();
            villager = go.AddComponent<VillagerFat>();
            villager.m_FindPlayerArea = Area(go, "findArea", new Vector2(8, 2), new Vector2(0, 0.5f));
            villager.m_JumpAttackArea = Area(go, "jumpArea", new Vector2(4, 2), new Vector2(0, 0.5f));
            villager.m_AttackCol = Arm(Area(go, "attack", new Vector2(2, 1.5f), new Vector2(0.5f, 0.5f), false), 2);
            villager.m_WaitStateName = "wait";
            villager.m_WalkStateName = "walk";
            villager.m_InverseWalkStateName = "back";
            villager.m_AttackStateName = "attack";
            villager.m_AttackLandingStateName = "landing";
            // Waits of 0.1 to 0.2 s let the attack state come within the 400-frame limit.
            villager.m_WaitTime = new Vector2(0.1f, 0.2f);
            villager.m_BackAnimCount = 1;
        });
        var enemy = villager.gameObject;
        Assert.True(EngineHost.RunUntil(() => Is(enemy, "attack"), 400));
        // the attack clip's "jump" event throws it at the player
        enemy.GetComponent<VariousAnimEvent>().VAE_Func("jump");
        // The "jump" event is asserted to turn the attack collider on.
        Assert.True(villager.m_AttackCol.enabled);
        EngineHost.RunFrames(5);
        // Five frames give the tackle time to connect, and 3 is the player's HP expected after
        // that single hit.
        Assert.Equal(3, PlayerHP);

        Strike(enemy);
        Assert.True(enemy.GetComponent<DeadAction>().isDied);
        // Death turns the attack collider off, so a dead VillagerFat can no longer deal damage.
        Assert.False(villager.m_AttackCol.enabled);
        AssertActsNoMore(enemy);
    }
}
