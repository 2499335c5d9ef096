/*
 * Holds an inspector-assigned AnimatorOverrideController and nothing else.
 */
using UnityEngine;
using static BasicClass;

public class Test : MonoBehaviour
{
    public AnimatorOverrideController controler;
}
