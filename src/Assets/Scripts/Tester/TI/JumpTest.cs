/*
 * Repeatedly drives the player with alternating right and left axis input and shows how long the
 * jump action's sustain lasts each time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using NORROVIO_UI;

/// <summary>
/// 「続行ジャンプ」の入力時に時間を数える
/// 1f / 60fr
/// </summary>
public class JumpTest : TI_TestBase
{
    public Text sustaimTime;

    protected override IEnumerator _ExecCoroutineGround()
    {
        bool isRight = true;
        var jumpAction = playerControler.GetComponent<JumpAction>();

        while (true)
        {
            // The binding is released for one frame between cycles before the next direction is
            // applied.
            input.binder.bindAxis = false;
            yield return null;

            input.binder.bindAxis = true;
            input.binder.axis = isRight ? Vector2.right : Vector2.left;
            isRight = !isRight;

            sustaimTime.text = "";
            float time = 0.0f;
            yield return null;
            // These two frames are counted unconditionally before isSustain is first polled, so
            // they are part of the displayed time.
            time += Time.deltaTime;

            yield return null;
            time += Time.deltaTime;

            while (jumpAction.isSustain)
            {
                yield return null;
                time += Time.deltaTime;
            }

            sustaimTime.text = time.ToString();
            // The next cycle waits until the jump has ended.
            while (jumpAction.isJumping)
            {
                yield return null;
            }
        }
    }

    private void _LocalBreak() { }
}
