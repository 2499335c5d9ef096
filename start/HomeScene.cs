/*
 * Builds the game's own scenes and the assets they share. The s_GameSounds table feeds both Clip,
 * which makes clips of the listed length, and AddResidentGameAssets, which appends one sound-data
 * entry per row and gives the player and costume managers freshly built animator controllers.
 * RegisterGameScenes sets up the layer collision matrix and registers "Home" along with the UI
 * scenes. BuildHome lays out a closed room with its floor top at y = 0 and puts the player and a
 * following camera in it. BuildStageCamera attaches the camera components and a switched-off
 * darkness overlay.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;
using NORROVIO.Common;
using Manager.Costume;

namespace NORROVIO.Start
{
    /// <summary>
    /// The game's own scenes: "Home" (the room the game starts in, with the player)
    /// and the UI scenes UIManager loads into it; the sounds those scenes play.
    /// </summary>
    public static partial class GameScenes
    {
        /// <summary>The sounds the game scenes play: name, length in seconds, volume, loop.</summary>
        static readonly (string name, float length, float volume, bool loop)[] s_GameSounds =
        {
            ("bgm_home", 60f, 0.6f, true),
            ("se_hammer_swing", 0.4f, 1f, false),
            ("se_hit", 0.3f, 1f, false),
            ("se_bow_setup", 0.3f, 1f, false),
            ("se_bow_release", 0.3f, 1f, false),
            ("se_arrow_hit", 0.2f, 1f, false),
            ("se_arrow_supply", 0.3f, 1f, false),
            ("voice_attack", 0.6f, 1f, false),
            ("voice_damage", 0.6f, 1f, false),
            ("voice_dead", 1.2f, 1f, false),
            ("se_config_test", 0.3f, 1f, false),
            ("voice_config_test", 0.6f, 1f, false),
        };

        static void RegisterGameScenes()
        {
            // Relies on RegisterAll having named the layers already; unnamed layers are skipped.
            SetupLayerCollisions();

            SceneManager.RegisterScene("Home", BuildHome);
            RegisterUiScenes();
        }

        /// <summary>A clip of the game's sounds (listed in s_GameSounds).</summary>
        public static AudioClip Clip(string name)
        {
            // A linear search by name. A name not in the table still gets a clip, one second long.
            // Volume and loop are not carried onto the clip.
            foreach (var sound in s_GameSounds)
                if (sound.name == name) return new AudioClip(name, sound.length);
            return new AudioClip(name, 1f);
        }

        /// <summary>
        /// The resident managers also hold the assets of the game scenes: the sound
        /// list, the player's default animator controllers.
        /// </summary>
        static void AddResidentGameAssets()
        {
            var sound = Object.FindObjectOfType<SoundManager>();
            if (sound != null)
            {
                // Entries already in the container, such as "se_decide" from BuildResident, are
                // kept, and the game sounds follow them in table order.
                var list = new List<SoundFileData>(sound.soundDataContainer.arrayData);
                foreach (var s in s_GameSounds)
                {
                    if (list.Exists(d => d.name == s.name)) continue;
                    // For example, "se_hit" gets the guid "sound-se_hit", volume 1, and no loop.
                    list.Add(new SoundFileData { name = s.name, guid = "sound-" + s.name, volume = s.volume, isLoop = s.loop });
                }
                sound.soundDataContainer.arrayData = list.ToArray();
            }

            var player = Object.FindObjectOfType<PlayerManager>();
            // Each manager is filled only if it was found; a missing one is skipped.
            if (player != null) player.m_PlayerAnimationController = NewPlayerController();

            var costume = Object.FindObjectOfType<CostumeManager>();
            if (costume != null)
            {
                // Each override wraps a newly built controller rather than sharing the player
                // manager's one.
                costume.m_DefaultPlayerAnimationController = new AnimatorOverrideController(NewPlayerController()) { name = "animation_player" };
                costume.m_DefaultPlayerAnimationControllerStand = new AnimatorOverrideController(NewLabineStandController()) { name = "ui_stand_labiane" };
                costume.m_DefaultPlayerAnimationControllerBlink = new AnimatorOverrideController(NewBlinkController()) { name = "ui_stand_blink" };
            }
        }

        /// <summary>
        /// The project's layer collision matrix: the ground point and "OnlyGround" touch
        /// nothing but the ground, "OnlyPlayer" (doors and areas that answer the player)
        /// nothing but the player's body.
        /// </summary>
        static void SetupLayerCollisions()
        {
            // With "Ground" on layer 8 and "GlideGround" on layer 12, the mask is 256 + 4096 =
            // 4352.
            int grounds = LayerMask.GetMask("Ground", "GlideGround");
            foreach (var (name, meets) in new[] { ("GroundPoint_UnCollideOther", grounds), ("OnlyGround", grounds), ("OnlyPlayer", LayerMask.GetMask("PlayerBody")) })
            {
                int layer = LayerMask.NameToLayer(name);
                // NameToLayer returns -1 for a name that is not registered.
                if (layer < 0) continue;
                for (int other = 0; other < 32; other++)
                    Physics2D.IgnoreLayerCollision(layer, other, (meets & 1 << other) == 0);
            }
        }

        // The room: floor top at y = 0, walls at x = ±4, ceiling at y = 3.
        const float RoomHalfWidth = 4f;
        const float RoomHeight = 3f;

        static void BuildHome()
        {
            var root = NewRoot("Root");
            var stage = root.AddComponent<Stage>();
            stage.bgmClip = Clip("bgm_home");
            stage.stageParamArrays = new NORROVIO.BehaviourTree.BT_ParamArray[0];
            root.AddComponent<Home>();

            // An empty child named "enemy" under the room root.
            Child(root, "enemy");

            // 入ってくる位置(タイトルからは"left")
            NewScenePosition(root, "left", new Vector3(-RoomHalfWidth + 0.8f, 0f, 0f));
            // The player is placed at this default position, the room's centre.
            var center = NewScenePosition(root, "default", new Vector3(0f, 0f, 0f));
            center.isDefault = true;

            // The floor box is centred at y = -0.5 and is 1 high, so its top lies at y = 0. It is
            // 9 wide, spanning x from -4.5 to 4.5 so it runs under both walls.
            NewWall(root, "Ground", new Vector2(0f, -0.5f), new Vector2(RoomHalfWidth * 2f + 1f, 1f));
            // The box is 0.5 wide centred at x = -4.25, so its inner face is at x = -4. It is 4
            // high centred at y = 1.5, spanning -0.5 to 3.5.
            NewWall(root, "WallLeft", new Vector2(-RoomHalfWidth - 0.25f, RoomHeight / 2f), new Vector2(0.5f, RoomHeight + 1f));
            NewWall(root, "WallRight", new Vector2(RoomHalfWidth + 0.25f, RoomHeight / 2f), new Vector2(0.5f, RoomHeight + 1f));
            // Centred at y = 3.25 and 0.5 high, so its underside is at y = 3.
            NewWall(root, "Ceiling", new Vector2(0f, RoomHeight + 0.25f), new Vector2(RoomHalfWidth * 2f + 1f, 0.5f));

            var clipArea = Child(root, "ClipArea").AddComponent<ClipArea>();
            // Centre y = 1.2 and height 3.2 give a span from -0.4 to 2.8, and width 8 spans x from
            // -4 to 4, inside the walls.
            clipArea.transform.position = new Vector3(0f, RoomHeight / 2f - 0.3f, 0f);
            clipArea.width = RoomHalfWidth * 2f;
            clipArea.height = RoomHeight + 0.2f;

            BuildPlayer(root, center.transform.position);
            // The camera starts at (0, 1); BuildStageCamera sets its z.
            BuildStageCamera(root, new Vector3(0f, 1f, 0f));
        }

        static ScenePosition NewScenePosition(GameObject root, string name, Vector3 position)
        {
            var scenePosition = Child(root, name).AddComponent<ScenePosition>();
            scenePosition.transform.position = position;
            scenePosition.positionName = name;
            // Every scene position made here faces right.
            scenePosition.defaultDirection = TypeDirection.Right;
            return scenePosition;
        }

        /// <summary>A solid box on the "Ground" layer: floors, walls, ceilings, ledges.</summary>
        public static GameObject NewWall(GameObject root, string name, Vector2 center, Vector2 size)
        {
            var wall = Child(root, name);
            wall.layer = LayerMask.NameToLayer("Ground");
            wall.transform.position = center;
            wall.AddComponent<BoxCollider2D>().size = size;
            return wall;
        }

        /// <summary>
        /// The stage camera, a direct child of Root: "NormalCamera" tagged MainCamera,
        /// following the player within the ClipArea.
        /// </summary>
        public static GameObject BuildStageCamera(GameObject root, Vector3 position)
        {
            var go = Child(root, "NormalCamera", "MainCamera");
            // Set at z = -10, in front of the scene at z = 0, so the camera sees it.
            go.transform.position = new Vector3(position.x, position.y, -10f);

            var camera = go.AddComponent<UnityEngine.Camera>();
            camera.orthographic = true;
            // An orthographic size is half the view height, so the camera shows 2.76 units
            // vertically.
            camera.orthographicSize = 1.38f;
            go.AddComponent<DelegatableControl>();
            go.AddComponent<ClipCamera>();
            go.AddComponent<ShakeCamera>();
            go.AddComponent<CameraTransform>();
            go.AddComponent<InterpolationCamera>().m_InterpolationRate = 10f;
            go.AddComponent<FixViewPort>();
            go.AddComponent<TiltShift>();
            go.AddComponent<TiltShiftController>();

            // 暗幕: レンダーテクスチャを映す板と、それを撮るカメラ(普段は切ってある)
            var renderSprite = Child(go, "RenderSprite");
            renderSprite.AddComponent<SpriteRenderer>();
            // The overlay plane and its camera start switched off.
            renderSprite.SetActive(false);
            var drawCamera = Child(go, "DrawCamera");
            drawCamera.AddComponent<UnityEngine.Camera>().orthographicSize = 1.38f;
            drawCamera.SetActive(false);

            var darkness = go.AddComponent<DarknessHandler>();
            // A 1064 by 552 render texture with a 24-bit depth buffer.
            darkness._drawTexture = new RenderTexture(1064, 552, 24) { name = "DrawTexture" };
            darkness._sprite = EngineHost.BuildPrefab("DarknessMask", mask =>
            {
                mask.AddComponent<SpriteRenderer>().sprite = NewSprite("darkness_mask");
                mask.AddComponent<Follower>();
            }).GetComponent<Follower>();
            // The darkness handler starts in mode None.
            darkness.mode = DarknessHandler.Mode.None;

            return go;
        }
    }
}
