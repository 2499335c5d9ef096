/*
 * Each frame, plays the configured Animator state while the owner's DamagedAction reports damaged
 * or its DeadAction reports died. The owner defaults to the parent object, either action component
 * may be absent, and without an Animator nothing happens.
 */
using UnityEngine;

/// <summary>
/// ダメージステートのアニメーション
/// </summary>
public class DamgedStateAnimation : MonoBehaviour {

    // MonoBehavior内設定項目.

    /// <summary>
    /// アニメーションの対象となるオブジェクト
    /// </summary>
    public GameObject owner = default;

    /// <summary>
    /// ダメージアクション
    /// </summary>
    private DamagedAction _damagedAction = default;
    private DeadAction _deadAction = default;

    private Animator _animator = default;

    /// <summary>
    /// ダメージ&死亡時に再生するアニメーション名
    /// </summary>
    public string changeAnimationName;

    /// <summary>
    /// 初期化関数
    /// </summary>
    private void Start() {

        if (owner == null) {
            // ownerが存在しない場合は親を対象に設定する
            owner = gameObject.transform.parent.gameObject;
        }

        // ownerのダメージアクションを取得。以降、ここから情報を取得する
        _damagedAction = owner.GetComponent<DamagedAction>();
        // ownerの死亡アクションを取得。以降、ここから情報を取得する
        _deadAction = owner.GetComponent<DeadAction>();

        // animatorを取得
        _animator = GetComponent<Animator>();
    }

    /// <summary>
    /// 更新関数
    /// </summary>
    private void Update() {

        // The Animator is read from this object, not from owner.
        if (_animator == null) {
            return;
        }

        // Damage and death both trigger the same changeAnimationName state; there is no separate
        // death clip.
        bool isDamage = false;

        // ダメージ時の処理
        if (_damagedAction != null) {
            // ダメージアクションがある場合は、ダメージ状態かどうか確認する
            if (_damagedAction.isDamaged) {
                // ダメージイベント発生
                isDamage = true;
            }
        }

        // 死亡時の処理
        if (_deadAction != null) {
            // 死亡アクションがある場合は、死亡状態かどうか確認する
            if (_deadAction.isDied) {
                // 死亡イベント発生
                isDamage = true;
            }
        }

        // ダメージ&死亡時の処理
        if (isDamage) {

            // ステータスをダメージ用に更新
            _animator.Play(changeAnimationName);
        }
    }
}
