/*
 * Base class for status effects that are carried by their own GameObject. Setup records the
 * AttackTarget that was hit and the weapon owner, parents this object under the target and marks
 * the status active. Derived classes read target in their Start overrides. DestroyStatus
 * unregisters the status from the player's controller and destroys this object.
 */
using UnityEngine;
using Sirenix.OdinInspector;

/// <summary>
/// コンポーネントの追加による状態異常
/// </summary>
public class AdditiveStatus : MonoBehaviour
{
    /// <summary>
    /// 状態異常を受けているゲームオブジェクト
    /// </summary>
    public GameObject target { get; private set; }
    /// <summary>
    /// 状態異常を受けているゲームオブジェクトの内
    /// ダメージを受けうる部分
    /// </summary>
    public AttackTarget attackTarget { get; protected set; }
    /// <summary>
    /// プレイヤーマネージャ
    /// </summary>
    public PlayerManager playerManager { get; private set; }
    /// <summary>
    /// 状態異常を付与した武器の所有者
    /// </summary>
    public WeaponOwner weaponOwner { get; private set; }

    [LabelText("立ち絵")]
    public Sprite m_Sprite;
    public string           statusName;

    /// <summary>
    /// 状態異常の付与に成功したか
    /// </summary>
    public bool IsActive { get; protected set; }

    /// <summary>
    /// 付与できるか通知する.
    /// </summary>
    public virtual bool EnableAttach(AttackTarget attackTarget)
    {
        return false;
    }

    /// <summary>
    /// 状態異常装着時の設定
    /// </summary>
    public void Setup(AttackTarget inAttackTarget, WeaponOwner owner)
    {
        this.attackTarget = inAttackTarget;
        target = attackTarget.gameObject;
        transform.parent = target.transform;
        weaponOwner = owner;

        IsActive = true;
    }
    
    /// <summary>
    /// 文字列タグでの装着時の関数
    /// </summary>
    public virtual void Start()
    {
        // Without Setup, target is still null at this point, so the status applies to its own
        // GameObject.
        if(target == null)
        {
            target = gameObject;
            playerManager = Finder.GetManager<PlayerManager>();
        }
    }


    /// <summary>
    /// この状態異常を停止させる
    /// </summary>
    public virtual void DestroyStatus()
    {
        // Skipped when Setup never ran, since only Setup sets attackTarget.
        if (attackTarget != null)
        {
            playerManager = Finder.GetManager<PlayerManager>();

            //プレイヤーが死んでいるならリストに関わる操作はしない。
            //すでにアタッチの一覧のリストは1フレーム前に破棄されており
            //今更リストの操作をしても意味がなく、Nullとなるため実行すると例外が発生
            if (attackTarget.isPlayer && playerManager.isDied)
            {
                // Returns before IsActive is cleared and before this object is destroyed.
                return;
            }

            playerManager.playerControler.RemoveStatus(this);
        }

        IsActive = false;

        //次の1フレームで全員からアタッチが消滅する
        //しかし、プレイヤー自身は1フレームではアタッチ一覧の要素を削除しきれない
        Destroy(gameObject);
    }
}
