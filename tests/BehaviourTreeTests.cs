using System.Linq;
using NORROVIO.BehaviourTree;
using NORROVIO.Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BehaviourTreeTests : EngineTest
{
    // An enemy's tree file as the game's editor writes it: attack when near, else face the player and walk.
    const string ChaseAndAttack = @"{""listHierarchyNode"":[
 {""name"":""Root"",""index"":0,""children"":[1]},{""name"":""Selector"",""index"":1,""children"":[2,7]},
 {""name"":""Sequence"",""index"":2,""children"":[3,4,5,6]},{""name"":""Near"",""index"":3,""children"":[]},
 {""name"":""Attack"",""index"":4,""children"":[]},{""name"":""Hit"",""index"":5,""children"":[]},
 {""name"":""Wait"",""index"":6,""children"":[]},{""name"":""Sequence"",""index"":7,""children"":[8,9,10]},
 {""name"":""Face"",""index"":8,""children"":[]},{""name"":""Walk"",""index"":9,""children"":[]},
 {""name"":""Move"",""index"":10,""children"":[]}],
""serializableData"":{
 ""dataListRoot"":{""dataList"":[{""index"":0,""data"":{}}]},
 ""dataListSelector"":{""dataList"":[{""index"":1,""data"":{}}]},
 ""dataListSequence"":{""dataList"":[{""index"":2,""data"":{},""dataGUI"":{""rect"":{""x"":0}}},{""index"":7,""data"":{},""dataGUI"":{""rect"":{""x"":300}}}]},
 ""dataListConditional_Distance"":{""dataList"":[{""index"":3,""data"":{""labelA"":""self"",""labelB"":""player"",""distanceLabel"":""attackRange"",""valueType"":1},""dataGUI"":{""rect"":{""x"":0}}}]},
 ""dataListActAnimation"":{""dataList"":[
  {""index"":4,""data"":{""typeAnim"":1,""label"":""self"",""isWaitEndAnimation"":true,""nameAnimation"":""attack"",""isMoveStop"":true,""nameResume"":""idle""},""dataGUI"":{""rect"":{""x"":100}}},
  {""index"":9,""data"":{""typeAnim"":1,""label"":""self"",""nameAnimation"":""walk""},""dataGUI"":{""rect"":{""x"":400}}}]},
 ""dataListActDirectWeapon"":{""dataList"":[{""index"":5,""data"":{""weaponLabel"":""weapon"",""targetLabel"":""player""},""dataGUI"":{""rect"":{""x"":200}}}]},
 ""dataListActTimer"":{""dataList"":[{""index"":6,""data"":{""label"":""cooldown""},""dataGUI"":{""rect"":{""x"":300}}}]},
 ""dataListActDirection"":{""dataList"":[{""index"":8,""data"":{""typeActDirection"":3,""labelTarget"":""self"",""labelObjectTo"":""player""},""dataGUI"":{""rect"":{""x"":300}}}]},
 ""dataListActMove"":{""dataList"":[{""index"":10,""data"":{""axis"":""walkSpeed""},""dataGUI"":{""rect"":{""x"":500}}}]}}}";

    [Fact]
    public void EnemyTreeFromJsonWalksToThePlayerAndAttacks()
    {
        BehaviourPlayer bp = null;
        Room(() => bp = Enemy(0f, ChaseAndAttack,
            P("weapon", TypeBase.Object, "weapon", TypeGet.ThisObject),
            P("walkSpeed", TypeBase.Float, "rand:1.5:2.25"),
            P("attackRange", TypeBase.Float, "1.2"),
            P("cooldown", TypeBase.Float, "0.75")));
        var animator = bp.GetComponent<Animator>();
        var playerHp = GameObject.FindWithTag("Player").GetComponent<HP_Status>();
        int startHp = playerHp.hp;

        bool walked = false;
        Assert.True(EngineHost.RunUntil(() =>
        {
            walked |= animator.GetCurrentAnimatorStateInfo(0).IsName("walk");
            return animator.GetCurrentAnimatorStateInfo(0).IsName("attack");
        }, 600));
        Assert.True(walked);
        Assert.InRange(bp.transform.position.x, 4.5f, 6f);
        Assert.True(EngineHost.RunUntil(() => playerHp.hp < startHp, 120));
    }

    [Fact]
    public void BehaviourPlayerStartsOnTheGroundAndRestartsItsTreeAfterDamage()
    {
        BehaviourPlayer bp = null;
        Room(() =>
        {
            bp = Enemy(0f, Tree(N("Sequence", "{}", 2, 3), Inc("a"), Wait("10")));
            bp.transform.position = new Vector3(0, 8, 0);
        }, waitForTrees: false);

        // The game runs, but the enemy is still falling.
        Assert.False(bp.isLoaded);
        Assert.True(EngineHost.RunUntil(() => bp.isLoaded, 300));
        Assert.InRange(bp.transform.position.y, 0.4f, 0.6f);
        EngineHost.RunFrames(5);
        Assert.Equal(1, Count(bp, "a"));

        // Held while damaged, then run again from the start.
        var damaged = bp.GetComponent<DamagedAction>();
        damaged.programableDamaged = true;
        EngineHost.RunFrames(5);
        Assert.Equal(1, Count(bp, "a"));
        damaged.programableDamaged = false;
        EngineHost.Step();
        Assert.Equal(2, Count(bp, "a"));
    }

    [Fact]
    public void CompositesRunTheirChildrenByTheirOwnRule()
    {
        BehaviourPlayer selector = null, multi = null, judged = null, random = null, from1 = null;
        Room(() =>
        {
            // MultiExection(judged at the end: Success once all succeed)[a, Sequence[b, wait 0.2 s]]
            judged = Enemy(-15f, Tree(N("MultiExection", "{'multiType':0,'judgeEnd':true}", 2, 3),
                Inc("a"), N("Sequence", "{}", 4, 5), Inc("b"), Wait("0.2")));
            // Selector[Sequence[a, Failure, b], c, d]
            selector = Enemy(-12f, Tree(N("Selector", "{}", 2, 6, 7), N("Sequence", "{}", 3, 4, 5),
                Inc("a"), Ret(Failure), Inc("b"), Inc("c"), Inc("d")));
            // MultiExection(Success once all succeed)[a, Sequence[b, wait 0.2 s]]
            multi = Enemy(-9f, Tree(N("MultiExection", "{'multiType':0,'resultStatus':1}", 2, 3),
                Inc("a"), N("Sequence", "{}", 4, 5), Inc("b"), Wait("0.2")));
            // RandomSelector[a, b] with the rates 0 % and 100 %
            random = Enemy(-6f, Tree(N("RandomSelector", "{'label':'rates'}", 2, 3), Inc("a"), Inc("b")),
                P("rates", TypeBase.FloatArray, "0|100"));
            // Selector_From1[flag, Sequence[a, wait 10 s]]
            from1 = Enemy(-3f, Tree(N("Selector_From1", "{}", 2, 3), IsTrue("flag"), N("Sequence", "{}", 4, 5),
                Inc("a"), Wait("10")), P("flag", TypeBase.Bool, "false"));
        });

        EngineHost.RunFrames(10);
        // The Sequence stops at the first Failure, the Selector at the first Success.
        Assert.Equal(new[] { 10, 0, 10, 0 }, Counts(selector, "a", "b", "c", "d"));
        Assert.Equal(new[] { 0, 10 }, Counts(random, "a", "b"));

        // A MultiExection keeps a finished child waiting for the others, then runs them all again.
        Assert.Equal(new[] { 1, 1 }, Counts(multi, "a", "b"));
        Assert.True(EngineHost.RunUntil(() => Count(multi, "b") == 3, 120));
        Assert.Equal(3, Count(multi, "a"));
        // So does one that judges at the end, once no child runs and none failed.
        Assert.True(EngineHost.RunUntil(() => Count(judged, "b") == 3, 120));
        Assert.Equal(3, Count(judged, "a"));

        // Selector_From1 checks from its first child every tick and drops the running branch once it passes.
        Assert.Equal(1, Count(from1, "a"));
        from1.tree.paramsControler.UpdateBool("flag", "true");
        EngineHost.Step();
        from1.tree.paramsControler.UpdateBool("flag", "false");
        EngineHost.Step();
        Assert.Equal(2, Count(from1, "a"));
    }

    [Fact]
    public void DecoratorsInvertOrRepeatTheirChild()
    {
        BehaviourPlayer invert = null, repeat = null;
        Room(() =>
        {
            // Sequence[not Failure, a, not Success, b]
            invert = Enemy(-9f, Tree(N("Sequence", "{}", 2, 4, 5, 7), Not(3), Ret(Failure), Inc("a"), Not(6), Ret(Success), Inc("b")));
            // Sequence[3 times[a], b]
            repeat = Enemy(-6f, Tree(N("Sequence", "{}", 2, 4),
                N("Decorator_Repeater", "{'typeRepeater':2,'count':'3','typeReturn':0}", 3), Inc("a"), Inc("b")));
        });

        EngineHost.RunFrames(9);
        // Invert turns Failure into Success and Success into Failure.
        Assert.Equal(new[] { 9, 0 }, Counts(invert, "a", "b"));
        Assert.Equal(new[] { 9, 3 }, Counts(repeat, "a", "b"));
    }

    [Fact]
    public void ConditionalsCheckHpDamageChanceSaveFlagAndInput()
    {
        BehaviourPlayer[] gates = null;
        Room(() => gates = new[]
        {
            Conditional(-12f, "Conditional_HP", "{'targetLabel':'player','valueLabel':'50','checkType':0,'valueType':1}"),
            Conditional(-10f, "Conditional_Status", "{'label':'player','checkType':1}"),
            Conditional(-8f, "Conditional_Random", "{'value':'0'}"),
            Conditional(-6f, "Conditional_Random", "{'value':'100'}"),
            Conditional(-4f, "Conditional_SaveFlag", "{'guid':'flag-door','typeOnOff':0}"),
            Conditional(-2f, "Conditional_Input", "{'inputType':0}"),
        });
        var player = GameObject.FindWithTag("Player");

        EngineHost.RunFrames(3);
        Assert.Equal(new[] { 0, 0, 0, 3, 0, 0 }, gates.Select(g => Count(g, "a")));

        player.GetComponent<HP_Status>().hp = 2;   // 40 % of 5
        player.GetComponent<DamagedAction>().programableDamaged = true;
        Finder.GetManager<DataManager>().saveData.SetFlag("flag-door", true);
        Input.SetKey(KeyCode.X, true);              // Attack
        EngineHost.Step();
        Assert.Equal(new[] { 1, 1, 0, 4, 1, 1 }, gates.Select(g => Count(g, "a")));

        static BehaviourPlayer Conditional(float x, string type, string data)
            => Enemy(x, Tree(N("Sequence", "{}", 2, 3), N(type, data), Inc("a")));
    }

    [Fact]
    public void ActionsWaitThenSpawnPlayASoundAndDestroyTheirTarget()
    {
        BehaviourPlayer bp = null;
        GameObject crate = null;
        var shot = EngineHost.BuildPrefab("Shot", go => go.AddComponent<BoxCollider2D>().isTrigger = true);
        Room(() =>
        {
            crate = new GameObject("Crate");
            // Sequence[wait 0.5 s, shot at the weapon, sound, destroy the crate, a, wait 0.25 s]
            bp = Enemy(0f, Tree(N("Sequence", "{}", 2, 3, 4, 5, 6, 7), Wait("0.5"),
                    N("ActInstantiate", "{'label':'shot','positionLabel':'weapon'}"),
                    N("ActPlaySound", "{'label':'se','soundType':1}"),
                    N("ActDestroy", "{'useLabel':true,'label':'crate'}"), Inc("a"), Wait("0.25")),
                new BT_Param { label = "shot", typeBase = TypeBase.Reference, refsObject = shot },
                new BT_Param { label = "se", typeBase = TypeBase.Reference, refsObject = GameScenes.Clip("se_hit") },
                P("weapon", TypeBase.Object, "weapon", TypeGet.ThisObject),
                P("crate", TypeBase.Object, "Crate", TypeGet.FindWithName));
        });

        EngineHost.RunSeconds(0.4f);
        Assert.Null(GameObject.Find("Shot(Clone)"));
        Assert.True(crate != null);
        EngineHost.RunSeconds(0.2f);
        Assert.Equal(new Vector3(0.5f, 0.5f, 0), GameObject.Find("Shot(Clone)").transform.position);
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying && s.clip.name == "se_hit");
        Assert.True(crate == null);
        Assert.Equal(1, Count(bp, "a"));

        // On the next pass the crate is already gone: the enemy itself stays.
        EngineHost.RunSeconds(0.8f);
        Assert.True(bp != null);
        Assert.Equal(2, Count(bp, "a"));
    }

    [Fact]
    public void ActChangeSceneTakesTheGameToTheNamedRoom()
    {
        SceneManager.RegisterScene("BtNext", () => GameScenes.NewRoot("BtNext").AddComponent<UI_Scene>());
        Room(() => Enemy(0f, Tree(N("Sequence", "{}", 2, 3), Wait("0.2"), N("ActChangeScene", "{'sceneName':'BtNext'}"))));

        var sequence = Finder.GetManager<SequenceManager>();
        Assert.True(EngineHost.RunUntil(() => sequence.GetCurrentSceneName() == "BtNext" && sequence.isStateGame, 600));
        Assert.Null(GameObject.Find("Enemy"));
    }

    [Fact]
    public void ManyActiveShowsSomeMatchingChildrenAndSucceedsOnceAllAreHidden()
    {
        BehaviourPlayer two = null;
        GameObject pit = null;
        Room(() =>
        {
            pit = Pit("Pit");
            two = Enemy(-9f, ShowHoles("Pit", "2"), P("Pit", TypeBase.Object, "Pit", TypeGet.FindWithName));
        });

        EngineHost.RunFrames(3);
        Assert.Equal(2, Shown(pit));
        Assert.True(pit.transform.Find("Rock").gameObject.activeSelf);
        Assert.Equal(0, Count(two, "a"));

        foreach (var hole in pit.GetComponentsInChildren<Transform>().Where(t => t.name.StartsWith("Hole")))
            hole.gameObject.SetActive(false);
        EngineHost.Step();
        Assert.Equal(1, Count(two, "a"));

        static GameObject Pit(string name)
        {
            var pit = new GameObject(name);
            foreach (var child in new[] { "Hole1", "Hole2", "Hole3", "Rock" }) GameScenes.Child(pit, child);
            return pit;
        }
        static int Shown(GameObject pit) => pit.GetComponentsInChildren<Transform>().Count(t => t.name.StartsWith("Hole"));
        static string ShowHoles(string pit, string count) => Tree(N("Sequence", "{}", 2, 3),
            N("Special_ManyActive", $"{{'label':'{pit}','regex':'^hole','activeCountLabel':'{count}'}}"), Inc("a"));
    }

    [Fact]
    public void ParameterLabelsDrawRandomValuesTakeLiteralNumbersAndUpdateArrays()
    {
        BehaviourPlayer bp = null;
        Room(() => bp = Enemy(0f, Tree(N("Sequence", "{}", 2, 3),
                N("ActSetParameter", "{'label':'rates','type':2,'path':'1.5|2.5','setType':1}"), Wait("10")),
            P("speed", TypeBase.Float, "rand:0.125:0.375"),
            P("shots", TypeBase.Integer, "rand:3:5"),
            P("rates", TypeBase.FloatArray, "30|70")));
        EngineHost.Step();
        var labels = bp.tree.paramsControler;

        // "rand:a:b" draws again on every read: floats within [a, b], integers from a to b inclusive.
        var speeds = Enumerable.Range(0, 50).Select(_ => labels.GetObject<float>("speed")).ToArray();
        Assert.All(speeds, v => Assert.InRange(v, 0.125f, 0.375f));
        Assert.True(speeds.Distinct().Count() > 1);
        Assert.Equal(new[] { 3, 4, 5 }, Enumerable.Range(0, 50).Select(_ => labels.GetObject<int>("shots")).Distinct().OrderBy(v => v));

        // A number where a label is expected stands for itself (the room has no Stage).
        Assert.Equal(2.5f, labels.GetObject<float>("2.5"));
        Assert.Equal(7, labels.GetObject<int>("7"));

        // ActSetParameter added to each element of the array.
        Assert.Equal(new[] { 31.5f, 72.5f }, labels.GetObject<float[]>("rates"));
    }

    // ---- scene

    /// <summary>The resident scene and a room (floor, player at x = 6, what build makes), run until the game
    /// state and, unless told otherwise, until every tree is loaded.</summary>
    static void Room(System.Action build, bool waitForTrees = true)
    {
        GameScenes.RegisterAll();
        SceneManager.RegisterScene("BtRoom", () =>
        {
            var root = GameScenes.NewRoot("BtRoom");
            root.AddComponent<UI_Scene>();
            GameScenes.NewWall(root, "Floor", new Vector2(0, -0.5f), new Vector2(40f, 1f));
            GameScenes.BuildPlayer(root, new Vector3(6, 0, 0));
            build();
        });
        SceneManager.LoadScene("Resident");
        SceneManager.LoadScene("BtRoom", LoadSceneMode.Additive);
        Assert.True(EngineHost.RunUntil(() => Finder.GetManager<SequenceManager>().isStateGame, 600));
        if (waitForTrees)
            Assert.True(EngineHost.RunUntil(() => Object.FindObjectsOfType<BehaviourPlayer>().All(bp => bp.isLoaded), 60));
    }

    /// <summary>An enemy on the floor at x running the tree file json. Besides the labels given its tree
    /// knows "self", "player" and the counters "a" to "d" (0).</summary>
    static BehaviourPlayer Enemy(float x, string json, params BT_Param[] labels)
    {
        var enemy = new GameObject("Enemy") { layer = LayerMask.NameToLayer("EnemyBody") };
        enemy.transform.position = new Vector3(x, 0.5f, 0);
        enemy.AddComponent<Rigidbody2D>();
        enemy.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 1f);
        enemy.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController("enemy",
            new AnimationClip("idle", 1f), new AnimationClip("walk", 0.8f), new AnimationClip("attack", 0.5f));
        // The feet: line casts 0.2 long under both edges, as the prefab serializes them.
        var feet = GameScenes.Child(enemy, "GroundPoint");
        feet.transform.localPosition = new Vector3(0, -0.45f, 0);
        feet.AddComponent<BoxCollider2D>().isTrigger = true;
        JsonUtility.FromJsonOverwrite("{'arrayCheckPosition':[{'x':-0.3,'y':0.05},{'x':0.3,'y':0.05}],'lineSize':0.2}".Replace('\'', '"'),
            feet.AddComponent<GroundPoint>());
        enemy.AddComponent<Rigidbody2D_Controler>();
        enemy.AddComponent<DirectionHandler>();
        enemy.AddComponent<MoveAction>();
        enemy.AddComponent<WeaponOwner>();
        enemy.AddComponent<DamagedAction>();
        var weapon = GameScenes.Child(enemy, "weapon");
        weapon.transform.localPosition = new Vector3(0.5f, 0, 0);
        weapon.AddComponent<Weapon>().attackParameter = new AttackParameter { power = 1, attackType = AttackParameter.AttackType.Opposite };

        var array = ScriptableObject.CreateInstance<BT_ParamArray>();
        array.name = "EnemyParams";
        array.array = new[] { P("self", TypeBase.Object, "", TypeGet.ThisObject), P("player", TypeBase.Object, "", TypeGet.Player) }
            .Concat("abcd".Select(c => P(c.ToString(), TypeBase.Integer, "0"))).Concat(labels).ToArray();
        var bp = enemy.AddComponent<BehaviourPlayer>();
        bp.jsonFile = new TextAsset(json);
        bp.bt_paramArrays = new[] { array };
        return bp;
    }

    static BT_Param P(string label, TypeBase type, string path, TypeGet get = TypeGet.None)
        => new BT_Param { label = label, typeBase = type, path = path, typeGet = get };

    static int Count(BehaviourPlayer bp, string label) => bp.tree.paramsControler.GetObject<int>(label);

    static int[] Counts(BehaviourPlayer bp, params string[] labels) => labels.Select(l => Count(bp, l)).ToArray();

    // ---- tree files

    const int Success = 1, Failure = 2;

    /// <summary>A tree file as the editor writes it: node 0 is the Root over node 1, node i is nodes[i - 1]
    /// (data in single quotes); siblings lie left to right in index order.</summary>
    static string Tree(params (string type, string data, int[] kids)[] nodes)
    {
        var all = new[] { N("Root", "{}", 1) }.Concat(nodes).Select((n, i) => (n.type, n.data, n.kids, i)).ToArray();
        var hierarchy = all.Select(n => $"{{'name':'{n.type}','index':{n.i},'children':[{string.Join(",", n.kids)}]}}");
        var data = all.GroupBy(n => n.type).Select(g => $"'dataList{g.Key}':{{'dataList':[" + string.Join(",",
            g.Select(n => $"{{'index':{n.i},'data':{n.data},'dataGUI':{{'rect':{{'x':{n.i * 10}}}}}}}")) + "]}");
        return $"{{'listHierarchyNode':[{string.Join(",", hierarchy)}],'serializableData':{{{string.Join(",", data)}}}}}".Replace('\'', '"');
    }

    static (string type, string data, int[] kids) N(string type, string data = "{}", params int[] kids) => (type, data, kids);

    /// <summary>Adds 1 to the integer label.</summary>
    static (string type, string data, int[] kids) Inc(string label) => N("ActSetParameter", $"{{'label':'{label}','type':5,'path':'1','setType':1}}");

    static (string type, string data, int[] kids) Ret(int status) => N("Conditional_SimpleReturn", $"{{'typeStatus':{status}}}");

    static (string type, string data, int[] kids) Not(int child) => N("Decorator_ReturnValue", "{'typeReturn':2}", child);

    /// <summary>Waits the seconds, given as a literal label.</summary>
    static (string type, string data, int[] kids) Wait(string seconds) => N("ActTimer", $"{{'label':'{seconds}'}}");

    /// <summary>Succeeds while the bool label is true.</summary>
    static (string type, string data, int[] kids) IsTrue(string label) => N("Conditional_Status", $"{{'label':'{label}','checkType':2}}");
}
