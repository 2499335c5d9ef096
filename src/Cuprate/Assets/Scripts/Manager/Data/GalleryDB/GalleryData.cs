/*
 * Describes gallery content as a ScriptableObject: stand sprites and damage voices, plus a tree of
 * stages that each hold enemies, which in turn hold death scenes with a take name and a start
 * scene. Stages and stand sprites carry a FlagID. Take lets the inspector replay its step list
 * through a GalleryScene.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using Menu;

namespace GalleryDB
{
    [System.Serializable]
    [CreateAssetMenu]
    public class GalleryData : ScriptableObject
    {
        [LabelText("立ち絵配列")] public StandSpriteData[] m_StandSpriteDataArray;
        [LabelText("プレイヤー通常ダメージボイス")] public AudioClip[] m_DamagedVoiceClipArray;
        
        [LabelText("ステージ情報")] public OneStage[] m_StageArray;
    }

    /// <summary>
    /// ステージギャラリー情報
    /// </summary>
    [System.Serializable]
    public class OneStage : MenuItemDataBase
    {
        /// <summary>
        /// The '@' prefix makes Odin evaluate m_StageName as an expression, so each stage's header
        /// shows that stage's own name.
        /// </summary>
        [TitleAttribute("@m_StageName", titleAlignment: TitleAlignments.Left)] 
        [LabelText("ステージ名")] public string m_StageName;
        [LabelText("ステージ名テクスチャ")] public LcSpriteContainer m_Container;
        [LabelText("解放フラグ")] public FlagID m_FlagID;

        /// <summary>
        /// ListElementLabelName labels each list entry in the inspector with the enemy's m_Name
        /// instead of its index.
        /// </summary>
        [LabelText("敵情報")]
        [ListDrawerSettings(ListElementLabelName = "m_Name")]
        public OneEnemy[] m_EnemyArray;
        
        /// <summary>
        /// Exposes the stage name texture through the base class property; OneEnemy overrides
        /// Sprite in the same way.
        /// </summary>
        public override LcSpriteContainer LcSpriteContainer { get => m_Container; }
    }

    /// <summary>
    /// 敵情報
    /// </summary>
    [System.Serializable]
    public class OneEnemy : MenuItemDataBase
    {
        [PreviewField]
        [LabelText("サムネ")] public Sprite m_Sprite;
        [LabelText("敵の名前(ゲーム内未使用データ)")] public string m_Name;
        [LabelText("各死亡演出")]
        [ListDrawerSettings(ListElementLabelName = "m_TakeName", Expanded = true,ShowIndexLabels = true)]
        public OneData[] m_DataArray;

        public override Sprite Sprite => m_Sprite;
    }

    /// <summary>
    /// 死亡演出情報
    /// </summary>
    [System.Serializable]
    public class OneData : MenuItemDataBase
    {
        [LabelText("Take名")]public string m_TakeName;
        [LabelText("対応シーン")] public string m_StartSceneName;
    }

    /// <summary>
    /// 立ち絵データ
    /// </summary>
    [System.Serializable]
    public class StandSpriteData
    {
        [LabelText("立ち絵")] public Sprite m_Sprite;
        [LabelText("解放フラグ")] public FlagID m_FlagID;
    }

    /// <summary>
    /// テイク
    /// </summary>
    [System.Serializable]
    public class Take
    {
        [LabelText("テイク名")] public string m_Name;

        /// <summary>
        /// Unity does not serialize plain auto-properties, so galleryScene and m_Index must be
        /// assigned at runtime before the button can do anything.
        /// </summary>
        public GalleryScene galleryScene { get; set; }
        public int m_Index { get; set; }
        
        [ListDrawerSettings(Expanded = true,ShowIndexLabels = true)]
        [LabelText("再生の流れ")]public TakeData[] m_TakeDataArray;

        [Button("再生")]
        public void Button()
        {
            // With no scene assigned, the button silently does nothing.
            if (galleryScene != null)
            {
                galleryScene.Play(m_Index);
            }
        }
    }
}
