/*
 * Checks the main HUD against the player's state on a small stage built on top of the resident
 * scene. Boot registers and loads that stage, waits until the sequence and time managers report
 * the game running, and then takes the UI_Canvas that UIManager exposes. Each test changes HP,
 * stamina, status, a data flag or the language, steps the engine, and reads animator states,
 * images or sprites from the HUD. The two title sprites held by the test are put into the stage's
 * title container, so Assert.Same shows which one the HUD picked.
 */
using System;
using System.Linq;
using NORROVIO.Start;
using NORROVIO_UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The HUD of the start program's "UI_Main": HP gauge, arrows, portrait, stage title.</summary>
public class HudTests : EngineTest
{
    /// <summary>
    /// Set by the Forest1 builder when that scene loads, not by Boot itself, so it is null until
    /// the load has run.
    /// </summary>
    GameObject m_Player;
    /// <summary>
    /// Read only after the boot wait and one extra step; null before Boot.
    /// </summary>
    UI_Canvas m_Hud;

    /// <summary>
    /// xUnit creates a new instance of the class for each test, so every test compares against its
    /// own pair of sprites.
    /// </summary>
    readonly Sprite m_TitleJpEn = new Sprite { name = "title_jp_en" };
    readonly Sprite m_TitleSc = new Sprite { name = "title_sc" };

    [Fact]
    public void HudFollowsHpArrowsAndDeath()
    {
        Boot();
        var hp = m_Player.GetComponent<HP_Status>();
        var stamina = m_Player.GetComponent<Stamina_Status>();
        var labine = m_Hud.labine;
        Assert.True(m_Hud.canvas.enabled);
        Assert.True(IsPlaying(m_Hud.hp.animatorHP, "HP_G"));
        // RunUntil's result is asserted, so a blink that never closes within 600 frames fails here
        // and not at a later check.
        Assert.True(EngineHost.RunUntil(() => labine.uiBlink.isClosed, 600));

        // Each HP change is followed by one Step so the HUD reads the new value in its update
        // before the animator is checked.
        hp.hp = 2;
        EngineHost.Step();
        Assert.True(IsPlaying(m_Hud.hp.animatorHP, "HP_GtoY"));
        // The second of play between the two drops keeps the green-to-yellow and yellow-to-red
        // states apart, so each is checked on its own.
        EngineHost.RunSeconds(1f);
        hp.hp = 1;
        EngineHost.Step();
        Assert.True(IsPlaying(m_Hud.hp.animatorHP, "HP_YtoR"));
        Assert.True(IsPlaying(labine.mainAnimator, "bad"));

        stamina.UseStamina(3);
        EngineHost.Step();
        // Using 3 stamina must leave exactly as many enabled arrows as the stamina that remains.
        Assert.Equal(stamina.stamina, m_Hud.stamina.bulletArray.Count(arrow => arrow.enabled));

        // Death is set through UIManager directly, not by bringing HP to zero.
        Finder.GetManager<UIManager>().SetDeadUI(true);
        EngineHost.Step();
        Assert.True(IsPlaying(labine.mainAnimator, "dead"));
        Assert.True(labine.maskAnimator.GetBool("dead"));
        Assert.False(labine.uiBlink.isBlinkMode);
    }

    [Fact]
    public void HpGaugeStartsInThePlayersHpState()
    {
        // even full HP counts as yellow: the player starts in the yellow state
        Boot(() => Object.FindObjectOfType<PlayerManager>().HP_Y_StartRate = 150f);
        Assert.True(IsPlaying(m_Hud.hp.animatorHP, "HP_Y"));
    }

    [Fact]
    public void PortraitShowsAStatusAndGoesBack()
    {
        Boot();
        var labine = m_Hud.labine;
        var controler = m_Player.GetComponent<PlayerControler>();

        var slow = NewStatus("stand_slow");
        controler.SetAdditiveStatusInstance(slow);
        EngineHost.Step();
        // While an additive status is on, the main portrait is hidden and the status sprite is
        // shown through deadImage.
        Assert.False(labine.mainImage.enabled);
        Assert.Same(slow.m_Sprite, labine.deadImage.sprite);

        controler.RemoveStatus();
        EngineHost.Step();
        Assert.True(labine.mainImage.enabled);
        Assert.False(labine.deadImage.enabled);
        Assert.True(labine.uiBlink.isBlinkMode);
    }

    [Fact]
    public void InfinityArrowsShowOnlyTheInfinityIcon()
    {
        Boot();
        var data = Finder.GetManager<DataManager>();

        data.IsInfinityArrow = true;
        EngineHost.Step();
        // With infinite arrows, no arrow sprite is enabled and only the infinity icon is active.
        Assert.DoesNotContain(m_Hud.stamina.bulletArray, arrow => arrow.enabled);
        Assert.True(m_Hud.stamina.infinity.gameObject.activeSelf);

        data.IsInfinityArrow = false;
        EngineHost.Step();
        Assert.False(m_Hud.stamina.infinity.gameObject.activeSelf);
        // Once infinite arrows are off again, the HUD shows the full 10 arrows of the unspent
        // stamina.
        Assert.Equal(10, m_Hud.stamina.bulletArray.Count(arrow => arrow.enabled));
    }

    [Fact]
    public void StageTitleFollowsTheLanguage()
    {
        Boot();
        var title = m_Hud.m_SpriteChanger.m_ChangeImage;
        Assert.Same(m_TitleJpEn, title.sprite);

        Finder.GetManager<DataManager>().SetLanguageType(LanguageType.SC);
        // No Step comes between the change and the check, so the sprite must change inside
        // SetLanguageType itself.
        Assert.Same(m_TitleSc, title.sprite);
    }

    static bool IsPlaying(Animator animator, string state)
    {
        // Only layer 0's current state is looked at.
        return animator.GetCurrentAnimatorStateInfo(0).IsName(state);
    }

    static AdditiveStatus NewStatus(string portrait)
    {
        var status = new GameObject(portrait).AddComponent<AdditiveStatus>();
        status.m_Sprite = new Sprite { name = portrait };
        return status;
    }

    /// <summary>
    /// The start program's resident and UI scenes with a titled stage holding its player;
    /// beforeStage runs once the resident managers are there.
    /// </summary>
    void Boot(Action beforeStage = null)
    {
        GameScenes.RegisterAll();
        SceneManager.RegisterScene("Forest1", () =>
        {
            // Runs before the stage and the player exist, so a manager setting such as
            // PlayerManager's start rate is already in place when the player is built.
            if (beforeStage != null) beforeStage();
            var root = GameScenes.NewRoot("Root");
            var stage = root.AddComponent<Stage>();
            stage.noWaitGround = true;
            stage.stageParamArrays = new NORROVIO.BehaviourTree.BT_ParamArray[0];
            // The jp_en sprite is both the first title and the container's Japanese/English entry,
            // while the SC entry is the only other choice.
            stage.titleSprite = m_TitleJpEn;
            stage.m_TitleContainer = ScriptableObject.CreateInstance<LcSpriteContainer>();
            stage.m_TitleContainer.m_SpriteJpEng = m_TitleJpEn;
            stage.m_TitleContainer.m_SpriteSc = m_TitleSc;
            // Centred at y -0.5 with a height of 1, the ground's top lies at y 0, so the player
            // built at the origin stands on it.
            GameScenes.NewWall(root, "Ground", new Vector2(0, -0.5f), new Vector2(20f, 1f));
            GameScenes.BuildStageCamera(root, Vector3.zero);
            m_Player = GameScenes.BuildPlayer(root, Vector3.zero);
        });
        // The Single load of Resident replaces whatever is loaded, and Forest1 is then added to
        // it.
        SceneManager.LoadScene("Resident");
        SceneManager.LoadScene("Forest1", LoadSceneMode.Additive);
        Assert.True(EngineHost.RunUntil(() =>
        {
            // The manager can be null in the first frames, before Resident has set up its
            // managers, hence the null check.
            var sequence = Finder.GetManager<SequenceManager>();
            return sequence != null && sequence.isStateGame && Finder.GetManager<TimeManager>().setupOk;
        }, 3000));
        EngineHost.Step();
        m_Hud = Finder.GetManager<UIManager>().UiMain;
    }
}
