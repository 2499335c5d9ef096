/*
 * Temporarily moves this object's EnemyBody-layer objects onto the BodyOnlyEnemy layer and moves
 * them back when a countdown runs out. An offbodyTimer of 0 means no countdown is active.
 */
using UnityEngine;

public class EnemyLayerChanger : MonoBehaviour
{

    public enum State
    {
        Idle,
        TimerOffBody,
    }

    public int enemyBodyLayer { get; private set; }
    public int bodyOnlyEnemyLayer { get; private set; }

    public float offbodyTimer;

    void Awake()
    {
        enemyBodyLayer = LayerMask.NameToLayer("EnemyBody");
        bodyOnlyEnemyLayer = LayerMask.NameToLayer("BodyOnlyEnemy");
    }

    /// <summary>
    /// An inTime of 0 switches the layers but never restores them, since Update skips a zero timer.
    /// </summary>
    public void OffBodyWithTimer(float inTime)
    {
        _Layer2Layer(this.enemyBodyLayer, this.bodyOnlyEnemyLayer);
        this.offbodyTimer = inTime;
    }

    void _Layer2Layer(int layerA, int layerB)
    {
        foreach (var child in Finder.GetMyAllObject(this.gameObject))
        {
            if (child.layer == layerA)
            {
                child.layer = layerB;
            }
        }
    }

    void Update()
    {
        if(this.offbodyTimer == 0) {return;}

        // Clamping at 0 makes the restore below run once and then parks Update.
        this.offbodyTimer = Mathf.Max(this.offbodyTimer - Time.deltaTime, 0);

        if(this.offbodyTimer <= 0)
        {
            _Layer2Layer(this.bodyOnlyEnemyLayer, this.enemyBodyLayer);
        }
    }
}
