/*
 * Tags a game object with a free-form labelName string.
 */
using UnityEngine;

public class Label : MonoBehaviour {

    public string labelName;

}
