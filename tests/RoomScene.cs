using System;
using System.Collections.Generic;
using NORROVIO.Start;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Rooms as the program plays them: it boots to the title, then SequenceManager.ChangeScene
/// loads a room scene built here (Root with Stage, a floor, the player, the stage camera and
/// the objects the room's serialized fields name) and RootSequence notifies its observers.
/// </summary>
public abstract class RoomScene : EngineTest
{
    protected readonly List<string> errors = new List<string>();
    protected readonly List<string> sounds = new List<string>();
    protected GameObject player;

    protected RoomScene()
    {
        // Both hooks are attached before Boot, so errors and sounds from booting are recorded as
        // well.
        Debug.Logged += OnLogged;
        AudioSource.Played += OnPlayed;
        GameScenes.RegisterAll();
        GameScenes.Boot();
        // 30 seconds is 1801 frames. Boot only counts as done when the title scene is current and
        // the sequence is in its game state.
        RunUntil(() => Sequence != null && Sequence.GetCurrentSceneName() == "Title" && Sequence.isStateGame, 30);
    }

    /// <summary>The stand-in logs what a coroutine throws: a room that played must have logged no error.</summary>
    public override void Dispose()
    {
        // The hooks are detached first so that nothing logged while the world resets counts
        // against this test.
        Debug.Logged -= OnLogged;
        AudioSource.Played -= OnPlayed;
        base.Dispose();
        // This is asserted after base.Dispose, so the world is reset and the data folder removed
        // even when the assertion fails.
        Xunit.Assert.True(errors.Count == 0, "errors logged: " + Errors);
    }

    void OnLogged(LogType type, string message)
    {
        // Only errors and exceptions fail a test; warnings and plain logs are ignored.
        if (type == LogType.Error || type == LogType.Exception) errors.Add(message);
    }

    void OnPlayed(AudioSource source, AudioClip clip)
    {
        if (clip != null) sounds.Add(clip.name);
    }

    protected static SequenceManager Sequence => Finder.GetManager<SequenceManager>();
    protected static PlayerManager Players => Finder.GetManager<PlayerManager>();
    protected static DataManager Data => Finder.GetManager<DataManager>();
    protected static UIManager UI => Finder.GetManager<UIManager>();
    protected PlayerControler Player => player.GetComponent<PlayerControler>();
    protected string Errors => string.Join("\n", errors);

    /// <summary>Registers a room: floor top at y = 0, the player at x = 0, then the event's objects.</summary>
    protected void Room(string scene, Action<GameObject> build, bool restartScene = false)
    {
        // The builder runs on every load of the scene, so player always points at the most
        // recently loaded room's player.
        SceneManager.RegisterScene(scene, () =>
        {
            var root = GameScenes.NewRoot("Root");
            var stage = root.AddComponent<Stage>();
            stage.isRestartScene = restartScene;
            stage.stageParamArrays = new NORROVIO.BehaviourTree.BT_ParamArray[0];
            // A wall centred at y = -0.5 and 1 high has its top at y = 0; 60 wide spans x = -30 to
            // 30.
            GameScenes.NewWall(root, "Floor", new Vector2(0f, -0.5f), new Vector2(60f, 1f));
            player = GameScenes.BuildPlayer(root, Vector3.zero);
            GameScenes.BuildStageCamera(root, new Vector3(0f, 1f, 0f));
            // The room's objects are built last, so they can find the player and the stage camera,
            // such as the CameraTransform in VillageBoss.
            build?.Invoke(root);
        });
    }

    /// <summary>Changes to the scene and runs until RootSequence has notified its observers.</summary>
    protected void Enter(string scene)
    {
        Sequence.ChangeScene(scene);
        Check(RunUntil(() => Sequence.GetCurrentSceneName() == scene && !Sequence.nowChanging, 20), "entering " + scene);
    }

    protected void Check(bool condition, string what)
    {
        Xunit.Assert.True(condition, what + "\n" + Errors);
    }

    protected static bool RunUntil(Func<bool> condition, float seconds)
    {
        // Seconds become frames at 60 per second plus one; for example, 5 s gives 301 frames.
        return EngineHost.RunUntil(condition, (int)(seconds * 60f) + 1);
    }

    /// <summary>Holds the key until the condition holds.</summary>
    protected static bool Hold(KeyCode key, Func<bool> condition, float seconds)
    {
        Input.SetKey(key, true);
        bool done = RunUntil(condition, seconds);
        Input.SetKey(key, false);
        // One more frame lets the release be seen before the next input, even when the condition
        // timed out.
        EngineHost.Step();
        return done;
    }

    protected static bool Is(Animator animator, string state)
    {
        return animator.GetCurrentAnimatorStateInfo(0).IsName(state);
    }

    protected static GameObject At(GameObject parent, string name, float x, float y = 0.5f)
    {
        var go = GameScenes.Child(parent, name);
        // The default y = 0.5 centres a 1-high object on the floor top.
        go.transform.position = new Vector3(x, y, 0f);
        return go;
    }

    /// <summary>A trigger box centred at (x, 0.5).</summary>
    protected static BoxCollider2D Area(GameObject parent, string name, float x, float width = 1f)
    {
        var box = At(parent, name, x).AddComponent<BoxCollider2D>();
        // A box 1 high at y = 0.5 spans y = 0 to 1, the height the player stands in.
        box.size = new Vector2(width, 1f);
        box.isTrigger = true;
        return box;
    }

    /// <summary>An enemy's weapon at x that kills the player on touch; its dead process decides what follows.</summary>
    protected static Weapon Killer(GameObject root, float x)
    {
        var owner = At(root, "Murderer", x);
        owner.AddComponent<WeaponOwner>();
        owner.AddComponent<Animator>();
        var weapon = Area(owner, "weapon", x).gameObject.AddComponent<Weapon>();
        weapon.attackParameter = new AttackParameter { power = 10, attackType = AttackParameter.AttackType.PlayerOnly };
        return weapon;
    }

    protected static Animator Anim(GameObject parent, string name, bool events = false)
    {
        var animator = GameScenes.Child(parent, name).AddComponent<Animator>();
        // VariousAnimEvent lets a test fire the clips' animation events itself through VAE_Func.
        if (events) animator.gameObject.AddComponent<VariousAnimEvent>();
        return animator;
    }
}
