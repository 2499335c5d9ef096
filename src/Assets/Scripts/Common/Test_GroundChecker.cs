/*
 * Debug overlay that prints the referenced GroundChecker's isGround and isGlide on each GUI pass.
 */
using UnityEngine;

public class Test_GroundChecker : MonoBehaviour
{

    public GroundChecker groundChecker;


    void OnGUI()
    {
        var tmp = this.groundChecker;
        GUILayout.Label("isGround: " + tmp.isGround.ToString());
        GUILayout.Label("isGlide : " + tmp.isGlide.ToString());
    }
}
