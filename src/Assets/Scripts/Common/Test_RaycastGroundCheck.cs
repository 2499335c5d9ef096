/*
 * Debug overlay that prints the referenced GroundChecker's current state on each GUI pass.
 */
using UnityEngine;

public class Test_RaycastGroundCheck : MonoBehaviour {

	public GroundChecker groundChecker;

   

    void OnGUI()
    {
        var tmp = this.groundChecker;

        GUILayout.Label("state :  " + tmp.state);
    }
}
