/*
 * Each frame tells every AreaMover whether its check point lies inside any of m_Collider2Ds.
 */
using UnityEngine;

public class MovingArea : MonoBehaviour
{

    [Sirenix.OdinInspector.LabelText("制限対象")]
    public AreaMover[] m_Observers;
    public Collider2D[] m_Collider2Ds;

    void Update()
    {

        foreach (var areaMover in this.m_Observers)
        {
            var isInArea = false;
            foreach (var collider2D in this.m_Collider2Ds)
            {
                // One overlap is enough, so the search stops at the first collider that contains
                // the point.
                if (collider2D.OverlapPoint(areaMover.m_Transform.position))
                {
                    isInArea = true;
                    break;
                }
            }

            areaMover.SetInArea(isInArea);
        }
    }
}
