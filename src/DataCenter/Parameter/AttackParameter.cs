using UnityEngine;
using Sirenix.OdinInspector;
using System;

/// <summary>
/// Serializable so it can be edited inline on a Weapon. The inspector attributes only gate editing:
/// holdTime and overwirteInvincibleTime stay stored even when overwriteDamageTime is off, and
/// m_KnockBackObject is shown only for the two object-based knockback types. targetObject is a
/// property, so Unity does not serialize it; it exists only at runtime. Unity stores enum fields by
/// integer value, so reordering any enum here changes existing assets.
/// </summary>
[Serializable]
public class AttackParameter
{
    /// <summary>
    /// 攻撃力
    /// </summary>
    [LabelText("攻撃力")]
    public int power;

    /// <summary>
    /// 自分自身もダメージを受ける
    /// </summary>
    [LabelText("自分もダメージを受ける")]
    public bool isOwnerTargetOnAttack = false;

    /// <summary>
    /// 硬直時間上書きすべきかどうか
    /// falseの場合は敵キャラごとに定められた値になる
    /// </summary>
    [BoxGroup("硬直時間")]
    [LabelText("硬直時間上書き")]
    public bool overwriteDamageTime;

    /// <summary>
    /// 上書きする硬直時間
    /// </summary>
    [EnableIf("overwriteDamageTime")]
    [BoxGroup("硬直時間")]
    [LabelText("上書き硬直時間")]
    public float holdTime;

    /// <summary>
    /// 上書きする無敵時間
    /// </summary>
    [BoxGroup("硬直時間")]
    [EnableIf("overwriteDamageTime")]
    [LabelText("上書き無敵時間")]
    public float overwirteInvincibleTime;

    /// <summary>
    /// ノックバックするかどうか
    /// </summary>
    [BoxGroup("ノックバック")]
    [LabelText("ノックバックするか")]
    public bool useKnockBack = false;

    /// <summary>
    /// ノックバックの向き
    /// </summary>
    [EnableIf("useKnockBack")]
    [BoxGroup("ノックバック")]
    [LabelText("ノックバック時の向き")]
    public KnockBackType knockBackType;

    /// <summary>
    /// ノックバックターゲット(未使用時は Null)
    /// </summary>
    [EnableIf("useKnockBack")]
    [BoxGroup("ノックバック")]
    [ShowIf("@this.knockBackType == KnockBackType.ToTargetObject || this.knockBackType == KnockBackType.TargetObjectToPlayerVector")]
    public Transform m_KnockBackObject;

    /// <summary>
    /// 攻撃タイプ
    /// </summary>
    public AttackType attackType;

    /// <summary>
    /// ターゲット
    /// </summary>
    public GameObject targetObject { get; set; }

    /// <summary>
    /// ノックバックのスピード
    /// </summary>
    [BoxGroup("ノックバック")]
    [LabelText("飛ばす威力")]
    public float knockBackPower;

    /// <summary>
    /// ノックバックの方向(設定はプレイヤーが右向きの状態)
    /// </summary>
    [BoxGroup("ノックバック")]
    [LabelText("飛ばす角度")]
    public float knockBackDirection;

    /// <summary>
    /// 自身の向きとダメージを与えた物体の向きを失くす
    /// </summary>
    [BoxGroup("ノックバック")]
    [LabelText("プレイヤー向き")]
    public KnockBackPlayerDirection m_KnockBackPlayerDirection;

    /// <summary>
    /// 死をもって償え
    /// </summary>
    public bool mustDie;

    /// <summary>
    /// ダメージフィルター等を無視して必ずダメージを受けるとき用
    /// </summary>
    public bool forceDamage;

    /// <summary>
    /// カメラを揺らす
    /// </summary>
    public bool mustShakeCamera;

    /// <summary>
    /// ダメージ音
    /// </summary>
    public AudioClip hitAudioClip;

    /// <summary>
    /// ダメージを受けたときの音
    /// </summary>
    public AudioClip finishAudioClip;

    /// <summary>
    /// 向きを変更しない向きを変更しない向きを変更しない
    /// </summary>
    public bool noChangeDirection;

    /// <summary>
    /// ダメージボイスを無視する
    /// </summary>
    public bool ignoreDamageVoice;

    /// <summary>
    /// 無敵モードを無視
    /// </summary>
    public bool disableInvincibleMode;

    /// <summary>
    /// 今の設定のノックバックベクトル
    /// </summary>
    public Vector2 knockBackVector
    {
        get
        {
            // Converts degrees to a unit vector, authored for a right-facing player: 0 gives (1,
            // 0), 90 gives (0, 1), 180 gives (-1, 0). The length is always 1, so callers scale it
            // by knockBackPower.
            return new Vector2(Mathf.Cos(knockBackDirection * Mathf.Deg2Rad), Mathf.Sin(knockBackDirection * Mathf.Deg2Rad));
        }
    }

    /// <summary>
    /// 攻撃対象
    /// </summary>
    public enum AttackType
    {
        /// <summary>
        /// New targets go at the end so stored indices keep their meaning.
        /// </summary>
        Opposite,
        All,
        EnemyOnly,
        PlayerOnly,
    }

    /// <summary>
    /// ノックバック時の向き
    /// </summary>
    public enum KnockBackType
    {
        /// <summary>
        /// ノックバック値の向
        /// </summary>
        SameDirection,

        /// <summary>
        /// 物体の位置からプレイヤーに向かうベクトル
        /// </summary>
        ObjectToPlayerVector,

        /// <summary>
        /// 指定した物体に向かうベクトル
        /// </summary>
        ToTargetObject,

        /// <summary>
        /// ノックバック値の反対向き
        /// </summary>
        InverseDirection,

        /// <summary>
        /// 指定した物体からプレイヤーに向かうベクトル
        /// </summary>
        TargetObjectToPlayerVector
    }

    /// <summary>
    /// プレイヤーの向きを与えた物体に対してどう向かせるか
    /// </summary>
    public enum KnockBackPlayerDirection
    {
        /// <summary>
        /// 何もしない
        /// </summary>
        None,

        /// <summary>
        /// 反転させる
        /// </summary>
        Inverse,

        /// <summary>
        /// 一緒にしてしまう
        /// </summary>
        Same,
    }
}
