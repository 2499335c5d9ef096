/*
 * Drives the player through the game's own scene flow. Each test loads the resident scene and a
 * "PlayerRoom" scene built by EnterRoom, whose build callback adds enemies, weapons or areas. The
 * test then sets keys through Input.SetKey and advances the engine frame by frame with EngineHost,
 * reading results back as positions and component flags. Player, Pos and Of<T> look the player up
 * again on every access, so they stay correct after a reload replaces her. Every clip played while
 * the test runs is gathered in m_Sounds through the static AudioSource.Played event, which is
 * subscribed in the constructor and removed in Dispose.
 */
using System;
using System.Collections.Generic;
using Enemy.Laboratory;
using NORROVIO.Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The player (Labiane) as the program builds her, in a room of the game's resident scene,
/// moved by the default keys (arrows walk, Down sits, Z jumps, X swings the hammer, C draws
/// the bow): her actions, damage and death, being grabbed, status and area effects.
/// </summary>
public class PlayerTests : EngineTest
{
    /// <summary>
    /// Clip names in play order; the hammer test checks that the hit sound is among them.
    /// </summary>
    readonly List<string> m_Sounds = new List<string>();

    public PlayerTests()
    {
        // Played is a static event, so each test instance must subscribe here and unsubscribe in
        // Dispose.
        AudioSource.Played += OnPlayed;
    }

    public override void Dispose()
    {
        // Without this, later tests would keep filling this finished instance's list.
        AudioSource.Played -= OnPlayed;
        base.Dispose();
    }

    void OnPlayed(AudioSource source, AudioClip clip) => m_Sounds.Add(clip.name);

    /// <summary>
    /// Found by tag on each access, so after the death test reloads the room this returns the new
    /// player object rather than the dead one.
    /// </summary>
    static GameObject Player => GameObject.FindGameObjectWithTag("Player");
    static Vector3 Pos => Player.transform.position;
    static T Of<T>() where T : Component => Player.GetComponent<T>();
    /// <summary>
    /// Null until the resident scene is up, which is why EnterRoom checks it before anything else.
    /// </summary>
    static SequenceManager Sequence => Finder.GetManager<SequenceManager>();

    // ---------- walk, jump, sit ----------

    [Fact]
    public void Walk_RightKeyMovesHerUntilTheWallStopsHer_LeftTurnsHerBack()
    {
        EnterRoom();
        Hold(KeyCode.RightArrow, 0.3f);
        // From x = 0, 0.3 s of walking must end between 0.6 and 1.2, which is 2 to 4 units per
        // second.
        Assert.InRange(Pos.x, 0.6f, 1.2f);
        Assert.True(Of<DirectionHandler>().isRight);

        Hold(KeyCode.RightArrow, 1.5f);
        float stopped = Pos.x;
        // The wall's face is at x = 3 (centre 3.25, width 0.5), so she stops just short of it.
        Assert.InRange(stopped, 2.7f, 2.95f);
        Hold(KeyCode.RightArrow, 0.5f);
        // Pushing into the wall for another half second must not move her, to two decimals.
        Assert.Equal(stopped, Pos.x, 2);

        Hold(KeyCode.LeftArrow, 0.3f);
        Assert.True(Pos.x < stopped - 0.5f);
        Assert.False(Of<DirectionHandler>().isRight);
    }

    [Fact]
    public void Jump_ZLiftsHerAndSheLandsAgain_HoldingZLiftsHerHigher()
    {
        EnterRoom();
        // A 0.05 s hold is (int)(0.05 * 60) = 3 frames of Z; 0.5 s is 30 frames.
        float tap = JumpHeight(0.05f);
        float held = JumpHeight(0.5f);
        Assert.True(tap > 0.3f, "tap " + tap);
        Assert.True(held > tap + 0.3f, "tap " + tap + ", held " + held);
    }

    [Fact]
    public void Sit_DownSitsHerWhereSheCannotWalk_ReleasingItLetsHerWalk()
    {
        EnterRoom();
        // Down is set and one frame stepped before Right is pressed, so she is already sitting
        // when the walk key arrives.
        Input.SetKey(KeyCode.DownArrow, true);
        EngineHost.Step();
        Hold(KeyCode.RightArrow, 0.3f);
        Assert.True(Of<SitAction>().isSitting);
        Assert.Equal(0f, Pos.x, 2);

        Input.SetKey(KeyCode.DownArrow, false);
        Hold(KeyCode.RightArrow, 0.3f);
        Assert.False(Of<SitAction>().isSitting);
        Assert.True(Pos.x > 0.5f);
    }

    // ---------- hammer and bow ----------

    [Fact]
    public void Hammer_XSwingsItAtTheEnemyInFront_WhichLosesHP_WhileSheStandsStill()
    {
        GameObject enemy = null;
        // An enemy at x = 0.45 stands within her reach while she faces right; 3 HP lets one hit be
        // counted without killing it.
        EnterRoom(root => enemy = Enemy(root, 0.45f, 3));
        // The swing starts before Right is held, so the hold checks that she does not walk while
        // attacking.
        Tap(KeyCode.X);
        Hold(KeyCode.RightArrow, 0.3f);

        Assert.True(Of<HammerAction>().isAttacking);
        Assert.Equal(0f, Pos.x, 2);
        // One hammer hit takes the enemy from 3 to 2, and her own HP stays at its full 5.
        Assert.Equal(2, enemy.GetComponent<HP_Status>().hp);
        Assert.True(enemy.GetComponent<DamagedAction>().isDamaged);
        Assert.Equal(5, Of<HP_Status>().hp);
        Assert.Contains("se_hit", m_Sounds);
        Assert.True(EngineHost.RunUntil(() => !Of<HammerAction>().isAttacking, 60));
    }

    [Fact]
    public void Bow_CShootsAnArrowForOneStamina_TheEnemyItKillsDropsAnArrowSheWalksOverToGetBack()
    {
        GameObject enemy = null;
        EnterRoom(root =>
        {
            // With 1 HP the enemy dies to a single arrow and then drops the supply arrow, thrown
            // upward at 1 unit per second.
            enemy = Enemy(root, 2f, 1);
            var drop = enemy.AddComponent<DropItemAction>();
            drop.m_DropItemBaseOriginal = SupplyArrowPrefab();
            drop.m_VelocitySupply = new Vector2(0f, 1f);
        });
        Hold(KeyCode.C, 0.5f);
        // Two more frames let the shot take effect: stamina goes from 10 to 9.
        EngineHost.RunFrames(2);
        Assert.Equal(9, Of<Stamina_Status>().stamina);
        Assert.True(EngineHost.RunUntil(() => enemy.GetComponent<DeadAction>().isDied, 60));
        Assert.Equal(0, enemy.GetComponent<HP_Status>().hp);

        var item = UnityEngine.Object.FindObjectOfType<SupplyArrow>();
        Assert.NotNull(item);
        // Unity's overloaded == makes the item compare equal to null once it is destroyed by her
        // pickup. Its supplyValue of 1 restores stamina to 10.
        Assert.True(HoldUntil(KeyCode.RightArrow, () => item == null, 2f));
        Assert.Equal(10, Of<Stamina_Status>().stamina);

        // With no stamina, C leaves the bow Idle and creates no Arrow.
        Of<Stamina_Status>().stamina = 0;
        Hold(KeyCode.C, 0.5f);
        Assert.Equal(ShootAction.State.Idle, Of<ShootAction>().state);
        Assert.Null(UnityEngine.Object.FindObjectOfType<Arrow>());
    }

    // ---------- damage, death ----------

    [Fact]
    public void Damage_TheEnemysBlowTakesHPAndKnocksHerBack_ASecondBlowWhileInvincibleDoesNothing()
    {
        Weapon weapon = null;
        EnterRoom(root => weapon = EnemyWeapon(root, 1f, 1));
        // Walking right into the weapon at x = 1 costs power 1: HP goes from 5 to 4.
        Assert.True(HoldUntil(KeyCode.RightArrow, () => Of<HP_Status>().hp < 5, 2f));
        Assert.Equal(4, Of<HP_Status>().hp);
        float hitX = Pos.x;
        // The knockback (power 3 at 45 degrees) must lift her above y = 0.1 and, once over, leave
        // her at least 0.3 left of where she was hit.
        Assert.True(EngineHost.RunUntil(() => Of<KnockBackAction>().isKnockBack, 5));
        Assert.True(EngineHost.RunUntil(() => Pos.y > 0.1f, 30));
        Assert.True(EngineHost.RunUntil(() => !Of<KnockBackAction>().isKnockBack, 120));
        Assert.True(Pos.x < hitX - 0.3f);

        // The second blow lands while she is still invincible, so HP stays at 4.
        Swing(weapon);
        Assert.True(Of<DamagedAction>().isInvincible);
        Assert.Equal(4, Of<HP_Status>().hp);
        // The result is not asserted. Once invincibility wears off, the next swing must cost one
        // HP: 4 to 3.
        EngineHost.RunUntil(() => !Of<DamagedAction>().isInvincible, 120);
        Swing(weapon);
        Assert.Equal(3, Of<HP_Status>().hp);
    }

    [Fact]
    public void Death_TheLastHPLostStopsHerKeys_GameOver_AKeyReloadsTheRoomWithHerHPBack()
    {
        EnterRoom(root => EnemyWeapon(root, 1f, 1));
        // With 1 HP the first touch of the weapon kills her.
        Of<HP_Status>().hp = 1;
        // Kept so the reload can be recognised by Player returning a different object.
        var dead = Player;
        Assert.True(HoldUntil(KeyCode.RightArrow, () => Of<DeadAction>().isDied, 2f));
        // Waits for damage and knockback to settle so their motion is not mistaken for a walk.
        EngineHost.RunUntil(() => !Of<DamagedAction>().isDamaged && !Of<KnockBackAction>().isKnockBack, 60);
        float x = Pos.x;
        Hold(KeyCode.LeftArrow, 0.3f);
        Assert.Equal(x, Pos.x, 2);

        var players = Finder.GetManager<PlayerManager>();
        // Game over is expected within 300 frames. The game over screen must then start and finish
        // before the Z tap counts.
        Assert.True(EngineHost.RunUntil(() => players.isGameOver, 300));
        var ui = Finder.GetManager<UIManager>();
        Assert.True(EngineHost.RunUntil(() => ui.IsRunningGameOver(), 60));
        Assert.True(EngineHost.RunUntil(() => !ui.IsRunningGameOver(), 600));
        Tap(KeyCode.Z);
        // A different player object, back in game state with no change running, marks the finished
        // reload.
        Assert.True(EngineHost.RunUntil(() => Player != dead && Sequence.isStateGame && !Sequence.nowChanging, 600));
        Assert.Equal("PlayerRoom", Sequence.GetCurrentSceneName());
        Assert.False(players.isGameOver || Of<DeadAction>().isDied);
        Assert.Equal(5, Of<HP_Status>().hp);
    }

    // ---------- grabbed ----------

    [Fact]
    public void Grabbed_TheMukadeHoldsHer_SlowMashingKeepsHerHeld_FastMashingFreesHer()
    {
        MukadeAttack mukade = null;
        EnterRoom(root =>
        {
            // The hold area is 0.4 by 0.6, raised 0.3 so it sits on the floor. Its hold data sets
            // a mashing threshold of 4 and a decrease of 2.
            var go = At(root, "Mukade", 0.8f, 0f);
            go.AddComponent<Animator>();
            var area = go.AddComponent<BoxCollider2D>();
            area.isTrigger = true;
            area.size = new Vector2(0.4f, 0.6f);
            area.offset = new Vector2(0f, 0.3f);
            mukade = go.AddComponent<MukadeAttack>();
            mukade.m_HoldArea = area;
            mukade.m_HoldData = new EnemyBase.HoldData
            {
                m_HoldData = new GachaGachaSystem.Data { threshold = 4f, decrease = 2f },
                m_LoopHoldAnimName = "mukade_hold",
                m_BindPlyPos = At(go, "BindPosition", 0.7f, 0.2f).transform,
            };
        });
        // SendMessage calls MukadeAttackHoldAreaON by name, with no animation driving it.
        mukade.Attack();
        mukade.SendMessage("MukadeAttackHoldAreaON");
        Assert.True(HoldUntil(KeyCode.RightArrow, () => Of<PlayerControler>().isBinded, 1f));
        Hold(KeyCode.LeftArrow, 0.3f);
        // While she is held, Left does not move her: she stays at the bind point's world position
        // (0.7, 0.2), and her body collider is off.
        Assert.Equal(new Vector2(0.7f, 0.2f), (Vector2)Pos);
        Assert.False(Player.transform.Find("body").GetComponent<Collider2D>().enabled);

        // Six Z taps spaced 0.6 s apart must leave her held with this threshold and decrease.
        for (int i = 0; i < 6; i++)
        {
            Tap(KeyCode.Z);
            EngineHost.RunSeconds(0.6f);
        }
        Assert.True(Of<PlayerControler>().isBinded);

        // Taps one frame apart, at most eight; the loop stops as soon as she is free.
        for (int i = 0; i < 8 && Of<PlayerControler>().isBinded; i++)
        {
            Tap(KeyCode.Z);
            EngineHost.Step();
        }
        Assert.False(Of<PlayerControler>().isBinded);
        Assert.True(Player.transform.Find("body").GetComponent<Collider2D>().enabled);
        // She is given half a second after release, then must walk more than 0.5 in 0.3 s.
        EngineHost.RunSeconds(0.5f);
        float x = Pos.x;
        Hold(KeyCode.LeftArrow, 0.3f);
        Assert.True(Pos.x < x - 0.5f);
    }

    // ---------- status and area effects ----------

    [Fact]
    public void SlowStatus_FromAnEnemysBlowHalvesHerWalk_UntilItWearsOff()
    {
        EnterRoom(root =>
        {
            // The status prefab halves her walk for 1.5 s. The weapon has no knockback, so only
            // walking moves her.
            var slow = EngineHost.BuildPrefab("slow", go => go.AddComponent<Slow_Status>()).GetComponent<Slow_Status>();
            slow.statusName = "slow";
            slow.slowScaleMove = 0.5f;
            slow.time = 1.5f;
            EnemyWeapon(root, 1f, 1, knockBack: false).additiveStatus = slow;
        });
        Assert.True(HoldUntil(KeyCode.RightArrow, () => Of<HP_Status>().hp < 5, 2f));
        var players = Finder.GetManager<PlayerManager>();
        Assert.True(players.HasBadStatus());
        EngineHost.RunUntil(() => !Of<DamagedAction>().isDamaged, 60);

        // A 0.4 s walk covers 0.5 to 0.7 while slowed and 1.1 to 1.3 after, about half.
        Assert.InRange(WalkLeft(0.4f), 0.5f, 0.7f);
        // A wait of 120 frames (2 s) outlasts the status's 1.5 s.
        Assert.True(EngineHost.RunUntil(() => !players.HasBadStatus(), 120));
        Assert.InRange(WalkLeft(0.4f), 1.1f, 1.3f);
    }

    [Fact]
    public void Areas_SlowAreaSlowsHerOnlyWhileInside_ReSpawnReturnsHerFromThePit()
    {
        EnterRoom(root =>
        {
            // The slow area spans x = -2.5 to -1.5 and halves her speed there.
            var slow = Trigger(root, "SlowArea", -2f, 1f).gameObject.AddComponent<SlowArea>();
            slow.isOnlyPlayer = true;
            slow.slowRate = 0.5f;
            // The ReSpawn uses a return point at (0.5, 0) and a fall limit at y = -2.
            var respawn = At(root, "ReSpawn", 0f, 0f).AddComponent<ReSpawn>();
            respawn.m_ReSpawnTransform = At(root, "ReSpawnPoint", 0.5f, 0f).transform;
            respawn.m_StopY = At(root, "StopY", 0f, -2f).transform;
        });
        // The walks show normal speed before the area, about half speed inside it past x = -1.9,
        // and normal speed again beyond its left edge at x = -2.5.
        Assert.InRange(WalkLeft(0.2f), 0.45f, 0.65f);
        Assert.True(HoldUntil(KeyCode.LeftArrow, () => Pos.x < -1.9f, 1f));
        Assert.InRange(WalkLeft(0.2f), 0.2f, 0.35f);
        Assert.True(HoldUntil(KeyCode.LeftArrow, () => Pos.x < -2.7f, 1f));
        Assert.InRange(WalkLeft(0.2f), 0.45f, 0.65f);

        // The floor ends at x = -5, so walking on drops her into the pit below y = -1.
        Assert.True(HoldUntil(KeyCode.LeftArrow, () => Pos.y < -1f, 3f));
        // An exact float comparison: the ReSpawn puts her on the return point's x.
        Assert.True(EngineHost.RunUntil(() => Pos.x == 0.5f, 120));
        Assert.True(EngineHost.RunUntil(() => Of<GroundChecker>().isGround, 120));
    }

    // ---------- helpers ----------

    /// <summary>
    /// Loads the resident scene with a room: floor top at y = 0 from x = -5 (a pit beyond)
    /// to a wall at x = 3, the player standing at x = 0 facing right; build adds the rest.
    /// </summary>
    static void EnterRoom(Action<GameObject> build = null)
    {
        // All game scenes are registered first, then PlayerRoom's builder, which runs when the
        // scene is loaded.
        GameScenes.RegisterAll();
        SceneManager.RegisterScene("PlayerRoom", () =>
        {
            var root = GameScenes.NewRoot("Root");
            root.AddComponent<Stage>().stageParamArrays = new NORROVIO.BehaviourTree.BT_ParamArray[0];
            // The empty "enemy" child is where Enemy parents its enemies.
            GameScenes.Child(root, "enemy");
            // Floor centre (-1, -0.5), size 8 by 1: top at y = 0, from x = -5 to x = 3.
            GameScenes.NewWall(root, "Floor", new Vector2(-1f, -0.5f), new Vector2(8f, 1f));
            // Wall centre (3.25, 1.5), size 0.5 by 4: from x = 3 to 3.5, rising from y = -0.5 to
            // 3.5.
            GameScenes.NewWall(root, "Wall", new Vector2(3.25f, 1.5f), new Vector2(0.5f, 4f));
            GameScenes.BuildPlayer(root, Vector3.zero);
            GameScenes.BuildStageCamera(root, new Vector3(0f, 1f, 0f));
            build?.Invoke(root);
        });
        // The resident scene loads first and the room is added on top of it.
        SceneManager.LoadScene("Resident");
        SceneManager.LoadScene("PlayerRoom", LoadSceneMode.Additive);
        // Waits up to 600 frames for the room to be current and in game state with no change
        // running, and for InputManager setup, so key presses are read.
        Assert.True(EngineHost.RunUntil(() => Sequence != null && Sequence.GetCurrentSceneName() == "PlayerRoom"
            && Sequence.isStateGame && !Sequence.nowChanging && Finder.GetManager<InputManager>().setupOk, 600));
    }

    static GameObject At(GameObject parent, string name, float x, float y)
    {
        var go = GameScenes.Child(parent, name);
        // Set after parenting, so this is the world position whatever the parent's.
        go.transform.position = new Vector3(x, y, 0f);
        return go;
    }

    /// <summary>A trigger box standing on the floor, centred at x.</summary>
    static BoxCollider2D Trigger(GameObject parent, string name, float x, float width)
    {
        var box = At(parent, name, x, 0f).AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        box.size = new Vector2(width, 1f);
        // A height of 1 with offset 0.5 makes the box span y = 0 to 1, standing on the floor.
        box.offset = new Vector2(0f, 0.5f);
        return box;
    }

    /// <summary>An enemy standing at x with hp: its body takes weapons (hammer, arrows).</summary>
    static GameObject Enemy(GameObject root, float x, int hp)
    {
        // The enemy sits under the room's "enemy" child. Its 0.2-wide body on the EnemyBody layer,
        // carrying WeaponTarget, is what the hammer and arrows hit.
        var enemy = At(root.transform.Find("enemy").gameObject, "Enemy", x, 0f);
        enemy.AddComponent<HP_Status>().maxHP = hp;
        enemy.AddComponent<DamagedAction>();
        enemy.AddComponent<DeadAction>();
        enemy.AddComponent<AttackTarget>();
        var body = Trigger(enemy, "body", x, 0.2f);
        body.gameObject.layer = LayerMask.NameToLayer("EnemyBody");
        body.gameObject.AddComponent<WeaponTarget>();
        return enemy;
    }

    /// <summary>An enemy's attack at x hitting the player for power, knocking her away.</summary>
    static Weapon EnemyWeapon(GameObject root, float x, int power, bool knockBack = true)
    {
        var owner = At(root, "Attacker", x, 0f);
        owner.AddComponent<WeaponOwner>();
        var weapon = Trigger(owner, "weapon", x, 0.3f).gameObject.AddComponent<Weapon>();
        // PlayerOnly, with knockback of power 3 at 45 degrees along the vector from the weapon to
        // her.
        weapon.attackParameter = new AttackParameter
        {
            power = power,
            attackType = AttackParameter.AttackType.PlayerOnly,
            useKnockBack = knockBack,
            knockBackType = AttackParameter.KnockBackType.ObjectToPlayerVector,
            knockBackPower = 3f,
            knockBackDirection = 45f,
        };
        return weapon;
    }

    /// <summary>The arrow an enemy drops: it lands on the ground and is picked up on touch.</summary>
    static SupplyArrow SupplyArrowPrefab()
    {
        // The pickup trigger is 0.2 square. The "solid" child on the OnlyGround layer gives it a
        // thin box to rest on the floor.
        return EngineHost.BuildPrefab("supply_arrow", go =>
        {
            go.AddComponent<Rigidbody2D>();
            var pick = go.AddComponent<BoxCollider2D>();
            pick.isTrigger = true;
            pick.size = new Vector2(0.2f, 0.2f);
            pick.offset = new Vector2(0f, 0.1f);
            var solid = GameScenes.Child(go, "solid");
            solid.layer = LayerMask.NameToLayer("OnlyGround");
            var box = solid.AddComponent<BoxCollider2D>();
            box.size = new Vector2(0.2f, 0.05f);
            box.offset = new Vector2(0f, 0.025f);
            go.AddComponent<SupplyArrow>().supplyValue = 1;
        }).GetComponent<SupplyArrow>();
    }

    /// <summary>The enemy's hit box comes out again where the player stands.</summary>
    static void Swing(Weapon weapon)
    {
        // Deactivating for one frame, moving and reactivating makes the trigger meet her anew. Two
        // frames then let the hit register.
        weapon.gameObject.SetActive(false);
        EngineHost.Step();
        weapon.transform.position = new Vector3(Pos.x, 0f, 0f);
        weapon.gameObject.SetActive(true);
        EngineHost.RunFrames(2);
    }

    static void Hold(KeyCode key, float seconds)
    {
        Input.SetKey(key, true);
        EngineHost.RunSeconds(seconds);
        Input.SetKey(key, false);
        // One frame after release, so the release is seen before the next action.
        EngineHost.Step();
    }

    static bool HoldUntil(KeyCode key, Func<bool> condition, float seconds)
    {
        Input.SetKey(key, true);
        // The time becomes a frame count at 60 per second. Unlike Hold, no frame is stepped after
        // release.
        bool done = EngineHost.RunUntil(condition, (int)(seconds * 60f));
        Input.SetKey(key, false);
        return done;
    }

    /// <summary>How far she walks left holding the key for the time.</summary>
    static float WalkLeft(float seconds)
    {
        float x = Pos.x;
        Input.SetKey(KeyCode.LeftArrow, true);
        EngineHost.RunSeconds(seconds);
        Input.SetKey(KeyCode.LeftArrow, false);
        // Measured at release, before the three settling frames, so any slide after release is not
        // counted.
        float distance = x - Pos.x;
        EngineHost.RunFrames(3);
        return distance;
    }

    /// <summary>The highest her feet rise holding Z for the time; she is standing again afterwards.</summary>
    static float JumpHeight(float seconds)
    {
        // Starts at the floor height, 0.
        float top = 0f;
        Input.SetKey(KeyCode.Z, true);
        for (int frame = 0; frame < (int)(seconds * 60f); frame++)
        {
            EngineHost.Step();
            top = Mathf.Max(top, Pos.y);
        }
        Input.SetKey(KeyCode.Z, false);
        // Keeps tracking the peak while she falls, up to 180 frames, until she is grounded and no
        // longer jumping.
        Assert.True(EngineHost.RunUntil(() => { top = Mathf.Max(top, Pos.y); return Of<GroundChecker>().isGround && !Of<JumpAction>().isJumping; }, 180));
        Assert.Equal(0f, Pos.y, 2);
        return top;
    }
}
