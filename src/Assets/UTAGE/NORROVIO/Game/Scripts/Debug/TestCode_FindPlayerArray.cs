/*
 * Collects every Player-tagged object on Awake and again on each P press, logging a counter that
 * is shared across instances.
 */
using UnityEngine;

public class TestCode_FindPlayerArray : MonoBehaviour
{
    public GameObject[] arrayControler;

    public void Awake()
    {
        arrayControler = GameObject.FindGameObjectsWithTag("Player");
    }

    static int num = 0;
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.P))
        {
            Debug.Log(string.Format("Reget: {0}", num++));
            arrayControler = GameObject.FindGameObjectsWithTag("Player");
        }
    }
}
