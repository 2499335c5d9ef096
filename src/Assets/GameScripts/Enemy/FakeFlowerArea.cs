/*
 * A zone that builds up a status effect on the player for as long as they touch m_Area.
 * NotifyManagerSetupEnded must run first to look up the player and the managers; until then Update
 * does nothing. Each m_StatusTime seconds of contact raises m_Lv and sets the player's speed rate
 * from m_SpeedRateArray. Level 0 also deals m_Weapon damage, swaps the UI sprite and marks the
 * player abnormal. Once the level passes the end of the array, m_DeadWeapon damage is dealt once
 * and the zone stops updating. Staying out of the area for m_RemainTime seconds undoes everything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Sirenix.OdinInspector;

public class FakeFlowerArea : MonoBehaviour, ISequenceObserver
{
    [LabelText("効果範囲")]
    public Collider2D m_Area;
    [LabelText("状態変化中の画像")]
    public Sprite m_Sprite;
    [LabelText("状態変化死亡の画像")]
    public Sprite m_SpriteDead;
    [LabelText("状態進化時間")]
    public float m_StatusTime;
    [LabelText("状態異常発生用武器")]
    public Weapon m_Weapon;
    [LabelText("死亡用武器")]
    public Weapon m_DeadWeapon;
    /// <summary>
    /// Seconds the player must stay outside the area before the effect resets.
    /// </summary>
    public float m_RemainTime;
    /// <summary>
    /// Speed rates indexed by level; its length also sets how many levels come before the death
    /// step.
    /// </summary>
    public float[] m_SpeedRateArray;

    UIManager m_UIManager;

    PlayerControler m_PlayerControler;
    Collider2D m_PlayerBody;
    MoveAction m_PlayerMoveAction;
    PlayerManager m_PlayerManager;

    [LabelText("現在のレベル")]
    public int m_Lv;
    /// <summary>
    /// Countdown to the next level; it only runs down while the player is touching the area.
    /// </summary>
    public float m_Time;

    /// <summary>
    /// 準備が完了したか
    /// </summary>
    bool m_IsSetupEnded = false;


    Slow_Status m_SlowStatus;
    DamageManager m_DamageManager;
    AttackTarget m_PlayerTarget;
    float m_RemainTimeCounter;
    bool m_DeadFlag;

    /// <summary>
    /// 全マネージャーの準備が完了
    /// </summary>
    public void NotifyManagerSetupEnded()
    {
        m_UIManager = Finder.GetManager<UIManager>();
        // Requires an object tagged Player that has a PlayerControler and a child named "body"
        // with a Collider2D. If there is no such object, the lookup returns null and this line
        // throws.
        m_PlayerControler = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControler>();
        m_PlayerBody = m_PlayerControler.transform.Find("body").GetComponent<Collider2D>();
        m_PlayerMoveAction = m_PlayerControler.GetComponent<MoveAction>();
        m_DamageManager = Finder.GetManager<DamageManager>();
        m_PlayerManager = Finder.GetManager<PlayerManager>();
        m_PlayerTarget = m_PlayerControler.GetComponent<AttackTarget>();

        m_IsSetupEnded = true;
    }

    void Update()
    {
        if (!m_IsSetupEnded)
        {
            return;
        }
        // After the death step the zone is inert for the rest of its life.
        if (m_DeadFlag)
            return;

        if (m_Area.IsTouching(m_PlayerBody))
        {
            // Example with m_StatusTime 2 and an array of length 3: the first contact sets rate
            // [0], and levels are raised at 2 s and 4 s of contact. At 6 s m_Lv is 3, which is not
            // below the length, so the death branch runs.
            if (m_Time <= 0)
            {
                if (m_Lv == 0)
                {
                    m_DamageManager.CalcDamage(m_PlayerTarget, m_Weapon, 1);
                    m_UIManager.UiLabine.SetDeadSprite(m_Sprite);
                    m_PlayerControler.SetAbnormal(true);
                }
                if (m_Lv < m_SpeedRateArray.Length)
                {
                    m_PlayerMoveAction.ExternalAdditiveRate = m_SpeedRateArray[m_Lv];
                }
                else
                {
                    m_DeadFlag = true;
                    StartCoroutine(_Dead());
                    //死亡
                    return;
                }
                m_Time = m_StatusTime;
                m_Lv++;
            }

            // Refilled on every touching frame, so the exit countdown always starts from the full
            // m_RemainTime.
            m_RemainTimeCounter = m_RemainTime;
            m_Time = Mathf.Max(0, m_Time - Time.deltaTime);
        }
        else
        {
            if (m_RemainTimeCounter > 0)
            {
                // Clamping to 0 makes the exact equality test below succeed, and it succeeds on
                // one frame only because the counter then stays at 0.
                m_RemainTimeCounter = Mathf.Max(0, m_RemainTimeCounter - Time.deltaTime);
                if (m_RemainTimeCounter == 0)
                {
                    m_UIManager.UiLabine.ResumeSprite();
                    m_PlayerControler.SetAbnormal(false);
                    m_PlayerMoveAction.ExternalAdditiveRate = 1f;
                    m_Lv = 0;
                    m_Time = 0;
                }
            }
        }
    }

    /// <summary>
    /// Looks up the player's AttackTarget again instead of using the cached m_PlayerTarget.
    /// </summary>
    IEnumerator _Dead()
    {
        m_DamageManager.CalcDamage(m_PlayerControler.GetComponent<AttackTarget>(), m_DeadWeapon, 1);
        yield break;
    }
}
