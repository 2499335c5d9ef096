/*
 * Puts the player back at m_ReSpawnTransform whenever it falls below the height of m_StopY. The
 * player is looked up only in NotifyManagerSetupEnded, so Update does nothing until that call.
 */
using UnityEngine;

public class ReSpawn : MonoBehaviour, ISequenceObserver
{
    [Sirenix.OdinInspector.LabelText("リスポーン座標")]
    public Transform m_ReSpawnTransform;
    [Sirenix.OdinInspector.LabelText("最悪想定Y")]
    public Transform m_StopY;

    private PlayerControler m_PlayerController;
    private Rigidbody2D_Controler m_Rigidbody2D_Controler;

    void Update()
    {
        if(this.m_PlayerController == null) { return; }

        // Only y is compared. The player is moved with CommonUtillity.SetXY, and then
        // ResetVelocity is called on its Rigidbody2D_Controler.
        if(this.m_PlayerController.transform.position.y < this.m_StopY.transform.position.y)
        {
            var player = this.m_PlayerController.transform;
            player.position = CommonUtillity.SetXY(player.position, this.m_ReSpawnTransform.transform.position);
            this.m_Rigidbody2D_Controler.ResetVelocity();
        }
    }

    public void NotifyManagerSetupEnded()
    {
        this.m_PlayerController = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControler>();
        this.m_Rigidbody2D_Controler = this.m_PlayerController.GetComponent< Rigidbody2D_Controler>();
    }

    void OnDrawGizmosSelected()
    {
        if(this.m_StopY == null)
        {
            return;
        }

        var y = this.m_StopY.position;
        var basePosition = this.transform.position;
        // Draws a 200-unit line at the stop height, centred on this object's x; e.g. an x of 10
        // gives a line from -90 to 110.
        var start = basePosition.x * Vector3.right + Vector3.right * -100 + Vector3.up * y.y;
        var end = basePosition.x * Vector3.right + Vector3.right * 100 + Vector3.up * y.y;

        Gizmos.color = Color.green;
        Gizmos.DrawLine(start, end);
        Gizmos.DrawSphere(this.m_ReSpawnTransform.position, 0.25f);
    }
}
