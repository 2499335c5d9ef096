/*
 * Holds the attack data and presentation settings of one damaging collider, and links it to its
 * WeaponOwner. Start finds the owner by searching from this component, unless SetOwner has already
 * run. Start also makes sure a death-process component exists, adding a Default one when none is
 * present. In the editor, selecting the object draws its knockback as a green line.
 */
using UnityEngine;
using UniRx;
using DeadProcess;
using Sirenix.OdinInspector;

public class Weapon : MonoBehaviour
{
    /// <summary>
    /// オーナー
    /// </summary>
    public WeaponOwner owner { get; private set; }

    /// <summary>
    /// 説明
    /// </summary>
    [LabelText("説明(データに影響なし)")]
    public string description;

    /// <summary>
    /// 死亡演出
    /// </summary>
    public ProcessBase deadProcess { get; private set; }

    /// <summary>
    /// エフェクトでる場所
    /// </summary>
    public WeaponEffectPosition weponEffectPosition { get; private set; }

    public bool disable { get; set; }

    /// <summary>
    /// ダメージアクション
    /// </summary>
    private DamagedAction damagedAction { get; set; }

    /// <summary>
    /// 武器の種類
    /// </summary>
    [LabelText("武器の種類")]
    public WeaponType m_WeaponType;

    public enum WeaponType
    {
        /// <summary>
        /// 敵の攻撃
        /// </summary>
        Enemy,

        /// <summary>
        /// エルフの攻撃
        /// </summary>
        Hortence,

        /// <summary>
        /// 弓
        /// </summary>
        Arrow,
    }

    void Awake()
    {
        weponEffectPosition = GetComponentInChildren<WeaponEffectPosition>();
    }

    void Start()
    {
        // SetOwner can run before Start, so the search only fills an empty owner and an explicit
        // assignment wins.
        if (owner == null)
        {
            owner = Finder.SearchOwner<WeaponOwner>(this);
        }

        deadProcess = GetComponent<ProcessBase>();
        if( deadProcess == null )
        {
            deadProcess = gameObject.AddComponent<Default>();
        }
    }

    public string deadUI_AnimationName = string.Empty;

    /// <summary>
    /// 状態異常
    /// </summary>
    [LabelText("状態異常")]
    public AdditiveStatus additiveStatus;

    /// <summary>
    /// 死んだときの立ち絵
    /// </summary>
    [LabelText("死亡時の立ち絵")]
    public Sprite deadUI_Sprite;

    // ダメージ量やノックバック値などを持つやつ
    public AttackParameter attackParameter;

    /// <summary>
    /// Unlike the search in Start, this also caches the owner's DamagedAction; a null owner throws
    /// a NullReferenceException here.
    /// </summary>
    public void SetOwner(WeaponOwner inOwner)
    {
        owner = inOwner;
        damagedAction = owner.gameObject.GetComponent<DamagedAction>();
    }

    void OnEnable()
    {

    }

    private void OnDrawGizmosSelected()
    {
        if (attackParameter == null) { return; }
        if (!attackParameter.useKnockBack) { return; }

        Vector2 knockbackVector = attackParameter.knockBackVector;

        var weaponOwner = Finder.SearchOwner<WeaponOwner>(this);
        if( weaponOwner != null )
        {
            var directionHandler = weaponOwner.GetComponent<DirectionHandler>();
            // Knockback angles are set as if facing right, so an owner that faces left by default
            // gets the horizontal part mirrored.
            if(directionHandler != null && directionHandler.defaultIsLeft)
            {
                knockbackVector.x = -1.0f * knockbackVector.x;
            }
        }

        // Scales the unit direction by a tenth of the power: angle 0, power 30 and a left-facing
        // owner give (-3, 0).
        knockbackVector = (knockbackVector * attackParameter.knockBackPower / 10.0f);

        Gizmos.color = Color.green;
        Gizmos.DrawLine(transform.position, transform.position + (Vector3)knockbackVector);
    }
}
