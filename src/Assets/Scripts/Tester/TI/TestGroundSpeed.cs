/*
 * Records where an object tagged Player is when its collision with this object starts and when it
 * ends, and draws both spots as small cubes in the scene view.
 */
using UnityEngine;

/// <summary>
/// プレイヤーが最初にオブジェクトに接触した場所, 離れたときの場所を記憶する
/// </summary>
public class TestGroundSpeed : MonoBehaviour
{
    public Vector3 playerPosIn;
    public Vector3 playerPosOut;

    private void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.gameObject.tag == "Player")
        {
            playerPosIn = coll.transform.position;
        }
    }
    private void OnCollisionExit2D(Collision2D coll)
    {
        if (coll.gameObject.tag == "Player")
        {
            playerPosOut = coll.transform.position;
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        // Both positions start at the origin, so the cubes sit there until a contact is recorded.
        Gizmos.DrawCube(playerPosIn, Vector3.one * 0.05f);
        Gizmos.color = Color.red;
        Gizmos.DrawCube(playerPosOut, Vector3.one * 0.05f);
    }
}
