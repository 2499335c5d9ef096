/*
 * Probes a small box at this object's position for bodies on the enemy and player body layers. It
 * reports blocked when another body's rigidbody sits ahead of the owner in the direction of
 * travel.
 */
using NORROVIO_Extension;
using UnityEngine;

public class MoveInpassible : MonoBehaviour
{
    public float area = 0.01f;
    public Collider2D[] _arrayResult;
    public int checkNum = 3;
    public int hitNum;
    private int layerMask;
    public bool moveInpassible { get; private set; }

    public Rigidbody2D owner;

    void Awake()
    {
        // checkNum caps how many overlapping colliders one probe can see.
        _arrayResult = new Collider2D[checkNum];
        layerMask = (1 << LayerMask.NameToLayer("EnemyBody") | (1 << LayerMask.NameToLayer("PlayerBody") | 1 << LayerMask.NameToLayer("BodyOnlyEnemy")));
        owner = Finder.SearchOwner<Rigidbody2D>(this);
    }

    public bool Inpassible(float speed)
    {
        // Cleared first because OverlapBoxNonAlloc writes only as many entries as it finds, which
        // would otherwise leave stale ones from earlier probes.
        for (int i = 0; i < _arrayResult.Length; i++)
        {
            _arrayResult[i] = null;
        }

        Physics2D.OverlapBoxNonAlloc(transform.position, transform.localScale * area, 0f, _arrayResult, layerMask);

        hitNum = 0;
        for (int i = 0; i < _arrayResult.Length; i++)
        {
            if (_arrayResult[i] != null && (_arrayResult[i].attachedRigidbody != null && _arrayResult[i].attachedRigidbody != owner)) {
                // A speed of zero counts as leftward, so a body to the left blocks even when
                // standing still; a body at exactly the owner's x never blocks.
                if (_arrayResult[i].attachedRigidbody.transform.position.x > owner.transform.position.x && speed > 0f) {
                    return true;
                }

                if (_arrayResult[i].attachedRigidbody.transform.position.x < owner.transform.position.x && speed <= 0f) {
                    return true;
                }
            }
        }

        return false;
    }

    public void OnDrawGizmos()
    {
        Gizmos.color = Color.green - Color.black * 0.5f;
        Gizmos.DrawCube(transform.position, transform.localScale * area);
        foreach (Transform child in transform)
        {
            Gizmos.DrawLine(transform.position, child.position);
        }
    }
}
