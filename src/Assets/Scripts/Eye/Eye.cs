/*
 * Drives a boss eye that turns a child transform toward the player and fires a beam in a repeating
 * cycle. StartBattle starts the cycle. FollowPlayer tracks the player with an easing turn for
 * m_LaserStartTime seconds. Laser then plays the beam clip with a constant-speed turn and hands
 * back to FollowPlayer when the clip ends. During the beam, tracking, camera shake and the beam
 * collider are switched by string events from the eye's animation. Update applies the turn and
 * requests damage while the beam touches the player body. A death from the dead action cuts the
 * cycle and plays the dead clip.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UniRx;
using UnityEngine;
using Sirenix.OdinInspector;

public class Eye : EnemyBase
{
    public enum State
    {
        Wait,
        FollowPlayer,
        Laser,
        Dead
    }


    public enum Mode
    {
        TimeLerp,
        Linear
    }

    [LabelText("目本体")]
    public Transform m_Eye;
    [LabelText("追いつく時間")]
    public float m_FollowTime;
    [LabelText("レーザー開始時間")]
    public float m_LaserStartTime;
    [LabelText("角速度")]
    public float m_AngleSpeed;
    [LabelText("レーザーの揺れ")]
    public ShakeCameraParam m_ShakeCameraParam;
    [LabelText("ビームコライダー")]
    public Collider2D m_BeamCollider;
    [LabelText("ダメージ武器")]
    public Weapon m_Weapon;

    SoundManager m_SoundManager;

    /// <summary>
    /// Current eye angle in degrees about Z, measured from straight down. m_ToAngle is the target
    /// angle, recomputed on every search frame.
    /// </summary>
    public float m_Angle;
    public float m_ToAngle;

    Animator m_EyeAnimator;

    /// <summary>
    /// Update calls SerchUpdate only while this is true. FollowPlayer sets it directly, while the
    /// laser relies on the Follow and FollowEnd events.
    /// </summary>
    bool m_IsSearch;

    Mode m_Mode;

    public override void Awake()
    {
        base.Awake();
        m_BeamCollider.enabled = false;
    }


    public void StartBattle()
    {
        _SetState(State.FollowPlayer);
    }

    // _ ------------------------------ 共通処理
    protected override void SetupAll()
    {
        base.SetupAll();
        m_SoundManager = Finder.GetManager<SoundManager>();

        m_EyeAnimator = m_Eye.GetComponent<Animator>();

        // イベント連携
        // Follow,FollowEnd,Shake,StopShake,BeamStart,BeamEnd
        m_Eye.GetComponent<VariousAnimEvent>().vaeStringFuncProp
            .Subscribe((name) =>
            {
                switch (name)
                {
                    case "Follow":
                        m_IsSearch = true;
                        break;
                    case "FollowEnd":
                        m_IsSearch = false;
                        break;
                    case "Shake":
                        GameObject.FindWithTag("MainCamera").GetComponent<ShakeCamera>().CallShake(ShakeCamera.TypeShake.BASE, m_ShakeCameraParam);
                        break;
                    case "StopShake":
                        GameObject.FindWithTag("MainCamera").GetComponent<ShakeCamera>().CallShake(ShakeCamera.TypeShake.BASE, ShakeCameraParam.StopShake);
                        break;
                    case "BeamStart":
                        m_BeamCollider.enabled = true;
                        break;
                    case "BeamEnd":
                        m_BeamCollider.enabled = false;
                        break;
                }
            });


        m_DeadAction.isDiedUxProp
            .Where(isdead => isdead)
            .Subscribe((isDead)=>
            {
                _SetState(State.Dead);
            });

        m_BeamCollider.enabled = false;
    }


    void _SetState(State inState)
    {
        // Stopping all coroutines also ends the routine that called this method, so each state
        // routine hands over as its last step. Wait has no case here and leaves the eye idle.
        StopAllCoroutines();
        m_BeamCollider.enabled = false;
        switch (inState)
        {
            case State.FollowPlayer:
                StartCoroutine(_FollowPlayer());
                break;
            case State.Laser:
                StartCoroutine(_Laser());
                break;
            case State.Dead:
                StartCoroutine(_Dead());
                break;
        }
    }


    public override void Update()
    {
        base.Update();

        if (!IsSetupComplete) return;
        if (m_IsSearch)
        {
            SerchUpdate();
        }
        // Checked every frame, so damage is requested on each frame of contact while the beam
        // collider is enabled.
        if(m_BeamCollider.IsTouching(m_PlayerBody))
        {
            m_DamageManager.CalcDamage(m_PlayerControler.GetComponent<AttackTarget>(),m_Weapon,1);
        }
    }

    IEnumerator _Dead()
    {
        m_SoundManager.FadeOut(SOUND_TYPE.SE, 0.2f);
        m_EyeAnimator.Play("dead", 0, 0);
        GameObject.FindWithTag("MainCamera").GetComponent<ShakeCamera>().CallShake(ShakeCamera.TypeShake.BASE, ShakeCameraParam.StopShake);
        // One frame lets the animator switch clips before normalizedTime is read; without it the
        // old clip's time could end the wait early.
        yield return null;
        m_IsSearch = false;
        yield return new WaitWhile(()=>(m_EyeAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime<1));
    }

    IEnumerator _FollowPlayer()
    {
        m_EyeAnimator.Play("wait");
        float laserTime = m_LaserStartTime;
        m_IsSearch = true;
        m_Mode = Mode.TimeLerp;
        while (true)
        {
            laserTime -= Time.deltaTime;
            if (laserTime < 0)
            {
                break;
            }

            yield return null;
        }

        // Tracking stops here, and during the beam it resumes only through the Follow event.
        m_IsSearch = false;
        _SetState(State.Laser);

        yield break;
    }

    IEnumerator _Laser()
    {
        m_EyeAnimator.Play("beam");
        m_Mode = Mode.Linear;
        yield return null;

        yield return new WaitWhile(() => (m_EyeAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1));
        _SetState(State.FollowPlayer);
    }

    void SerchUpdate()
    {
        // Aims a quarter unit below the player body. The cast through Vector2 drops the z
        // difference, so the angle is taken in the 2D plane.
        var to = (Vector3)(Vector2)(m_PlayerBody.transform.position - Vector3.up * 0.25f - this.transform.position);
        // Vector3.Angle only spans 0 to 180, so targets on the left are mirrored. A target
        // straight right gives 90 and one straight left gives 270.
        m_ToAngle = Vector3.Angle(Vector3.down, to.normalized);
        if (to.x < 0)
        {
            m_ToAngle = 360 - m_ToAngle;
        }
        if (m_Mode == Mode.TimeLerp)
        {
            // Closes a fixed fraction of the gap each frame. With m_FollowTime 0.5 at 60 fps, t is
            // about 0.033, so the turn slows as it nears the target.
            m_Angle = Mathf.LerpAngle(m_Angle, m_ToAngle, Time.deltaTime / m_FollowTime);
        }
        else
        {
            var distAngle = Mathf.DeltaAngle(m_Angle, m_ToAngle);
            var rot = 1f;
            if (distAngle != 0)
            {
                // Turns m_AngleSpeed * deltaTime degrees as a fraction of the gap: speed 90,
                // deltaTime 0.02 and gap 30 give 0.06, a 1.8 degree step. LerpAngle clamps the
                // fraction at 1, so an oversized step lands exactly on target. A zero gap keeps 1
                // and avoids dividing by zero.
                rot = Mathf.Abs(m_AngleSpeed * Time.deltaTime / distAngle);
            }
            m_Angle = Mathf.LerpAngle(m_Angle, m_ToAngle, rot);
        }



        // The rotation is rebuilt from identity, so m_Angle alone decides it. A rotation of 90
        // about Z turns the down direction to the right.
        m_Eye.transform.rotation = Quaternion.identity;
        m_Eye.transform.rotation *= Quaternion.AngleAxis(m_Angle, Vector3.forward);
    }

}
