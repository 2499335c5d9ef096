/*
 * Applies one weapon hit to an AttackTarget in a fixed order. First come the target and
 * invincibility checks, then HP reduction, damage reaction and knockback, sound and camera shake,
 * hit notifications and status effect, and last of all death handling. MustDie builds a weapon
 * that kills the player once its death effect is set, and it reuses CalcDamage to do so. The
 * sound, player and debug managers are looked up lazily and cached on first need.
 */
using System.Collections;
using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// ダメージ計算をまとめるマネージャ
/// 武器が当たったときのHPの減少、ダメージ状態、ノックバック、状態異常、死亡と死亡演出をつなぐ
/// </summary>
public class DamageManager : ManagerBase
{
    [SerializeField, LabelText("画面揺れ")]
    private ShakeCameraParam m_ShakeCameraParam = new ShakeCameraParam();

    SoundManager m_SoundManager;
    PlayerManager m_PlayerManager;
    DebugManager m_DebugManager;

    /// <summary>
    /// シーンを変更して死ぬやつは、ここで次のシーンを待つ
    /// 次のシーンに移して、そのシーンのセットアップ終了の通知を受けさせる
    /// </summary>
    protected override void OnNewSceneStart()
    {
        // When a scene starts, objects carrying SceneChangeAndDead under this manager are moved
        // under the new scene's behaviour object.
        foreach (var sceneChangeAndDead in GetComponentsInChildren<SceneChangeAndDead>())
        {
            sceneChangeAndDead.transform.parent = sceneBehaviour.transform;
        }
    }

    /// <summary>
    /// 武器によるダメージを与える
    /// </summary>
    /// <param name="target">ダメージを受ける対象</param>
    /// <param name="weapon">当たった武器</param>
    /// <param name="rate">ダメージ通過量</param>
    /// <param name="hitTarget">当たった部位</param>
    public void CalcDamage(AttackTarget target, Weapon weapon, float rate = 1.0f, WeaponTarget hitTarget = null)
    {
        if (target == null || weapon == null)
        {
            return;
        }

        // Disabled weapons and already dead targets are ignored, so a further hit on a dead target
        // does not run death handling again.
        if (weapon.disable || target.isDied)
        {
            return;
        }

        var attackParameter = weapon.attackParameter;
        if (!_IsAttackTarget(target, weapon))
        {
            return;
        }

        var damagedAction = target.damagedAction;

        // A mustDie hit skips both the invincibility check and the target's own invalid-damage
        // check. forceDamage skips only the invalid-damage check, and disableInvincibleMode skips
        // only the invincibility check.
        if (!attackParameter.mustDie)
        {
            if (!attackParameter.disableInvincibleMode && _IsInvincible(target))
            {
                return;
            }

            if (!attackParameter.forceDamage && damagedAction != null && damagedAction.IsInvalidDamage(weapon))
            {
                return;
            }
        }

        // Forced damage ignores the caller's pass-through rate and always uses full power.
        if (attackParameter.forceDamage)
        {
            rate = 1.0f;
        }

        float damageValue = attackParameter.power * rate;
        if (damagedAction != null)
        {
            damageValue *= damagedAction.damageRate;
        }

        // HPを減らす
        bool isDead = attackParameter.mustDie;
        // Without an HP status the target dies only from a mustDie hit; otherwise death is read
        // from the HP left after the hit.
        var hpStatus = target.hpStatus;
        if (hpStatus != null)
        {
            if (attackParameter.mustDie)
            {
                hpStatus.hp = 0;
            }
            else
            {
                // Damage is rounded up and HP floors at 0. For example, power 10, rate 0.5 and
                // damageRate 1.5 give 7.5, so 20 HP becomes 12, while 5 HP becomes 0 and counts as
                // dead.
                hpStatus.hp = Mathf.Max(0, hpStatus.hp - Mathf.CeilToInt(damageValue));
            }
            isDead = hpStatus.hp <= 0;
        }

        // ダメージ状態とノックバック
        if (damagedAction != null)
        {
            damagedAction.Damaged(weapon, damageValue);
        }

        if (attackParameter.useKnockBack)
        {
            // Knockback happens only if the target also carries a KnockBackAction.
            var knockBackAction = target.GetComponent<KnockBackAction>();
            if (knockBackAction != null)
            {
                knockBackAction.ExecKnockBack(attackParameter, weapon);
            }
        }

        _PlaySound(attackParameter, damagedAction, isDead);

        if (attackParameter.mustShakeCamera)
        {
            var mainCamera = GameObject.FindWithTag("MainCamera");
            if (mainCamera != null)
            {
                mainCamera.GetComponent<ShakeCamera>().CallShake(ShakeCamera.TypeShake.NORMAL, m_ShakeCameraParam);
            }
        }

        // 当たったことを知らせる
        if (hitTarget != null)
        {
            hitTarget.HitAction(weapon);
        }

        // The weapon's owner is told of every landed hit, including the killing one, before death
        // handling runs.
        if (weapon.owner != null)
        {
            weapon.owner.SendDamageAction(weapon);
        }

        // 状態異常
        if (!isDead && target.isPlayer && weapon.additiveStatus != null)
        {
            if (weapon.additiveStatus.EnableAttach(target))
            {
                target.playerControler.SetAdditiveStatus(weapon.additiveStatus, weapon.owner);
            }
        }

        // Death handling comes last, so the reactions, sounds and notifications above have already
        // run.
        if (isDead)
        {
            _Dead(target, weapon);
        }
    }

    /// <summary>
    /// プレイヤーを必ず死なせる武器を作る
    /// 呼び出し側が死亡演出や立ち絵を設定した後、プレイヤーに当たる
    /// </summary>
    public Weapon MustDie()
    {
        var weaponObject = new GameObject("MustDie");
        weaponObject.transform.parent = transform;
        weaponObject.AddComponent<WeaponOwner>();

        var weapon = weaponObject.AddComponent<Weapon>();
        weapon.attackParameter = new AttackParameter();
        weapon.attackParameter.mustDie = true;
        weapon.attackParameter.attackType = AttackParameter.AttackType.PlayerOnly;

        // The hit is deferred to a coroutine, so the caller can still assign deadProcess to the
        // returned weapon.
        StartCoroutine(_ExecCoroutine_MustDie(weapon));

        return weapon;
    }

    IEnumerator _ExecCoroutine_MustDie(Weapon weapon)
    {
        // 武器の準備(死亡演出の決定)を待つ
        yield return new WaitUntil(() => weapon.deadProcess != null);

        // Once deadProcess is set, the coroutine hits the object tagged Player, or does nothing if
        // there is none; the PlayerOnly type limits the weapon to player targets.
        var player = GameObject.FindGameObjectWithTag("Player");
        if (player == null)
        {
            yield break;
        }

        CalcDamage(player.GetComponent<AttackTarget>(), weapon);
    }

    /// <summary>
    /// この武器が対象を攻撃できるか
    /// </summary>
    bool _IsAttackTarget(AttackTarget target, Weapon weapon)
    {
        var attackParameter = weapon.attackParameter;

        bool isOwnerPlayer = false;
        if (weapon.owner != null)
        {
            // A weapon skips its own owner unless isOwnerTargetOnAttack is set.
            if (!attackParameter.isOwnerTargetOnAttack && weapon.owner.gameObject == target.gameObject)
            {
                return false;
            }
            isOwnerPlayer = weapon.owner.GetComponent<PlayerControler>() != null;
        }

        // Opposite compares sides: a weapon owned by a player hits non-players, and a weapon with
        // no player owner hits the player. Attack types not listed here allow any target.
        switch (attackParameter.attackType)
        {
            case AttackParameter.AttackType.Opposite:
                return isOwnerPlayer != target.isPlayer;
            case AttackParameter.AttackType.EnemyOnly:
                return !target.isPlayer;
            case AttackParameter.AttackType.PlayerOnly:
                return target.isPlayer;
        }

        return true;
    }

    bool _IsInvincible(AttackTarget target)
    {
        if (target.damagedAction != null && target.damagedAction.isInvincible)
        {
            return true;
        }

        // The debug no-damage mode protects only the player.
        if (target.isPlayer)
        {
            if (m_DebugManager == null)
            {
                m_DebugManager = Finder.GetManager<DebugManager>();
            }

            if (m_DebugManager != null && m_DebugManager.isNoDamageMode)
            {
                return true;
            }
        }

        return false;
    }

    void _PlaySound(AttackParameter attackParameter, DamagedAction damagedAction, bool isDead)
    {
        if (m_SoundManager == null)
        {
            m_SoundManager = Finder.GetManager<SoundManager>();
            if (m_SoundManager == null)
            {
                return;
            }
        }

        var audioClip = attackParameter.hitAudioClip;
        // A killing hit plays finishAudioClip instead of the hit clip when one is set.
        if (isDead && attackParameter.finishAudioClip != null)
        {
            audioClip = attackParameter.finishAudioClip;
        }

        if (audioClip != null)
        {
            m_SoundManager.PlaySE(SOUND_TYPE.SE, audioClip);
        }

        if (isDead || attackParameter.ignoreDamageVoice || damagedAction == null)
        {
            return;
        }

        var arrayVoice = damagedAction.arrayDamageVoice;
        if (arrayVoice != null && arrayVoice.Length > 0)
        {
            // Integer Random.Range excludes its upper bound, so the index always falls within the
            // array and any voice can be chosen.
            m_SoundManager.PlaySE(SOUND_TYPE.VOICE, arrayVoice[Random.Range(0, arrayVoice.Length)]);
        }
    }

    void _Dead(AttackTarget target, Weapon weapon)
    {
        if (target.deadAction != null)
        {
            target.deadAction.Dead(weapon);
        }

        if (weapon.owner != null)
        {
            weapon.owner.KilledAction(weapon);
        }

        // The remaining steps apply only to the player: marking the player manager dead and
        // starting the weapon's death effect.
        if (!target.isPlayer)
        {
            return;
        }

        if (m_PlayerManager == null)
        {
            m_PlayerManager = Finder.GetManager<PlayerManager>();
        }

        if (m_PlayerManager != null)
        {
            m_PlayerManager.stateDead = true;
        }

        // 死亡演出
        if (weapon.deadProcess != null)
        {
            weapon.deadProcess.StartProcess(weapon);
        }
    }
}
