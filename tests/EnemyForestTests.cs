/*
 * Covers two enemies. First, a Cook cuts the player, with its knife collider switched by the
 * clip's ON/OFF events fired by hand, and then dies to one strike. Second, BabyDan's weak point
 * goes through its appearance, takes hits during and after it, plays "appearance_back", signals
 * the end of its resume, and is destroyed. The weak point is spawned from a prefab by hand, as
 * BabyDan does when knocked down.
 */
using NORROVIO.Start;
using UniRx;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The forest's and village's enemies (Cook, BabyDan's weak point).</summary>
public class EnemyForestTests : EnemyRoomTest
{
    [Fact]
    public void CookCutsThePlayerAndDiesUnderTheHammer()
    {
        Cook cook = null;
        Room(Vector3.zero, enemies =>
        {
            var go = Enemy(enemies, "Cook", new Vector3(0.5f, 0, 0), 1);
            cook = go.AddComponent<Cook>();
            // Wait, move and end-attack times all use the same 0.1 to 0.2 s range, so the attack
            // comes within 300 frames.
            cook.m_WaitTime = cook.m_MoveTime = cook.m_EndAttackTime = new Vector2(0.1f, 0.2f);
            // The attack area spans 1.5 around the Cook at x 0.5, so it covers the player standing
            // at the origin.
            cook.m_AttackArea = Area(go, "attackArea", new Vector2(1.5f, 0.6f), new Vector2(0, 0.3f));
            var knife = Arm(Area(go, "attack", new Vector2(0.6f, 0.5f), new Vector2(-0.3f, 0.3f), false), 2);
            // "attack1" is the only entry, at rate 100, so it is the attack the test waits for.
            cook.m_DataArray = new[] { new Cook.Data { m_Name = "attack1", m_Rate = 100, m_Collider = knife } };
        });
        var enemy = cook.gameObject;
        Assert.True(EngineHost.RunUntil(() => Is(enemy, "attack1"), 300));
        AnimEvent(enemy, "CookAttack_ON");
        EngineHost.RunFrames(3);
        AnimEvent(enemy, "CookAttack_OFF");
        Assert.Equal(3, PlayerHP);
        // The OFF event leaves the knife collider disabled.
        Assert.False(cook.m_DataArray[0].m_Collider.enabled);

        Strike(enemy);
        Assert.True(enemy.GetComponent<DeadAction>().isDied);
        AssertActsNoMore(enemy);
    }

    [Fact]
    public void BabyDanWeakPointTakesAHitDuringItsAppearanceAndGoesBackInTime()
    {
        GameObject weakPointPrefab = null, babyDan = null;
        Room(Vector3.zero, enemies =>
        {
            babyDan = GameScenes.Child(enemies, "BabyDan");
            weakPointPrefab = EngineHost.BuildPrefab("WeekPoint", go =>
            {
                Body(go, 10);
                go.AddComponent<SpriteRenderer>();
                go.AddComponent<BabyDan_WeekPoint>();
            });
        });
        // BabyDan opens its weak point as it does when knocked down
        var weakPoint = Object.Instantiate(weakPointPrefab, new Vector3(0.3f, 0, 0), Quaternion.identity).GetComponent<BabyDan_WeekPoint>();
        // The weak point is parented under BabyDan and given a 4 s ResumeTime before Setup. Setup
        // is what starts the "appearance" state checked below.
        weakPoint.transform.parent = babyDan.transform;
        weakPoint.ResumeTime = 4f;
        bool resumed = false;
        // This flag records the end-of-resume signal, which the test expects only after
        // "appearance_back" has begun.
        weakPoint.subjectWeekpointResumeEnd.Subscribe(_ => resumed = true);
        weakPoint.Setup();
        var go = weakPoint.gameObject;
        Assert.True(Is(go, "appearance"));

        EngineHost.RunSeconds(0.3f);
        Strike(go);
        // A strike 0.3 s into the appearance switches to "damage".
        Assert.True(Is(go, "damage"));
        EngineHost.RunSeconds(0.5f);   // past the end of the appearance clip
        Assert.True(Is(go, "damage"));
        // the appearance ends with the damage clip and plays "wait", which the damage then waits out
        Assert.True(EngineHost.RunUntil(() => !go.GetComponent<DamagedAction>().programableInvincibble, 130));
        Strike(go);
        Assert.True(Is(go, "damage"));

        Assert.True(EngineHost.RunUntil(() => Is(go, "appearance_back"), 200));
        Assert.False(resumed);
        Assert.True(EngineHost.RunUntil(() => resumed, 80));
        EngineHost.Step();
        // Unity's overloaded == reports a destroyed object as null. One step after the resume
        // signal, the weak point is gone.
        Assert.True(weakPoint == null);
    }
}
