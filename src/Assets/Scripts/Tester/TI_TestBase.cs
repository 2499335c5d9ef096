/*
 * Base for in-game test stages. Start waits for the input manager, the player tagged Player and
 * its ground contact, pauses 0.1 seconds, then runs the subclass's _ExecCoroutineGround.
 * _ExecManyInput gives subclasses a loop that fires input actions in turn with a delay between
 * them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// デバッグテーブルのベースクラス
/// </summary>
public class TI_TestBase : Stage
{
    public PlayerControler playerControler;
    public InputManager input { get; protected set; }
    public GroundChecker groundChecker { get; protected set; }

    public override SceneType GetSceneType() { return SceneType.InGame; }
    private void Start()
    {
        StartCoroutine(_ExecCoroutine());
    }

    /// <summary>
    /// 仮想メソッド：初期セットアップ終了後
    /// </summary>
    protected virtual IEnumerator _ExecCoroutine()
    {
        while ((input = Finder.GetManager<InputManager>()) == null)
        {
            yield return null;
        }

        while ((playerControler = Finder.GetScriptWithTag<PlayerControler>("Player")) == null)
        {
            yield return null;
        }
        // The player needs a GroundChecker, because the loop below reads it straight away.
        groundChecker = playerControler.GetComponent<GroundChecker>();

        while (groundChecker.isGround == false)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.1f);
        StartCoroutine(_ExecCoroutineGround());
    }

    /// <summary>
    /// 仮想コルーチン：地面に着いた後
    /// </summary>
    protected virtual IEnumerator _ExecCoroutineGround()
    {
        yield break;
    }

    /// <summary>
    /// 配列となったアクションを順に呼ぶ
    /// </summary>
    /// <param name="time">アクションとの待機時間</param>
    /// <param name="arrayAction">行動配列</param>
    /// <param name="endAction">行動終了制御</param>
    /// <returns></returns>
    protected IEnumerator _ExecManyInput(float time, System.Action[] arrayAction, System.Func<bool> endAction = null)
    {
        int index = 0;
        while (true)
        {
            // Actions wrap around, so three actions run in the order A, B, C, A and so on; an
            // empty array throws on the first call.
            arrayAction[index++]();

            if (index >= arrayAction.Length)
            {
                index = 0;
            }

            float waittime = time;
            // Without endAction the loop never ends on its own; when given, it is checked right
            // after each action and on every frame of the wait.
            if (endAction != null && endAction())
            {
                yield break;
            }
            // Each gap lasts one frame plus about time seconds; for example, time 0.5 gives
            // roughly half a second plus a frame.
            yield return null;

            while (waittime > 0.0f)
            {
                if (endAction != null && endAction())
                {
                    yield break;
                }
                waittime = Mathf.Max(0.0f, waittime - Time.deltaTime);
                yield return null;
            }
        }
    }
}
