/*
 * Registers three UI scene names, each paired with a builder that constructs a screen-space
 * overlay canvas object tagged "UI" from code. Each builder also adds the game's UI scripts and
 * fills their fields with child images, animators, buttons, toggles and sliders. The HUD builder
 * fills the portrait, HP gauge and arrow counter. The game-over builder makes a canvas whose
 * animator starts disabled and shows fixed text. The configuration builder fills volume sliders,
 * two key buttons per input, screen and language toggles, a darkness-mode dropdown and an info
 * panel.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using NORROVIO_UI;
using NORROVIO.Localize;

namespace NORROVIO.Start
{
    /// <summary>
    /// The UI scenes UIManager loads when the first in-game scene starts: "UI_Main"
    /// (the HUD canvas: portrait, HP gauge, arrows, stage title), "UI_GameOver" and
    /// "UI_Configuration" (the pause menu). Each top object is tagged "UI", where
    /// UIManager looks for it.
    /// </summary>
    public static partial class GameScenes
    {
        /// <summary>
        /// Sets the length of UI_Stamina.bulletArray: ten images, Arrow0 to Arrow9.
        /// </summary>
        const int ArrowSlots = 10;

        /// <summary>
        /// Pairs each UI scene name with the builder method of the same scene below.
        /// </summary>
        static void RegisterUiScenes()
        {
            SceneManager.RegisterScene("UI_Main", BuildUiMain);
            SceneManager.RegisterScene("UI_GameOver", BuildUiGameOver);
            SceneManager.RegisterScene("UI_Configuration", BuildUiConfiguration);
        }

        /// <summary>The portrait's states.</summary>
        public static RuntimeAnimatorController NewLabineStandController()
        {
            // Three clips of one second each; the portrait's Main animator gets this controller
            // with default as its entry state.
            return new RuntimeAnimatorController("ui_stand_labiane",
                new AnimationClip("default", 1f), new AnimationClip("bad", 1f), new AnimationClip("dead", 1f));
        }

        /// <summary>The portrait's eyes.</summary>
        public static RuntimeAnimatorController NewBlinkController()
        {
            // Both clips last 0.1 seconds; the Blink animator starts at open.
            return new RuntimeAnimatorController("ui_stand_blink",
                new AnimationClip("open", 0.1f), new AnimationClip("close", 0.1f));
        }

        /// <summary>
        /// Makes the named child under parent through Child, adds a T to that child and returns the
        /// component, so callers reach the child object itself through its gameObject.
        /// </summary>
        static T UiChild<T>(GameObject parent, string name) where T : Component
        {
            return Child(parent, name, "UI").AddComponent<T>();
        }

        static void BuildUiMain()
        {
            var go = new GameObject("UI_Canvas");
            go.tag = "UI";
            var canvas = go.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            // The HUD canvas is built disabled, so it draws nothing until something enables it.
            canvas.enabled = false;
            var main = go.AddComponent<UI_Canvas>();

            // ステージ名の帯
            var bg = UiChild<Animator>(go, "BG");
            // The stage-name band has a single three-second title clip, and its Image sits on the
            // same object as this animator.
            bg.runtimeAnimatorController = new RuntimeAnimatorController("ui_bg", new AnimationClip("title", 3f));
            bg.gameObject.AddComponent<Image>();
            main.BG = bg;
            var title = UiChild<Image>(bg.gameObject, "Title");
            // The SpriteChanger is put on Title and pointed at Title's own Image.
            main.m_SpriteChanger = title.gameObject.AddComponent<SpriteChanger>();
            main.m_SpriteChanger.m_ChangeImage = title;

            // 立ち絵
            var labineObject = Child(go, "UI_Labine", "UI");
            var labine = labineObject.AddComponent<UI_Labine>();
            labine.normal = NewSprite("ui_labiane_normal");
            labine.dead = NewSprite("ui_labiane_dead");
            labine.mainImage = UiChild<Image>(labineObject, "Main");
            // Main starts on the normal sprite; Dead already holds the dead sprite but is built
            // disabled.
            labine.mainImage.sprite = labine.normal;
            labine.mainAnimator = labine.mainImage.gameObject.AddComponent<Animator>();
            labine.mainAnimator.runtimeAnimatorController = NewLabineStandController();
            AnimatorTransitions.Add(labine.mainAnimator).Entry("default");
            labine.deadImage = UiChild<Image>(labineObject, "Dead");
            labine.deadImage.sprite = labine.dead;
            labine.deadImage.enabled = false;
            labine.maskAnimator = UiChild<Animator>(labineObject, "Mask");
            labine.maskAnimator.runtimeAnimatorController = new RuntimeAnimatorController("ui_mask", new AnimationClip("default", 1f));
            AnimatorTransitions.Add(labine.maskAnimator).Entry("default");
            var blink = Child(labineObject, "Blink", "UI");
            blink.AddComponent<Image>();
            var blinkAnimator = blink.AddComponent<Animator>();
            blinkAnimator.runtimeAnimatorController = NewBlinkController();
            AnimatorTransitions.Add(blinkAnimator).Entry("open");
            var uiBlink = blink.AddComponent<UI_Blink>();
            // Open time ranges from 2 to 5 and close time from 0.1 to 0.15; the close range starts
            // at the 0.1 length of the close clip.
            uiBlink.openTimeMin = 2f;
            uiBlink.openTimeMax = 5f;
            uiBlink.closeTimeMin = 0.1f;
            uiBlink.closeTimeMax = 0.15f;
            labine.objectBlink = blink;

            // HPゲージ: 色ごとの状態と、色の変わる間の状態
            var hpObject = Child(go, "UI_HP", "UI");
            hpObject.AddComponent<Image>();
            var hpAnimator = hpObject.AddComponent<Animator>();
            var hpStates = new[] { "G", "Y", "R" };
            var hpClips = new System.Collections.Generic.List<AnimationClip>();
            var hpTransitions = AnimatorTransitions.Add(hpAnimator);
            // Adds one one-second clip per colour and one half-second clip per ordered pair of
            // different colours, 3 + 6 = 9 clips. For example, from G it adds HP_G, HP_GtoY and
            // HP_GtoR, and registers HP_GtoY to exit into HP_Y.
            foreach (var from in hpStates)
            {
                hpClips.Add(new AnimationClip("HP_" + from, 1f));
                foreach (var to in hpStates)
                {
                    // Skipping equal pairs keeps clips such as HP_GtoG from being made.
                    if (from == to) continue;
                    hpClips.Add(new AnimationClip("HP_" + from + "to" + to, 0.5f));
                    hpTransitions.Exit("HP_" + from + "to" + to, "HP_" + to);
                }
            }
            // The controller is built only after the loop, so it holds all nine clips.
            hpAnimator.runtimeAnimatorController = new RuntimeAnimatorController("ui_hp", hpClips.ToArray());
            var hp = hpObject.AddComponent<UI_HP>();
            hp.HP_Y_StartRate = 50f;
            hp.HP_R_StartRate = 25f;

            // 矢の数
            var staminaObject = Child(go, "UI_Stamina", "UI");
            var stamina = staminaObject.AddComponent<UI_Stamina>();
            stamina.bulletArray = new Image[ArrowSlots];
            // Each slot is a hidden arrow image with a Particle child holding a ParticleSystem;
            // the image is stored at its own index, so Arrow3 is bulletArray[3].
            for (int i = 0; i < ArrowSlots; i++)
            {
                var bullet = UiChild<Image>(staminaObject, "Arrow" + i);
                bullet.sprite = NewSprite("ui_arrow");
                bullet.enabled = false;
                UiChild<ParticleSystem>(bullet.gameObject, "Particle");
                stamina.bulletArray[i] = bullet;
            }
            stamina.infinity = UiChild<Image>(staminaObject, "Infinity");
            // The infinity image is built inactive.
            stamina.infinity.gameObject.SetActive(false);
            stamina.m_ArrowSupplyClip = Clip("se_arrow_supply");
            // Empty arrays rather than null, so a loop over them runs zero times instead of
            // throwing.
            stamina.arrayArrowNum = new Image[0];
            stamina.arrayNum = new Sprite[0];
        }

        static void BuildUiGameOver()
        {
            var go = new GameObject("UI_GameOver");
            go.tag = "UI";
            // Unlike the HUD, this canvas stays enabled; its animator is disabled, so the Start
            // clip does not play until something enables it.
            go.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
            var animator = go.AddComponent<Animator>();
            animator.runtimeAnimatorController = new RuntimeAnimatorController("ui_gameover", new AnimationClip("Start", 2f));
            animator.enabled = false;
            go.AddComponent<UI_GameOver>();
            // The text is fixed English and does not go through localization.
            UiChild<Text>(go, "Text").text = "GAME OVER";
        }

        static void BuildUiConfiguration()
        {
            var go = new GameObject("UI_Configuration");
            go.tag = "UI";
            go.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
            var config = go.AddComponent<UI_Configuration>();

            // These local functions capture go, which NewSlider uses as the parent of every
            // slider.
            Button NewButton(GameObject parent, string name, string label)
            {
                var button = UiChild<Button>(parent, name);
                UiChild<Text>(button.gameObject, "Text").text = label;
                return button;
            }

            Toggle NewToggle(GameObject parent, string name)
            {
                var toggle = UiChild<Toggle>(parent, name);
                // Each toggle's label shows its object name, so a language toggle reads the enum
                // member's name.
                UiChild<Text>(toggle.gameObject, "Label").text = name;
                return toggle;
            }

            Slider NewSlider(string name)
            {
                var slider = UiChild<Slider>(go, name);
                // The volume sliders span 0 to 1.
                slider.minValue = 0f;
                slider.maxValue = 1f;
                return slider;
            }

            config.m_VersionText = UiChild<Text>(go, "Version");

            // 音量
            config.SliderBGM = NewSlider("SliderBGM");
            config.SliderSE = NewSlider("SliderSE");
            config.SliderVoice = NewSlider("SliderVoice");
            config.m_SETestClip = Clip("se_config_test");
            config.m_VoiceTestClip = Clip("voice_config_test");

            // キー設定: 入力ごとに2つ
            var keys = Child(go, "KeyConfig", "UI");
            // Builds one ButtonSetting per InputValue member, in the order Enum.GetValues returns
            // them (by underlying value), so index k pairs with inputValues[k]. Each gets two
            // blank buttons named after the member with _0 and _1, so a member A gives A_0 and
            // A_1.
            var inputValues = (InputValue[])Enum.GetValues(typeof(InputValue));
            config.m_ArrayButtonSetting = new UI_Configuration.ButtonSetting[inputValues.Length];
            for (int k = 0; k < inputValues.Length; k++)
            {
                config.m_ArrayButtonSetting[k] = new UI_Configuration.ButtonSetting
                {
                    m_InputValue = inputValues[k],
                    m_ButtonArray = new[]
                    {
                        NewButton(keys, inputValues[k] + "_0", ""),
                        NewButton(keys, inputValues[k] + "_1", ""),
                    },
                };
            }
            config.ButtonKeyConfig_AllReset = NewButton(keys, "AllReset", "Reset");

            // 画面サイズと言語
            var screen = Child(go, "Screen", "UI");
            config.ToggleFullScreen = NewToggle(screen, "FullScreen");
            config.ToggleDefaultSize = NewToggle(screen, "DefaultSize");
            config.ToggleX2Size = NewToggle(screen, "X2Size");
            var language = Child(go, "Language", "UI");
            // Makes one toggle per LanguageType in Enum.GetValues order, named by the value's
            // ToString, so toggle i belongs to languages[i].
            var languages = (LanguageType[])Enum.GetValues(typeof(LanguageType));
            config.LanguageToggleArray = new Toggle[languages.Length];
            for (int i = 0; i < languages.Length; i++) config.LanguageToggleArray[i] = NewToggle(language, languages[i].ToString());

            // 暗幕の表示方法
            config.MaskDropDown = UiChild<Dropdown>(go, "MaskDropDown");
            // Adds options in Enum.GetNames order, which sorts by underlying value, so option i is
            // the i-th DarknessHandler.Mode by value.
            foreach (var mode in Enum.GetNames(typeof(DarknessHandler.Mode)))
                config.MaskDropDown.options.Add(new Dropdown.OptionData(mode));

            // 情報
            config.InfoPanel = Child(go, "InfoPanel", "UI");
            config.InfoText = UiChild<InputField>(config.InfoPanel, "InfoText");
            config.ButtonExitInfoPanel = NewButton(config.InfoPanel, "ExitInfo", "Close");
            // The panel is hidden after its children are built; ShowInfo is made on the canvas
            // itself, not inside the panel, so it stays visible while the inactive panel hides its
            // own children.
            config.InfoPanel.SetActive(false);
            config.ButtonShowInfoPanel = NewButton(go, "ShowInfo", "Info");

            config.ButtonBackHome = NewButton(go, "BackHome", "Home");
            config.ButtonQuitGame = NewButton(go, "QuitGame", "Quit");
        }
    }
}
