/*
 * Plays a random voice clip at random intervals while the player's HP state is Red and the player
 * stands idle on the ground. Update runs whichever step _action holds: setup waits for
 * SoundManager, waiting waits for Permit, the timer counts down and plays a clip, and the
 * completion callback returns to waiting.
 */
using NORROVIO_Extension;
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class DamageWaitVoice : RestrictionBase
{
    public AudioClip[] arrayAudioClip;
    public float waitTimeMin;
    public float waitTimeMax;

    SoundManager soundManager {get;set;}
    PlayerManager playerManager { get; set; }

    void Awake()
    {
        SetInhibitor<BindedAction>(obj =>
        {
            return (obj as BindedAction).isBinded;
        });
        SetInhibitor<SitAction>(obj =>
        {
            return (obj as SitAction).isSitting;
        });

        SetInhibitor<HammerAction>(obj =>
        {
            return (obj as HammerAction).isAttacking;
        });

        SetInhibitor<ShootAction>(obj =>
        {
            return (obj as ShootAction).isShooting;
        });

        SetInhibitor<DeadAction>(obj =>
        {
            return (obj as DeadAction).isDied;
        });

        SetInhibitor<KnockBackAction>(obj => {
            return (obj as KnockBackAction).isKnockBack;
        });

        SetInhibitor<SinkAction>(obj => {
            return (obj as SinkAction).isSinking;
        });

        SetInhibitor<MoveAction>(obj => {
            return (obj as MoveAction).isMoving;
        });

        // Negated, so being off the ground blocks.
        SetInhibitor<GroundChecker>(obj => {
            return !(obj as GroundChecker).isGround;
        });

        _action = _Action_Setup;
    }

    /// <summary>
    /// Repeated every frame until SoundManager is found. PlayerManager may still be null, and
    /// Permit treats that as denial.
    /// </summary>
    void _Action_Setup()
    {
        soundManager = Finder.GetManager<SoundManager>();
        playerManager = Finder.GetManager<PlayerManager>();
        if (soundManager != null)
        {
            _action = _Action_Wait;
        }
    }

    /// <summary>
    /// Allows only when the base checks pass, a PlayerManager exists, the player is not dead and
    /// the HP state is Red.
    /// </summary>
    public override bool Permit()
    {
        if (base.Permit())
        {
            if (playerManager == null)
            {
                return false;
            }

            if (playerManager.stateDead)
            {
                return false;
            }

            if (playerManager.hpState == PlayerHP_State.Red)
            {
                return true;
            }
        }

        return false;
    }

    void _Action_Wait()
    {
        if (Permit())
        {
            _action = _Action_SoundTimer;
            // Random.Range on floats picks a delay between waitTimeMin and waitTimeMax, both
            // inclusive.
            _timer = Random.Range(waitTimeMin,waitTimeMax);
        }
    }

    float _timer;
    void _Action_SoundTimer()
    {
        // Losing permission during the countdown returns to waiting, and a new random delay is
        // drawn the next time.
        if (!Permit())
        {
            _action = _Action_Wait;
            return;
        }

        _timer -= Time.deltaTime;
        if (_timer <= 0f)
        {
            soundManager.PlaySE(SOUND_TYPE.VOICE, arrayAudioClip[Random.Range(0,arrayAudioClip.Length)], () =>
            {
                return (!Permit());
            },0, ()=>
            {
                _action = _Action_Wait;
            });
            _action = _Action_Playing;
        }
    }

    /// <summary>
    /// Nothing happens in this step; only the completion callback passed to PlaySE moves the
    /// machine back to waiting.
    /// </summary>
    void _Action_Playing()
    {

    }

    System.Action _action;
    void Update()
    {
        if (_action != null)
        {
            _action();
        }
    }
}
