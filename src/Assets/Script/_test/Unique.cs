/*
 * Holds two strings that Util.Update prepends to its cipher constants.
 */
using UnityEngine;

public class Unique : MonoBehaviour {

    public string x;

    public string y;

   
}
