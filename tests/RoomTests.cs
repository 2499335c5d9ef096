/*
 * Drives one room per region through its scripted event in an engine world built in code. Each
 * test registers one or more scenes with Room, whose callback builds objects under root and fills
 * the room component's fields, then loads one with Enter. Progress comes from simulated input
 * (Tap, Hold) and frame stepping (RunUntil, EngineHost.RunSeconds), each bounded wait paired with
 * a message given to Check. Results are read from animator states through Is and from static game
 * state such as Sequence, Player, UI and Data.StageHash. Cage1Room and SleepUntilThePriestsMagic
 * serve both Cage1 tests, and the second needs the first to have run and Enter to have loaded the
 * room.
 */
using DeadProcess;
using Enemy.Laboratory;
using NORROVIO.Start;
using UnityEngine;
using Xunit;

/// <summary>
/// One room of each region playing its event from its start to its result (scene changed,
/// boss started and flag saved, game over) when its trigger happens.
/// </summary>
public class RoomTests : RoomScene
{
    /// <summary>
    /// Puts a new T on the GameObject that GameScenes.Child returns for root and T's type name, so
    /// Add&lt;Sanctuary9&gt; passes "Sanctuary9".
    /// </summary>
    static T Add<T>(GameObject root) where T : Component
    {
        return GameScenes.Child(root, typeof(T).Name).AddComponent<T>();
    }

    [Fact]
    public void Sanctuary9_TheSlugSwallowsThePlayer_TheEyeOpens_ThenSanctuary10()
    {
        // Declared outside the Room callback so that the builder can store into them and the test
        // body can read them after Enter has run it.
        Sanctuary9 room = null;
        Animator slug = null, eye = null;
        Room("Sanctuary9", root =>
        {
            room = Add<Sanctuary9>(root);
            // The slug's animator is set up with events, which is what lets the test fire the
            // attack clip's event by hand further down.
            room.m_SlugAnimator = slug = Anim(root, "Slug", events: true);
            // The attack and damage areas are children of the slug, not of root, so they sit with
            // the slug.
            room.m_SlugAttackCollider = Area(slug.gameObject, "AttackStart", 2f);
            room.m_SlugDamegeCollider = Area(slug.gameObject, "AttackHit", 2f);
            room.m_NightmareEyeAnimator = eye = Anim(root, "NightmareEye");
            room.m_MainSprite = new Sprite { name = "stand_slug_room" };
            room.m_BGM = GameScenes.Clip("bgm_home");
        });
        Enter("Sanctuary9");
        // Both the shooting and the hammer are expected to be locked as soon as the room is
        // entered, before any input.
        Assert.True(Player.DisableShoot && Player.DisableHammer);
        Assert.Equal("stand_slug_room", UI.UiLabine.deadImage.sprite.name);

        // Holding right walks the player toward the slug until its animator reaches "hold_attack",
        // with a limit of 5.
        Check(Hold(KeyCode.RightArrow, () => Is(slug, "hold_attack"), 5), "the slug attacks when the player comes near");
        slug.GetComponent<VariousAnimEvent>().VAE_Func("ON");    // the attack clip's event opens the bite
        Check(RunUntil(() => Player.isBinded && Is(slug, "hold_start"), 1), "the bite holds the player");
        slug.Play("hold_loop3");                                  // the controller's transition after the hold
        Check(RunUntil(() => Is(eye, "op"), 3), "the eye opens after the hold");
        Check(RunUntil(() => Sequence.changeSceneIsCalled, 3), "scene change");
        // The next scene name is checked separately, because changeSceneIsCalled only shows that a
        // change was requested.
        Assert.Equal("Sanctuary10", Sequence.GetNextSceneName());
    }

    [Fact]
    public void Laboratory6_KillingTheHolySlug_FadesOutToLaboratory5()
    {
        Room("Laboratory6", root =>
        {
            var slug = At(root, "HolySlug", 0.4f, 0f);
            slug.AddComponent<Animator>();
            // A maxHP of 1 means one hit of power 1 or more can empty it.
            slug.AddComponent<HP_Status>().maxHP = 1;
            slug.AddComponent<AttackTarget>();
            slug.AddComponent<DeadAction>();
            slug.AddComponent<DamagedAction>();
            var body = Area(slug, "body", 0.4f, 0.4f);
            // The hit box goes on the "EnemyBody" layer and gets a WeaponTarget, so the slug has a
            // body the hammer can strike.
            body.gameObject.layer = LayerMask.NameToLayer("EnemyBody");
            body.gameObject.AddComponent<WeaponTarget>();
            var room = Add<Laboratory6>(root);
            room.m_HolySlug = slug.AddComponent<HolySlug>();
            room.m_AudioClip = GameScenes.Clip("se_hit");
            // The short wait after death keeps the fade-out inside the limit of 3 given to the
            // scene-change check below.
            room.m_WaitAfterSlugDied = 0.5f;
        });
        Enter("Laboratory6");
        Assert.True(player.GetComponent<DelegatableControl>().delegated);
        // The player starts under the room's control and must be handed back before any input
        // counts.
        Check(RunUntil(() => !player.GetComponent<DelegatableControl>().delegated, 5), "the player is freed");
        // One idle second with no scene change shows that the fade-out is started by the kill and
        // not by time alone.
        EngineHost.RunSeconds(1f);
        Assert.False(Sequence.changeSceneIsCalled);

        Tap(KeyCode.X);
        // The mask animator's "dead" bool is taken as the sign that the slug died.
        Check(RunUntil(() => UI.UiLabine.maskAnimator.GetBool("dead"), 1), "the hammer kills the slug");
        Check(RunUntil(() => Sequence.changeSceneIsCalled, 3), "scene change");
        Assert.Equal("Laboratory5", Sequence.GetNextSceneName());
    }

    [Fact]
    public void Farm3Go_FirstDeath_RestartsThePlayerWithTheBrokenSword_ThenFreesTheKeys()
    {
        Farm3Go room = null;
        Room("Farm3Go", root =>
        {
            room = Add<Farm3Go>(root);
            room.m_Animator = Anim(root, "GoAnim");
            // Starts hidden. The asserts expect it playing "go1_a" on entry and hidden again once
            // the keys are freed, so the room must show and then hide it.
            room.m_Animator.gameObject.SetActive(false);
            // Restart point at x = -2, which the player's x is later compared to, to one decimal
            // place.
            room.m_RestartTransform = At(root, "Restart", -2f, 0.1f).transform;
            room.m_EventCameraTransform = At(root, "EventCamera", 5f, 1f).transform;
            room.m_SwordCameraTransform = At(root, "SwordCamera", -2f, 1f).transform;
            room.m_SwordShowTime = 0.5f;
            room.m_BeforeKeyFreeTime = 0.5f;
            room.m_PigAwakeCollider2Ds = new Collider2D[] { Area(root, "PigAwake", 25f) };
            // Only the first death animation carries this status. Its speed scale of 0.5 reappears
            // as the FarmStatus slow scale asserted at the end.
            var broken = new Farm3Go.BadStatus { m_Sprite = new Sprite { name = "broken" }, m_SpeedScale = 0.5f, m_WaitAnimStateName = "wait_broken", m_WalkAnimStateName = "walk_broken" };
            room.m_DeadAnims = new[]
            {
                new Farm3Go.DeadAnim { m_Name01 = "go1_a", m_Sprite01 = new Sprite { name = "go1" }, m_KeyTime01 = 0.5f, m_Name02 = "go1_b", m_KeyTime02 = 0.5f, m_BadStatus = broken },
                new Farm3Go.DeadAnim { m_Name01 = "go2_a", m_KeyTime01 = 0.5f, m_Name02 = "go2_b", m_KeyTime02 = 0.5f },
            };
        });
        Enter("Farm3Go");
        var cameraControl = GameObject.FindWithTag("MainCamera").GetComponent<DelegatableControl>();
        Assert.True(Player.isBinded && cameraControl.delegated);
        Assert.True(Is(room.m_Animator, "go1_a"));
        Assert.Equal("go1", UI.UiLabine.deadImage.sprite.name);
        // A dead count of 1 on entry goes with the first entry's "go1_a" state and "go1" sprite
        // asserted just above.
        Assert.Equal(1, Data.StageHash.GetInt(HashConst.StageIntConst.ID.DEAD_COUNT));

        // Two seconds lets the 0.5 key time pass before X is tapped, so the tap falls in the
        // window where the event waits for input.
        EngineHost.RunSeconds(2f);
        Tap(KeyCode.X);
        // Also waits for TransitionManager to stop animating, so the next tap is not lost in the
        // middle of a transition.
        Check(RunUntil(() => Is(room.m_Animator, "go1_b") && !Finder.GetManager<TransitionManager>().isPlayingAnimation, 30), "the second half plays");
        EngineHost.RunSeconds(1f);
        Tap(KeyCode.X);
        Check(RunUntil(() => !Sequence.IsIgnoreArrowSound, 40), "the keys are freed");
        // Player, player control and camera control must all be released together, not only the
        // keys.
        Assert.False(Player.isBinded || player.GetComponent<DelegatableControl>().delegated || cameraControl.delegated);
        Assert.Equal(-2f, player.transform.position.x, 1);
        var status = Assert.IsType<FarmStatus>(Player.additiveStatus);
        Assert.Equal(0.5f, status.m_SlowScaleMove);
        Assert.False(room.m_Animator.gameObject.activeSelf);
    }

    /// <summary>Cage1: the bed at x = 2, the priest and his magic, whose weapon's death leads to "GoCage1"; "left" at x = -3.</summary>
    void Cage1Room()
    {
        // The CageStatus prefab sets a slow move scale of 0.5, and the room gets a reference to it
        // that is applied to the player on entry.
        var cage = EngineHost.BuildPrefab("CageStatus", go => go.AddComponent<CageStatus>().m_SlowScaleMove = 0.5f);
        Room("Cage1", root =>
        {
            var room = Add<Cage1>(root);
            room.m_CageStatus = cage.GetComponent<CageStatus>();
            room.m_OpSoundAnimator = Anim(root, "OpSound");
            room.m_FadeInTime = 1f;
            room.m_SleepArea = Area(root, "Bed", 2f);
            // The bed's SpriteRenderer being enabled is what SleepUntilThePriestsMagic reads as
            // "the bed is shown".
            room.m_SleepArea.gameObject.AddComponent<SpriteRenderer>();
            room.m_EventStartTime = 1f;
            room.m_PriestAnimator = Anim(root, "Priest", events: true);
            room.m_MagicAnimator = Anim(root, "Magic", events: true);
            room.m_PriestFadeInTIme = 1f;
            // The exit at x = 4 leads to "Cage2". It is expected to start disabled and to be
            // enabled only after the player wakes.
            room.m_ColliderChangeScene = Area(root, "Exit", 4f);
            var exit = room.m_ColliderChangeScene.gameObject.AddComponent<ChangeScene>();
            exit.sceneName = "Cage2";
            room.m_MagicAnimator.gameObject.AddComponent<WeaponOwner>();
            // This weapon is on the magic's object, next to a WeaponOwner. Its PlayerOnly attack
            // of power 10 and its SceneChangeAndDeadProcess to "GoCage1" form the death path of
            // the second Cage1 test.
            room.m_MustDieWeapon = room.m_MagicAnimator.gameObject.AddComponent<Weapon>();
            room.m_MustDieWeapon.attackParameter = new AttackParameter { power = 10, attackType = AttackParameter.AttackType.PlayerOnly };
            room.m_MustDieWeapon.gameObject.AddComponent<SceneChangeAndDeadProcess>().param = new SceneChangeAndDead.Param { targetScene = "GoCage1" };
            At(root, "left", -3f, 0f).AddComponent<ScenePosition>().positionName = "left";
        });
    }

    /// <summary>The player lies down on the bed once the keys are freed, and sleeps until the priest casts his magic.</summary>
    Cage1 SleepUntilThePriestsMagic()
    {
        // Finds the room at run time rather than taking it as a parameter, because Cage1Room does
        // not return it.
        var room = Object.FindObjectOfType<Cage1>();
        var input = Finder.GetManager<InputManager>();
        // Input stays ignored during the opening fade, so the walk waits for it first, with a
        // limit of 20.
        Check(RunUntil(() => !input.ignoreInput, 20), "the keys are freed after the opening");
        Check(Hold(KeyCode.RightArrow, () => room.m_SleepArea.GetComponent<SpriteRenderer>().enabled, 5), "the bed is shown");
        Tap(KeyCode.X);
        // Tapping X at the bed is expected to start "labiane_sleep_in" and lock movement right
        // away, within the same frame step.
        Assert.True(Is(Player.animator, "labiane_sleep_in") && Player.DisableMove);
        Check(RunUntil(() => Is(room.m_PriestAnimator, "cage_magick"), 15), "the priest comes");
        return room;
    }

    [Fact]
    public void Cage1_WakingUpBeforeThePriestsMagic_OpensTheExitToTheNextRoom()
    {
        Cage1Room();
        Enter("Cage1");
        Assert.IsType<CageStatus>(Player.additiveStatus);
        // Entering Cage1 is expected to set LOST_WEAPON in the stage data, as well as applying
        // CageStatus.
        Assert.True(Data.StageHash.GetBool(HashConst.StageBoolConst.ID.LOST_WEAPON));
        Assert.False(Object.FindObjectOfType<Cage1>().m_ColliderChangeScene.enabled);

        var room = SleepUntilThePriestsMagic();
        // The X tap during "cage_magick" is the wake-up. The priest is expected to switch to
        // "cage_surprise" at once.
        Tap(KeyCode.X);
        Assert.True(Is(room.m_PriestAnimator, "cage_surprise"));
        Check(RunUntil(() => room.m_ColliderChangeScene.enabled && !Player.DisableMove, 3), "the exit opens");
        Check(Hold(KeyCode.RightArrow, () => Sequence.changeSceneIsCalled, 5), "the player leaves");
        Assert.Equal("Cage2", Sequence.GetNextSceneName());
        // Leaving through the exit must not go through the death path.
        Assert.False(player.GetComponent<DeadAction>().isDied);
    }

    [Fact]
    public void Cage1_ThePriestsMagicKills_GoPriestShowsTheNextPortrait_AKeyLeadsBackToCage1AtLeft()
    {
        Cage1Room();
        Room("GoCage1", root =>
        {
            var priest = Add<GoPriest>(root);
            priest.m_ArraySprite = new[] { new Sprite { name = "go1" }, new Sprite { name = "go2" }, new Sprite { name = "go3" } };
            priest.m_ArrayAnimName = new[] { "go1", "go2", "go3" };
            priest.m_Animator = Anim(root, "Labiane");
            priest.m_WaitInput = 1f;
        });
        Enter("Cage1");
        // Three deaths in a row, each one followed by GoPriest and a return to Cage1.
        for (int death = 1; death <= 3; death++)
        {
            // Firing "attack_s" by hand stands in for the magic clip's event, which sends the
            // weapon's death path to "GoCage1".
            SleepUntilThePriestsMagic().m_MagicAnimator.GetComponent<VariousAnimEvent>().VAE_Func("attack_s");   // the magic clip's event
            Check(RunUntil(() => Sequence.GetCurrentSceneName() == "GoCage1" && !Sequence.nowChanging, 20), "game over " + death);
            // Mathf.Min caps the expected count: deaths 1, 2, 3 give 1, 2, 2.
            Assert.Equal(Mathf.Min(2, death), Data.StageHash.GetInt(HashConst.StageIntConst.ID.DEAD_COUNT));
            // The portrait follows the death number, go1, go2 then go3, even while the count stays
            // at 2.
            Assert.Equal("go" + death, UI.UiLabine.deadImage.sprite.name);
            EngineHost.RunSeconds(2f);
            Tap(KeyCode.X);
            Check(RunUntil(() => Sequence.GetCurrentSceneName() == "Cage1" && !Sequence.nowChanging, 20), "GoPriest asks for \"cage1\"");
            // Back in Cage1 the player is placed at the "left" ScenePosition, x = -3.
            Assert.Equal(-3f, player.transform.position.x);
        }
    }

    [Fact]
    public void Underground3_FromItsStart_WalksThePlayerToThePriest_ThenOnToUnderground4()
    {
        Underground3 room = null;
        Room("Underground3", root =>
        {
            room = Add<Underground3>(root);
            room.m_StartArea = Area(root, "Start", 0f, 2f);
            room.m_StopArea = Area(root, "Stop", 4f);
            room.m_ToUnderground4Area = Area(root, "ToUnderground4", 8f);
            room.m_EventCameraPosition = At(root, "EventCamera", 6f, 1f).transform;
            room.m_PriestAnimator = Anim(root, "Priest");
            // A chained assignment gives all four timings the same 0.3.
            room.m_InitWaitTime = room.m_LookStartWait = room.m_CameraMoveTime = room.m_CameraMoveEndWaitTime = 0.3f;
            room.m_SceneName = "Underground4";
        });
        Enter("Underground3");
        Check(RunUntil(() => Is(room.m_PriestAnimator, "demo2"), 20), "the priest shows");
        // The player is expected to stop near the Stop area at x = 4.
        Assert.InRange(player.transform.position.x, 3f, 5f);
        Assert.True(player.GetComponent<DelegatableControl>().delegated);
        // The camera is expected at the EventCamera transform, (6, 1).
        Assert.Equal(new Vector2(6f, 1f), GameObject.FindWithTag("MainCamera").GetComponent<CameraTransform>().position);
        Check(RunUntil(() => Sequence.changeSceneIsCalled, 20), "scene change");
        Assert.Equal("Underground4", Sequence.GetNextSceneName());
    }

    [Fact]
    public void VillageBoss_FirstVisit_OpensTheCurtain_TheBabyCries_TheBattleStartsAndTheFlagIsSaved()
    {
        VillageBoss room = null;
        BabyDan baby = null;
        Room("VillageBoss", root =>
        {
            Area(root, "force_back_area", -20f);
            var b = At(root, "BabyDan", 15f, 0f);
            b.AddComponent<Rigidbody2D>();
            b.AddComponent<Animator>();
            // The baby's remaining parts are added by Type through AddComponent(Type), in the
            // order listed.
            foreach (var type in new[] { typeof(Rigidbody2D_Controler), typeof(GroundChecker), typeof(DirectionHandler), typeof(HP_Status),
                typeof(DeadAction), typeof(DamagedAction), typeof(AttackTarget), typeof(WeaponOwner), typeof(MoveAction), typeof(JumpAction) })
                b.AddComponent(type);
            baby = b.AddComponent<BabyDan>();
            baby.m_WeekPointAnchor = At(b, "anchor", 15f).AddComponent<SpriteRenderer>().transform;
            baby.m_WalkBackArea = Area(b, "walkback", 15f, 3f);
            baby.m_AttackThinkArea = Area(b, "think", 15f, 3f);
            baby.m_MyBodyCollider = Area(b, "body", 15f, 2f);
            baby.m_WaitTime = new Vector2(1f, 2f);

            room = Add<VillageBoss>(root);
            room.m_BabyDan = baby;
            room.m_CurtainAnimator = Anim(root, "Curtain");
            room.m_BeginEventCollision = Area(root, "Begin", 2f);
            room.m_MoveEndCollision = Area(root, "MoveEnd", 5f);
            // Takes the first CameraTransform found under root, or null if there is none.
            room.m_CameraTrans = root.GetComponentInChildren<CameraTransform>();
            room.m_CameraMovePosition = At(root, "CameraTo", 10f, 2f).transform;
            room.m_CameraMoveTime = room.m_WaitPlayCurtain = room.m_WaitTimeBeforeCry = room.m_CryEndTime = 0.3f;
            // Both sounds share one clip.
            room.m_AudioClipCurtain = room.m_AudioClipBabyCry = GameScenes.Clip("se_hit");
            room.m_ShakeCameraParam = new ShakeCameraParam();
            room.m_ContinuePosition = At(root, "Continue", 8f).transform;
            room.m_BGM = GameScenes.Clip("bgm_home");
        });
        Enter("VillageBoss");
        // The boss must report its setup complete before walking in.
        Check(RunUntil(() => baby.IsSetupComplete, 2), "the boss is set up");
        Assert.True(Is(room.m_CurtainAnimator, "default"));

        // Holding right reaches the Begin area at x = 2, which hands the player to the event.
        Check(Hold(KeyCode.RightArrow, () => player.GetComponent<DelegatableControl>().delegated, 5), "the event takes the player");
        Check(RunUntil(() => Is(room.m_CurtainAnimator, "curtain_open"), 10), "the curtain opens");
        // The player is expected to have been moved near the MoveEnd area at x = 5 by the time the
        // curtain opens.
        Assert.InRange(player.transform.position.x, 4f, 6f);
        Check(RunUntil(() => Is(baby.GetComponent<Animator>(), "cry"), 5), "the baby cries");
        Check(RunUntil(() => Data.saveData.IsFlag(FlagID.EndBossEvent), 5), "the flag is saved");
        // Saving the flag is expected to come with handing control back.
        Assert.False(player.GetComponent<DelegatableControl>().delegated);
        Assert.Contains("bgm_home", sounds);
    }

    [Fact]
    public void GameOverCutscene_TheMukadesBlowLeadsToLaboratory4Go_WhichPlaysItsDeath_ThenGameOver()
    {
        Room("Laboratory4", root =>
        {
            var weapon = Killer(root, 1f);
            // On death this weapon only changes the scene, after 0.5, and sets the game-over state
            // to "mukade".
            weapon.gameObject.AddComponent<SceneChangeAndDeadProcess>().param = new SceneChangeAndDead.Param
            {
                targetScene = "Laboratory4Go", mode = SceneChangeAndDead.Mode.OnlyChange, beforeChangeTime = 0.5f,
                m_IsSetGameOverState = true, m_GameOverStateString = "mukade",
            };
        });
        Laboratory4Go.Data kaodango = null, mukadeGo = null;
        Room("Laboratory4Go", root =>
        {
            var room = Add<Laboratory4Go>(root);
            kaodango = new Laboratory4Go.Data { m_DataName = "kaodango", m_Animator = Anim(root, "Kaodango"), m_ProcType = Laboratory4Go.ProcType.Kaodango };
            // Of the two entries, the test expects the one whose m_DataName matches the game-over
            // string "mukade" to play and the other to stay hidden.
            mukadeGo = new Laboratory4Go.Data { m_DataName = "mukade", m_Animator = Anim(root, "Mukade"), m_ProcType = Laboratory4Go.ProcType.Mukade,
                m_Sprite = new Sprite { name = "mukade1" }, m_Sprite2 = new Sprite { name = "mukade2" } };
            room.m_Datas = new[] { kaodango, mukadeGo };
            room.m_Go1_InputTime = 1f;
        });
        Enter("Laboratory4");
        Check(Hold(KeyCode.RightArrow, () => player.GetComponent<DeadAction>().isDied, 5), "the mukade's blow kills");
        Check(RunUntil(() => Sequence.GetCurrentSceneName() == "Laboratory4Go" && !Sequence.nowChanging, 10), "Laboratory4Go loads");
        Assert.False(kaodango.m_Animator.gameObject.activeSelf);
        Assert.True(Is(mukadeGo.m_Animator, "go1") && Player.isBinded);
        Assert.Equal("mukade1", UI.UiLabine.deadImage.sprite.name);
        // By the time Laboratory4Go has loaded, the game-over name is expected to be cleared.
        Assert.Equal("", Data.StageHash.GetString(HashConst.StageStringConst.ID.GAMEOVER_NAME));

        // 1.5 seconds passes the 1-second m_Go1_InputTime, so the X tap is accepted.
        EngineHost.RunSeconds(1.5f);
        Tap(KeyCode.X);
        Check(RunUntil(() => Is(mukadeGo.m_Animator, "go2"), 20), "the second half plays");
        Assert.Equal("mukade2", UI.UiLabine.deadImage.sprite.name);
        Check(RunUntil(() => Players.isGameOver, 10), "game over");
    }
}
