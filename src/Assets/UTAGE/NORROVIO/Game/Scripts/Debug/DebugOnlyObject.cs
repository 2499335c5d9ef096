/*
 * Removes its own GameObject at Awake when an AllManager exists in the scene.
 */
using UnityEngine;

public class DebugOnlyObject : MonoBehaviour 
{
	// Use this for initialization
	void Awake () {
        if ( FindObjectOfType<AllManager>() != null )
        {
            Destroy(gameObject);
        }
	}
}
