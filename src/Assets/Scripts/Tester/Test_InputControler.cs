/*
 * Plays a scripted list of commands in order once the scene is set up. Walk binds the input axis,
 * Wait pauses, and GachaGacha spends its time in 0.05-second steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NORROVIO_UI;

public class Test_InputControler : Test_Base
{
    public enum Cmd
    {
        Walk,
        Wait,
        GachaGacha,
    }

    public enum Direction
    {
        Left,
        Right,
        Up,
        Down,
    }

    [System.Serializable]
    public class BindData
    {
        public Cmd cmd;
        public Direction direction;
        public float time;
    }

    public BindData[] arrayBindData;
    private readonly string[] arrayButtonName = new string[]{ "Jump", "Attack", "Shoot", };

    public override IEnumerator _ExecCoroutine_Test()
    {
        var input = Finder.GetManager<InputManager>();

        foreach (var data in arrayBindData)
        {
            switch (data.cmd)
            {
                case Cmd.Walk:
                    input.binder.bindAxis = true;
                    // Only Right maps to right; Left, Up and Down all walk left, and nothing here
                    // unbinds the axis, so it stays bound through later commands.
                    input.binder.axis = data.direction == Direction.Right ? Vector2.right : Vector2.left;
                    yield return null;
                    break;
                case Cmd.Wait:
                    yield return new WaitForSeconds(data.time);
                    break;
                case Cmd.GachaGacha:
                    float time = 0.0f;
                    int  index = 0;

                    // Runs whole steps until the total reaches data.time; for example, 0.12 takes
                    // three steps, 0.15 seconds.
                    while (time < data.time)
                    {
                        yield return new WaitForSeconds(0.05f);
                        time += 0.05f;
                        if (++index >= arrayButtonName.Length)
                        {
                            index = 0;
                        }
                    }
                    break;
            }
        }
    }
}
