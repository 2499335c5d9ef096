/*
 * Once scene setup ends, binds the input axis to left, so the player keeps moving left with no
 * further input.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NORROVIO_UI;

public class Test_DeepForest : Test_Base
{
    public override IEnumerator _ExecCoroutine_Test()
    {
        var input = Finder.GetManager<InputManager>();
        input.binder.bindAxis = true;
        input.binder.axis = Vector2.left;
        yield return null;
    }
}
