/*
 * Tests for the rules enemies rely on, run on a headless engine through EngineHost.
 * EnemyRoomTest.Room registers an "EnemyRoom" scene, loads it additively over "Resident", and
 * blocks until the SequenceManager reports the game state. The scene's builder fills the "enemy"
 * holder through a callback, which the tests use to capture the objects they then drive and
 * inspect. Body, Area and Arm assemble enemy parts, and Strike, AssertActsNoMore and PlayerHP act
 * on or read the Player field set while the scene loads, so every one of these needs Room to have
 * run first.
 */
using System;
using System.Linq;
using NORROVIO.AnimationSupport.Function;
using NORROVIO.Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// A stage room the enemies stand in: the start program's resident scene (managers, key
/// config) and a stage with a floor, the "enemy" holder, the player and the camera, run
/// until the game state, so that EnemyManager, the sequence's observers and the player's
/// keys work as in the game.
/// </summary>
public abstract class EnemyRoomTest : EngineTest
{
    /// <summary>
    /// Assigned inside the EnemyRoom builder, so it stays null until Room has loaded the scene.
    /// </summary>
    protected GameObject Player;

    /// <summary>
    /// Reads the current hp, not maxHP, from the player's HP_Status; it throws before Room has run
    /// because Player is still null.
    /// </summary>
    protected int PlayerHP => Player.GetComponent<HP_Status>().hp;

    /// <summary>Builds the room; <paramref name="build"/> fills the "enemy" holder.</summary>
    protected void Room(Vector3 playerAt, Action<GameObject> build)
    {
        GameScenes.RegisterAll();
        // The lambda is only registered here and runs when the scene loads, so build, Player and
        // any locals the callback captures are set only after the LoadScene calls below.
        SceneManager.RegisterScene("EnemyRoom", () =>
        {
            var root = GameScenes.NewRoot("Root");
            var stage = root.AddComponent<Stage>();
            stage.noWaitGround = true;
            stage.stageParamArrays = new NORROVIO.BehaviourTree.BT_ParamArray[0];
            // A wall 1 unit tall centred at y = -0.5 has its top edge at y = 0, so the player and
            // enemies placed at y = 0 stand on its surface, across 100 units of width.
            GameScenes.NewWall(root, "Ground", new Vector2(0, -0.5f), new Vector2(100f, 1f));
            var clipArea = GameScenes.Child(root, "ClipArea").AddComponent<ClipArea>();
            clipArea.transform.position = new Vector3(0, 1, 0);
            clipArea.width = 100;
            clipArea.height = 3;
            Player = GameScenes.BuildPlayer(root, playerAt);
            // The camera starts above the player at y = 1, with x taken from playerAt, so culling
            // begins from wherever the player is placed.
            GameScenes.BuildStageCamera(root, new Vector3(playerAt.x, 1, 0));
            // Enemies created under this child are the ones the callback builds; it runs after
            // Player exists, so build can rely on the player being in the scene.
            build(GameScenes.Child(root, "enemy"));
        });
        SceneManager.LoadScene("Resident");
        // Additive keeps the resident managers loaded beside the stage, which the wait below
        // needs.
        SceneManager.LoadScene("EnemyRoom", LoadSceneMode.Additive);
        // The null-conditional lets the wait continue while the SequenceManager does not exist
        // yet, since null == true is false; if the limit of 2000 passes first, the assert fails
        // the test.
        Assert.True(EngineHost.RunUntil(() => Finder.GetManager<SequenceManager>()?.isStateGame == true, 2000));
    }

    /// <summary>An enemy under <paramref name="parent"/>, tagged Enemy for EnemyManager.</summary>
    protected static GameObject Enemy(GameObject parent, string name, Vector3 at, int hp)
    {
        // The third argument gives the object its tag, which is how EnemyManager picks it up.
        var enemy = GameScenes.Child(parent, name, "Enemy");
        enemy.transform.position = at;
        Body(enemy, hp);
        return enemy;
    }

    /// <summary>What every enemy prefab holds: a flying body, HP, damage and death, a "body" target.</summary>
    protected static void Body(GameObject enemy, int hp)
    {
        // A gravity scale of 0 keeps the body from falling, which matches the Fly mode set below.
        enemy.AddComponent<Rigidbody2D>().gravityScale = 0;
        enemy.AddComponent<Animator>();
        enemy.AddComponent<DirectionHandler>();
        enemy.AddComponent<MoveAction>().skyRate = 1;
        enemy.AddComponent<Rigidbody2D_Controler>().mode = Rigidbody2D_Controler.Mode.Fly;
        enemy.AddComponent<HP_Status>().maxHP = hp;
        enemy.AddComponent<DamagedAction>();
        enemy.AddComponent<DeadAction>();
        enemy.AddComponent<AttackTarget>();
        enemy.AddComponent<WeaponOwner>();
        // An offset of 0.3 with a height of 0.6 spans y 0 to 0.6 relative to the enemy, so the hit
        // box rests on the enemy's origin.
        var body = Area(enemy, "body", new Vector2(0.4f, 0.6f), new Vector2(0, 0.3f));
        body.gameObject.layer = LayerMask.NameToLayer("EnemyBody");
        body.gameObject.AddComponent<WeaponTarget>();
    }

    /// <summary>A trigger box on a child of <paramref name="parent"/>.</summary>
    protected static BoxCollider2D Area(GameObject parent, string name, Vector2 size, Vector2 offset, bool enabled = true)
    {
        var box = GameScenes.Child(parent, name).AddComponent<BoxCollider2D>();
        box.size = size;
        box.offset = offset;
        box.isTrigger = true;
        // Passing enabled = false creates the box switched off, for colliders that a script turns
        // on later.
        box.enabled = enabled;
        return box;
    }

    /// <summary>A hit box that hurts the player by <paramref name="power"/>.</summary>
    protected static Collider2D Arm(Collider2D box, int power)
    {
        box.gameObject.AddComponent<Weapon>().attackParameter = new AttackParameter
        {
            power = power,
            attackType = AttackParameter.AttackType.Opposite,
        };
        // Returning the same collider lets callers wrap Area in Arm in one expression.
        return box;
    }

    /// <summary>
    /// Checks only layer 0, by state name, against the state currently playing.
    /// </summary>
    protected static bool Is(GameObject go, string state) =>
        go.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);

    /// <summary>An animation event of the enemy's current clip, sent by name as the Animator does.</summary>
    protected static void AnimEvent(GameObject enemy, string function) =>
        enemy.SendMessage(function, new AnimationEvent
        {
            functionName = function,
            animatorStateInfo = enemy.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0),
        });

    /// <summary>A dead enemy starts no new move: its animation state and the player's HP stay.</summary>
    protected void AssertActsNoMore(GameObject enemy)
    {
        // Snapshots the layer-0 state hash and the player's hp before waiting. A state that
        // changes and then returns to the same hash within the two seconds would still pass.
        int state = enemy.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).shortNameHash;
        int hp = PlayerHP;
        EngineHost.RunSeconds(2f);
        Assert.Equal(state, enemy.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).shortNameHash);
        Assert.Equal(hp, PlayerHP);
    }

    /// <summary>The player steps up to the left of <paramref name="target"/> and swings her hammer (X).</summary>
    protected void Strike(GameObject target)
    {
        // Waits up to 120 for the player to leave her damaged state; the result is not checked, so
        // the strike goes ahead either way.
        EngineHost.RunUntil(() => !Player.GetComponent<DamagedAction>().isDamaged, 120);
        // The player is placed 0.3 left of the target at floor height, so a target at x = 2 puts
        // her at x = 1.7 facing right.
        Player.GetComponent<PlayerControler>().SetPosition(new Vector2(target.transform.position.x - 0.3f, 0));
        Player.GetComponent<DirectionHandler>().Right();
        // One step lets the new position and facing apply before the key press is read.
        EngineHost.Step();
        Tap(KeyCode.X);
        // Twenty frames give the swing time to reach the target before the caller checks the
        // outcome.
        EngineHost.RunFrames(20);
    }
}

/// <summary>The rules every enemy rests on (culling, sorting, pools, spawners, bullets).</summary>
public class EnemyTests : EnemyRoomTest
{
    /// <summary>
    /// Three enemies at x = -1, 6 and 20 around a player and camera at x = 0; only the one at -1
    /// starts inside the view.
    /// </summary>
    [Fact]
    public void EnemyOffCameraStaysCulledUntilTheCameraReachesIt()
    {
        EnemyBase near = null, far = null, exempt = null;
        Room(Vector3.zero, enemies =>
        {
            near = Enemy(enemies, "near", new Vector3(-1, 0, 0), 1).AddComponent<EnemyBase>();
            far = Enemy(enemies, "far", new Vector3(6, 0, 0), 1).AddComponent<EnemyBase>();
            exempt = Enemy(enemies, "exempt", new Vector3(20, 0, 0), 1).AddComponent<EnemyBase>();
            exempt.m_IgnoreAutoEnemyDCulling = true;
            var tree = exempt.gameObject.AddComponent<NORROVIO.BehaviourTree.BehaviourPlayer>();
            // The single quotes are swapped for double quotes so the string becomes valid JSON for
            // the behaviour tree loader.
            tree.jsonFile = new TextAsset(("{'listHierarchyNode':[{'name':'Root','index':0,'children':[1]},{'name':'ActTimer','index':1,'children':[]}],"
                + "'serializableData':{'dataListRoot':{'dataList':[{'index':0,'data':{}}]},'dataListActTimer':{'dataList':[{'index':1,'data':{'label':'10'}}]}}}").Replace('\'', '"'));
            tree.bt_paramArrays = new NORROVIO.BehaviourTree.BT_ParamArray[0];
        });
        // one exempt from culling runs its tree wherever it stands
        Assert.True(EngineHost.RunUntil(() => exempt.GetComponent<NORROVIO.BehaviourTree.BehaviourPlayer>().isLoaded, 10));
        // The near one is enabled and set up, and it can be hurt. The far one is neither enabled
        // nor set up, and its DamagedAction holds cullingInvincible.
        Assert.True(near.enabled && near.IsSetupComplete);
        Assert.False(near.GetComponent<DamagedAction>().cullingInvincible);
        Assert.False(far.enabled || far.IsSetupComplete);
        Assert.True(far.GetComponent<DamagedAction>().cullingInvincible);

        // she walks right until the camera's view reaches the far one
        Input.SetKey(KeyCode.RightArrow, true);
        Assert.True(EngineHost.RunUntil(() => far.IsSetupComplete, 600));
        // The far enemy at x = 6 must set up only once she, and the camera following her, have
        // reached somewhere between x = 2 and x = 4.
        Assert.InRange(Player.transform.position.x, 2f, 4f);
        Assert.True(far.enabled);
        Assert.False(far.GetComponent<DamagedAction>().cullingInvincible);
    }

    [Fact]
    public void SeedGeneratorSpawnsUpToItsMaxAndSeedsAreSortedAfterTheEnemies()
    {
        SpriteRenderer[] enemyRenderers = null;
        Room(Vector3.zero, enemies =>
        {
            // Two enemies at x = -1 and x = 1, each with its own SpriteRenderer so that its
            // sorting order can be read.
            enemyRenderers = new[] { -1f, 1f }.Select(x =>
            {
                var enemy = Enemy(enemies, "enemy" + x, new Vector3(x, 0, 0), 1);
                enemy.AddComponent<EnemyBase>();
                return enemy.AddComponent<SpriteRenderer>();
            }).ToArray();
            var seed = EngineHost.BuildPrefab("IvySeed", go =>
            {
                go.AddComponent<SpriteRenderer>();
                go.AddComponent<Animator>();
                var ivySeed = go.AddComponent<IvySeed>();   // the prefab's first script: SeedGenerator sets up its first MonoBehaviour
                go.AddComponent<DamagedAction>();
                go.AddComponent<DeadAction>();
                go.AddComponent<WeaponOwner>();
                ivySeed.m_GroundCollider = Area(go, "ground", new Vector2(0.1f, 0.1f), Vector2.zero);
                ivySeed.m_DownSpeed = 1;
                ivySeed.m_RangeTime = 1;
            });
            var generator = GameScenes.Child(enemies, "SeedGenerator").AddComponent<SeedGenerator>();
            generator.m_Seed = seed;
            generator.m_Max = 2;
            // With a spawn interval of 0.1 to 0.2 and a maximum of 2, both seeds are due well
            // within the one second run below.
            generator.m_SpawnInterval = new Vector2(0.1f, 0.2f);
            var from = GameScenes.Child(generator.gameObject, "from");
            from.transform.position = new Vector3(0, 3, 0);
            generator.m_PosArray = new[] { from.transform };
        });
        // the scene's set-up gave each enemy renderer its own order
        Assert.Equal(new[] { 0, 1 }, enemyRenderers.Select(r => r.sortingOrder).OrderBy(o => o));

        EngineHost.RunSeconds(1f);
        var seeds = Object.FindObjectsOfType<IvySeed>();
        Assert.Equal(2, seeds.Length);
        // The seeds start at the "from" point at y = 3, so y < 3 shows they have moved down, with
        // m_DownSpeed 1.
        Assert.All(seeds, s => Assert.True(s.isSetupEnded && s.transform.position.y < 3f));
        // The seeds take orders 2 and 3, one past each of the two enemy orders.
        Assert.Equal(new[] { 2, 3 }, seeds.Select(s => s.GetComponent<SpriteRenderer>().sortingOrder).OrderBy(o => o));
    }

    [Fact]
    public void EnemyGeneratorRentsUpToItsMaxAndAgainOnceOneIsGone()
    {
        EnemyGenerator generator = null;
        Room(Vector3.zero, enemies =>
        {
            // The prefab holds only a SpriteRenderer, so any GenerateEnemy found on a rented copy
            // was added by the generator.
            var slug = EngineHost.BuildPrefab("Slug", go => go.AddComponent<SpriteRenderer>());
            generator = GameScenes.Child(enemies, "EnemyGenerator").AddComponent<EnemyGenerator>();
            generator.m_TargetArray = new[] { new EnemyGenerator.Target { m_Original = slug, m_MaxNum = 2 } };
        });
        var at = new Vector3(2, 1, 0);
        var first = generator.RentEnemy<SpriteRenderer>("Slug", at, Quaternion.identity);
        Assert.NotNull(generator.RentEnemy<SpriteRenderer>("Slug", at, Quaternion.identity));
        Assert.Equal(at, first.transform.position);
        Assert.NotNull(first.GetComponent<GenerateEnemy>());
        // The third rent returns null because m_MaxNum is 2, and an unregistered name also returns
        // null.
        Assert.Null(generator.RentEnemy<SpriteRenderer>("Slug", at, Quaternion.identity));
        Assert.Null(generator.RentEnemy<SpriteRenderer>("Unknown", at, Quaternion.identity));

        Object.Destroy(first.gameObject);
        // Object.Destroy takes effect at the end of the frame, so the step is needed before the
        // freed slot can be rented again.
        EngineHost.Step();
        Assert.NotNull(generator.RentEnemy<SpriteRenderer>("Slug", at, Quaternion.identity));
    }

    [Fact]
    public void ManyInstantiateSpawnsOnItsNodesUpToItsMax()
    {
        ManyInstantiate spawner = null;
        Room(Vector3.zero, enemies =>
        {
            var fly = EngineHost.BuildPrefab("Fly", go => go.AddComponent<SpriteRenderer>());
            spawner = GameScenes.Child(enemies, "Spawner").AddComponent<ManyInstantiate>();
            spawner.transform.position = new Vector3(-3, 1, 0);
            // Three child nodes at local y 1, 2 and 3 put the spawn points at world (-3, 2), (-3,
            // 3) and (-3, 4).
            for (int i = 1; i <= 3; i++) GameScenes.Child(spawner.gameObject, "node").transform.localPosition = new Vector3(0, i, 0);
            spawner.arrayParam = new[] { new ManyInstantiate.ObjectParam { name = "Fly", obj = fly, rate = 100 } };
            spawner.instantiateNum = 2;
            spawner.maxInstanceNum = 3;
            spawner.sustaimTime = 3;
            spawner.exectionTimeMin = 0.1f;
            spawner.exectionTimeMax = 0.2f;
        });
        // This call spawns instantiateNum, which is 2, at once; the next second adds one more, up
        // to maxInstanceNum 3.
        spawner.SustainExection();
        Assert.Equal(2, spawner._listInstance.Count);
        EngineHost.RunSeconds(1f);
        Assert.Equal(3, spawner._listInstance.Count);
        Assert.All(spawner._listInstance, fly =>
        {
            Assert.Same(spawner.transform, fly.transform.parent);
            // All nodes share the spawner's x of -3, so each fly must sit on a node.
            Assert.Equal(-3f, fly.transform.position.x);
        });

        // one is shot down: the spawner fills its place
        Object.Destroy(spawner._listInstance[0]);
        EngineHost.RunSeconds(0.5f);
        // The destroyed entry can stay in the list, but it compares equal to null under Unity's
        // overloaded ==, so only live flies are counted.
        Assert.Equal(3, spawner._listInstance.Count(fly => fly != null));
    }

    [Fact]
    public void CatapultLandsItsBulletOnTheTargetAfterTheSetTime()
    {
        Catapult catapult = null;
        GameObject stone = null, target = null;
        Room(Vector3.zero, enemies =>
        {
            stone = EngineHost.BuildPrefab("Stone", go =>
            {
                go.AddComponent<Rigidbody2D>();
                GameScenes.Child(go, "weapon").AddComponent<Weapon>();
            });
            catapult = GameScenes.Child(enemies, "Thrower").AddComponent<Catapult>();
            catapult.gameObject.AddComponent<WeaponOwner>();
            catapult.transform.position = new Vector3(-2, 1, 0);
            target = GameScenes.Child(enemies, "Target");
            target.transform.position = new Vector3(2, 1.5f, 0);
        });
        // In FixedTime mode with parameter 1, the stone thrown from (-2, 1) should reach (2, 1.5)
        // after one second, matching the RunSeconds(1f) below.
        catapult.AddList(new Catapult.Param { mode = Catapult.Mode.FixedTime, bullet = stone, target = target, parameter = 1f });
        catapult.Catapult_Fire();
        // Instantiate names the copy after the prefab with "(Clone)" appended, so Find returns the
        // thrown stone.
        var thrown = GameObject.Find("Stone(Clone)");
        Assert.Equal(new Vector3(-2, 1, 0), thrown.transform.position);

        EngineHost.RunSeconds(1f);
        // The tolerance of 0.25 allows for the simulation stepping in frames; the message prints
        // the actual position when the check fails.
        Assert.True(Vector2.Distance(thrown.transform.position, target.transform.position) < 0.25f, thrown.transform.position.ToString());
    }

    [Fact]
    public void ShotDownBulletDropsAnArrowTurnedTheWayItFlew()
    {
        GameObject bulletPrefab = null, holder = null;
        Room(Vector3.zero, enemies =>
        {
            holder = enemies;
            var arrow = EngineHost.BuildPrefab("SupplyArrow", go =>
            {
                go.AddComponent<Rigidbody2D>().gravityScale = 0;
                go.AddComponent<SupplyArrow>();
            });
            bulletPrefab = EngineHost.BuildPrefab("Bullet", go =>
            {
                // Body with 1 HP means one hammer hit is enough to shoot the bullet down.
                Body(go, 1);
                var bullet = go.AddComponent<CommonBullet>();
                bullet.m_DamageCollider = Area(go, "damage", new Vector2(0.1f, 0.1f), new Vector2(0, 0.3f));
                bullet.m_SupplyArrow = arrow.GetComponent<SupplyArrow>();
                bullet.m_SupplyPosition = go.transform;
                bullet.m_AnimationName = "burst";
            });
        });
        // a shooter fires it to the right, as the shooters do: set up, then given its speed
        var shot = Object.Instantiate(bulletPrefab, new Vector3(2, 0, 0), Quaternion.identity, holder.transform);
        shot.GetComponent<CommonBullet>().Setup();
        shot.GetComponent<Rigidbody2D>().velocity = new Vector2(0.5f, 0);

        // The bullet starts at x = 2 and keeps moving at 0.5 while Strike waits, so the hammer is
        // swung at wherever the bullet stands at that moment.
        Strike(shot);
        var dropped = Object.FindObjectsOfType<SupplyArrow>();
        Assert.Single(dropped);
        // The arrow's x scale of -1 is what the test name reads as the bullet's flight direction.
        Assert.Equal(-1f, dropped[0].transform.localScale.x);
    }

    [Fact]
    public void MoverWithoutAnimatorStillTellsWhetherItMoves()
    {
        // A bare object with no Room and no Animator checks that IsMovingLocal does not depend on
        // an Animator.
        var mover = new GameObject("Lift").AddComponent<MoveAction>();
        mover.Move(1f);
        EngineHost.Step();
        Assert.True(mover.IsMovingLocal);
        mover.Move(0f);
        EngineHost.Step();
        Assert.False(mover.IsMovingLocal);
    }

    [Fact]
    public void ParasiteShotFromItsAnimationEventGetsTheShootersIgnoreRule()
    {
        ParasiteShooterVillage shooter = null;
        Room(Vector3.zero, enemies =>
        {
            var parasite = EngineHost.BuildPrefab("Parasite", go =>
            {
                Body(go, 1);
                go.AddComponent<DamageSender>();
                var villagerParasite = go.AddComponent<VillagerParasite>();
                villagerParasite.m_GroundCollider = Area(go, "ground", new Vector2(0.2f, 0.1f), Vector2.zero);
                villagerParasite.m_HoldArea = Area(go, "hold", new Vector2(0.3f, 0.3f), Vector2.zero);
            });
            var holder = GameScenes.Child(enemies, "Shooter");
            holder.SetActive(false);   // filled as the scene serializes it, then woken
            holder.transform.position = new Vector3(-3, 0, 0);
            holder.AddComponent<Animator>();
            // While the holder is inactive, adding components and setting their fields runs before
            // their wake-up, which happens at SetActive(true).
            shooter = holder.AddComponent<ParasiteShooterVillage>();
            shooter.m_Collider = Area(holder, "area", new Vector2(0.5f, 0.5f), Vector2.zero);
            shooter.m_FallY = holder.transform;
            shooter.m_VillagerParasite = parasite.GetComponent<VillagerParasite>();
            shooter.m_AnimationName = "shoot";
            var position = GameScenes.Child(holder, "position");
            position.transform.localPosition = new Vector3(0, 2, 0);
            position.AddComponent<Animator>();
            position.AddComponent<VariousAnimEvent>();
            // A single parameter entry whose position is the child 2 units above the holder, with
            // m_FallMag 1.
            shooter.m_ParamArray = new[] { new ParasiteShooterBase.Param { m_Position = position.transform, m_FallMag = 1 } };
            holder.SetActive(true);
        });
        Assert.Null(shooter.OutParasite(1));   // its position plays the animation, whose event shoots
        // The event is sent by name through the position's VariousAnimEvent, the path an animation
        // clip would take, and this creates the single parasite found below.
        shooter.m_ParamArray[0].m_Position.GetComponent<VariousAnimEvent>().VAE_Func("OutParasite");
        var shot = Object.FindObjectsOfType<VillagerParasite>().Single();
        // The shot parasite must have received an ignore rule from the shooter, not kept a null
        // delegate.
        Assert.NotNull(shot.isIgnoreEvent);
        Assert.True(shot.isIgnoreEvent(shot.transform, null));   // above the fall line
    }
}
