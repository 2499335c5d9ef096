/*
 * Holds back a subclass test until DataManager exists and reports its new-scene setup finished,
 * then starts the overridable _ExecCoroutine_Test; the default test does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NORROVIO_UI;

public abstract class Test_Base : MonoBehaviour
{
    public virtual IEnumerator _ExecCoroutine_Test()
    {
        yield break;        
    }

    private void Start()
    {
        StartCoroutine(__ExecCoroutineBase());
    }

    private IEnumerator __ExecCoroutineBase()
    {
        DataManager dataManager;
        while ((dataManager = Finder.GetManager<DataManager>()) == null)
        {
            yield return null;
        }

        while (dataManager.GetEndNewSceneSetup() == false)
        {
            yield return null;
        }       

        StartCoroutine(_ExecCoroutine_Test());
    }

}
