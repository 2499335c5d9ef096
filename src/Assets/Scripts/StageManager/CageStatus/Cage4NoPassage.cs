/*
 * Lets the player recover the lost weapon. If the LOST_WEAPON stage flag is not set, the weapon
 * object is hidden and nothing else runs. Otherwise, a coroutine waits until the pickup collider
 * touches the player body, then blocks input, faces the player left and stops them, and waits for
 * landing. It then plays the pickup animation, clears the status, restores stamina and clears the
 * flag before input returns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using UniRx;
using UniRx.Triggers;

public class Cage4NoPassage :  MonoBehaviour, ISequenceObserver
{
    [LabelText("獲得範囲")]
    public Collider2D m_HortenseCollider = default;
    [LabelText("武器アニメ")]
    public Animator m_HortenseAnimator = default;

    public void NotifyManagerSetupEnded()
    {
        if(!Finder.GetManager<DataManager>().StageHash.GetBool(HashConst.StageBoolConst.ID.LOST_WEAPON))
        {
            m_HortenseAnimator.gameObject.SetActive(false);
            return;
        }
        StartCoroutine(ExecCoroutine());
    }
    
    private IEnumerator ExecCoroutine()
    {
        var player = GameObject.FindGameObjectWithTag("Player");
        var playerControler = player.GetComponent<PlayerControler>();
        var moveAction = playerControler.GetComponent<MoveAction>();
        var directionHandler = playerControler.GetComponent<DirectionHandler>();
        var groundChecker = playerControler.GetComponent<GroundChecker>();
        var playerBody = playerControler.transform.Find("body").GetComponent<Collider2D>();
        var inputManager = Finder.GetManager<InputManager>();

        //コライダが当たるまで待機
        yield return new WaitUntil(() =>
        {
            return m_HortenseCollider.IsTouching(playerBody);
        });
        inputManager.ignoreInput = true;
        directionHandler.Left();
        moveAction.Move(0);
        // Waits until the player is grounded, so a pickup reached mid-air still plays on the
        // ground.
        yield return new WaitWhile(() =>
        {
            return groundChecker.isSky;
        });
        m_HortenseAnimator.Play("Hortense_get", 0, 0);
        // One frame is skipped after Play so that the wait reads the pickup state and not the
        // previous one.
        yield return null;
        yield return new WaitWhile(() =>
        {
            return m_HortenseAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1;
        });
        playerControler.RemoveStatus();
        playerControler.ResumeStamina();
        // With the flag cleared, the next setup of this stage hides the weapon, and EquipChecker
        // with its default flag no longer applies its status.
        Finder.GetManager<DataManager>().StageHash.SetBool(HashConst.StageBoolConst.ID.LOST_WEAPON ,false);
        inputManager.ignoreInput = false;
    }
}
