/*
 * A serializable step record edited in the inspector. m_TakeDataType names the action, and Odin
 * ShowIf attributes show only the fields that action uses, under the LabelText captions. Hidden
 * fields are still serialized by Unity and keep their values when the type is changed.
 */
using Sirenix.OdinInspector;
using System;
using UnityEngine;

namespace GalleryDB
{
    [Serializable]
    public class TakeData
    {
        /// <summary>
        /// Selects the step kind; every ShowIf below compares against this value.
        /// </summary>
        [LabelText("内容")]
        public TakeDataType m_TakeDataType;
        /// <summary>
        /// A PlayAnimation step uses this animator together with the state name and the wait flag.
        /// </summary>
        [ShowIf("m_TakeDataType", TakeDataType.PlayAnimation)]
        [LabelText("再生対象")]
        public Animator m_TargetAnimator;
        [ShowIf("m_TakeDataType", TakeDataType.PlayAnimation)]
        [LabelText("再生ステート名")]
        public string m_PlayStateName;
        [ShowIf("m_TakeDataType", TakeDataType.PlayAnimation)]
        [LabelText("再生終了を待つ")]
        public bool m_IsEndPlayAnim;
        [ShowIf("m_TakeDataType", TakeDataType.SetDeadSprite)]
        [LabelText("差し替える立ち絵")]
        public Sprite m_DeadSprite;
        [ShowIf("m_TakeDataType", TakeDataType.Wait_VariusAnimEvent)]
        [LabelText("対象")]
        public VariousAnimEvent m_VariusAnimEvent;
        [ShowIf("m_TakeDataType", TakeDataType.Wait_VariusAnimEvent)]
        [LabelText("イベント名")]
        public string m_VAEEventName;
        [ShowIf("m_TakeDataType", TakeDataType.PlaySound)]
        [LabelText("サウンドタイプ")]
        public SOUND_TYPE m_SoundType;
        [ShowIf("m_TakeDataType", TakeDataType.PlaySound)]
        [LabelText("AudioClip")]
        public AudioClip m_AudioClip;
        [ShowIf("m_TakeDataType", TakeDataType.SetActive)]
        [LabelText("対象ゲームオブジェクト")]
        public GameObject m_TargetObject;
        [ShowIf("m_TakeDataType", TakeDataType.SetActive)]
        [LabelText("アクティブにするならチェック")]
        public bool m_IsActive;
        /// <summary>
        /// Expression form of ShowIf, so one Transform field serves both SetPosition and
        /// SetCameraByTransform steps.
        /// </summary>
        [ShowIf("@this.m_TakeDataType == TakeDataType.SetPosition || this.m_TakeDataType == TakeDataType.SetCameraByTransform")]
        [LabelText("対象Transform")]
        public Transform m_Transform;
        [ShowIf("m_TakeDataType", TakeDataType.SetPosition)]
        [LabelText("座標")]
        public Vector3 m_SetPosition;
        /// <summary>
        /// The animator, parameter name and value together make up one SetAnimationBool step.
        /// </summary>
        [ShowIf("m_TakeDataType", TakeDataType.SetAnimationBool)]
        [LabelText("アニメーター")]
        public Animator m_AnimParamBoolAnimator;
        [ShowIf("m_TakeDataType", TakeDataType.SetAnimationBool)]
        [LabelText("パラメータ名")]
        public string m_AnimParamBoolName;
        [ShowIf("m_TakeDataType", TakeDataType.SetAnimationBool)]
        [LabelText("設定")]
        public bool m_AnimParamBool;
    }
}
