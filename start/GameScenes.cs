/*
 * Sets up the game in code. RegisterAll names the physics and sorting layers, registers a resource
 * prefab, and registers a builder for each scene name with SceneManager. Boot then loads
 * "Resident" and adds "Init", so RegisterAll must run first. Each builder creates a GameObject
 * tree: NewRoot makes a root tagged "Root", Child parents an object and can tag it, and Manager<T>
 * puts each manager on its own child named after its type. BuildResident creates every resident
 * manager and then adds the game's assets, BuildTitle sets up the title screen, and
 * BuildTransition sets up the fade overlay.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using NORROVIO_UI;

namespace NORROVIO.Start
{
    /// <summary>
    /// The host's part of the game: the resident scene and a builder for each
    /// scene the game loads by name, made of the game's own classes.
    /// </summary>
    public static partial class GameScenes
    {
        static readonly string[] s_Layers =
        {
            "Ground", "PlayerBody", "EnemyBody", "Weapon", "GlideGround", "BodyOnlyEnemy",
            "Arrow", "OnlyGround", "GroundPoint_UnCollideOther", "EatingPoint", "OnlyPlayer",
        };

        /// <summary>Names the game's layers and registers every scene builder.</summary>
        public static void RegisterAll()
        {
            // User layers start at index 8, so "Ground" becomes layer 8 and "OnlyPlayer", the
            // eleventh name, becomes 18. SetupLayerCollisions looks these layers up by name later.
            for (int i = 0; i < s_Layers.Length; i++) LayerMask.SetLayerName(8 + i, s_Layers[i]);
            SortingLayer.Add("BackGround");
            SortingLayer.Add("UI_Main");

            // The key source of the game's asset bundle encryption (Resources/Manager/unique).
            Resources.Register("Manager/unique", EngineHost.BuildPrefab("unique", go =>
            {
                var unique = go.AddComponent<Unique>();
                unique.x = "NORROVIO_GAME_IV";
                unique.y = "NORROVIO_GAME_KEY";
            }));

            // Builders are keyed by the scene name passed to LoadScene; Boot relies on "Resident"
            // and "Init" being registered here.
            SceneManager.RegisterScene("Resident", BuildResident);
            SceneManager.RegisterScene("Init", () => NewRoot("Root").AddComponent<InitScene>());
            SceneManager.RegisterScene("Title", BuildTitle);
            SceneManager.RegisterScene("Transition", BuildTransition);
            // This comes after the layer names are set because SetupLayerCollisions, called from
            // there, skips any name that does not resolve yet.
            RegisterGameScenes();
        }

        /// <summary>Loads the resident scene and the first scene, as Unity's player does.</summary>
        public static void Boot()
        {
            SceneManager.LoadScene("Resident");
            // Additive so the resident managers stay loaded next to the first scene.
            SceneManager.LoadScene("Init", LoadSceneMode.Additive);
        }

        public static GameObject NewRoot(string name)
        {
            var root = new GameObject(name);
            root.tag = "Root";
            return root;
        }

        public static GameObject Child(GameObject parent, string name, string tag = null)
        {
            var go = new GameObject(name);
            // With worldPositionStays set to false, the child's local transform is kept relative
            // to the parent.
            go.transform.SetParent(parent.transform, false);
            if (tag != null) go.tag = tag;
            return go;
        }

        static T Manager<T>(GameObject allManager) where T : Component
        {
            // For example, Manager<SoundManager> adds a child named "SoundManager", tagged
            // "Manager", that carries the component.
            return Child(allManager, typeof(T).Name, "Manager").AddComponent<T>();
        }

        static Flag NewFlag(FlagID id)
        {
            var flag = Flag.CreateNewFlag();
            flag.enumIndex = (int)id;
            flag.name = id.ToString();
            // The guid is built from the enum name, so each FlagID gets its own distinct guid.
            flag.guid = "flag-" + id;
            return flag;
        }

        /// <summary>RootSequence with AllManager and every manager under it, the UI camera.</summary>
        static void BuildResident()
        {
            var root = new GameObject("RootSequence");
            root.tag = "Manager";
            root.AddComponent<AllManager>();

            var sequence = Manager<SequenceManager>(root);
            sequence.m_SceneGroupData = ScriptableObject.CreateInstance<Manager.Sequence.SceneGroupData>();
            // An empty array, so the sequence manager starts with no scene groups.
            sequence.m_SceneGroupData.m_SceneGroupArray = new Manager.Sequence.SceneGroup[0];
            var player = Manager<PlayerManager>(root);
            player.HP_Y_StartRate = 50f;
            player.HP_R_StartRate = 25f;
            Manager<InputManager>(root);
            Manager<TransitionManager>(root);
            Manager<UIManager>(root);

            var sound = Manager<SoundManager>(root);
            sound.m_AudioMixer = new AudioMixer();
            sound.arrayGroup = new[] { new AudioMixerGroup(), new AudioMixerGroup(), new AudioMixerGroup() };
            sound.soundDataContainer = ScriptableObject.CreateInstance<SoundDataContainer>();
            // This holds only "se_decide" for now; AddResidentGameAssets later appends the game
            // sounds and skips names already present.
            sound.soundDataContainer.arrayData = new[] { new SoundFileData { name = "se_decide", volume = 1f } };

            var data = Manager<DataManager>(root);
            data.flagData = ScriptableObject.CreateInstance<FlagData>();
            var ids = (FlagID[])Enum.GetValues(typeof(FlagID));
            // One flag is made for each FlagID value, and its enumIndex is that value.
            data.flagData.flagArray = Array.ConvertAll(ids, NewFlag);

            Manager<AssetBundleManager>(root);
            Manager<TimeManager>(root);
            // the trigger covering the camera's view, which EnemyManager moves with the camera
            var enemy = Manager<EnemyManager>(root);
            var view = enemy.gameObject.AddComponent<BoxCollider2D>();
            // A 6 by 3 trigger box; the EnemyManager keeps it as myCollider.
            view.size = new Vector2(6f, 3f);
            view.isTrigger = true;
            enemy.myCollider = view;
            var costume = Manager<Manager.Costume.CostumeManager>(root);
            costume.m_AnimationData = ScriptableObject.CreateInstance<Manager.Costume.CostumeAnimationData>();
            costume.m_AnimationData.m_CostumeClips = new Manager.Costume.CostumeClip[0];
            Manager<DamageManager>(root);
            Manager<CameraManager>(root);
            Manager<DebugManager>(root).explainPanel = Child(root, "Explain");
            // Added only after every manager child exists under the root.
            root.AddComponent<RootSequence>();

            var uiCamera = Child(root, "UICamera", "UICamera");
            uiCamera.AddComponent<UnityEngine.Camera>();
            var glid = uiCamera.AddComponent<NORROVIO.Camera.PostProcess.Glid>();
            glid.mat = new Material((Shader)null);
            glid.setting = new NORROVIO.Camera.PostProcess.Glid.Setting();

            // This must run after the managers above exist, because it finds them with
            // FindObjectOfType.
            AddResidentGameAssets();
        }

        static void BuildTitle()
        {
            var root = NewRoot("Title");
            var title = root.AddComponent<TitleScene>();
            title.blackImage = Child(root, "Black").AddComponent<Image>();
            title.titleImage = Child(root, "TitleLogo").AddComponent<Image>();
            // A 0.5 s clip named like the "se_decide" entry in the sound data.
            title.decideSE = new AudioClip("se_decide", 0.5f);
            title.timeTitleWait = 1f;
            title.timeTitleToDescription = 0.5f;
            title.timeDescriptionWait = 1f;
            title.timeToGame = 0.5f;
        }

        static void BuildTransition()
        {
            var go = new GameObject("UI_Transition");
            go.tag = "UI";
            // Clip lengths as UI_Transition's fade times imply: in 1/2 s, out 1/6 s at speed 1; the entry state,
            // where the animator re-enabled after a flash starts, one frame.
            var animator = go.AddComponent<Animator>();
            animator.runtimeAnimatorController = new RuntimeAnimatorController("ui_transition",
                new AnimationClip("idle", 1f / 60f), new AnimationClip("in", 0.5f), new AnimationClip("out", 1f / 6f));
            // No exit transitions are added, so the only thing automated here is starting in
            // "idle" whenever the animator stands in no state.
            AnimatorTransitions.Add(animator).Entry("idle");
            var transition = go.AddComponent<UI_Transition>();
            transition.m_PanelImage = go.AddComponent<RawImage>();
            transition.m_LoadingText = Child(go, "Loading").AddComponent<Text>();
        }
    }
}
