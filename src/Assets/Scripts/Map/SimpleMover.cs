/*
 * Moves its transform in a straight line at a fixed speed on each physics step unless paused.
 */
using UnityEngine;

public class SimpleMover : MonoBehaviour, IPausable
{

    [Range(0, 360)]
    public float range;
    public float magnitude;

    public bool pausing { get; private set; }

    public Vector2 velocity
    {
        get
        {
            // range is a heading in degrees from +x; e.g. range 90 with magnitude 2 gives (0, 2).
            return new Vector2(Mathf.Cos(range * Mathf.Deg2Rad), Mathf.Sin(range * Mathf.Deg2Rad)) * this.magnitude;
        }
    }
    void FixedUpdate()
    {
        if (this.pausing) { return; }

        this.transform.position += (Vector3)this.velocity * Time.deltaTime;
    }

    public void Pause()
    {
        this.pausing = true;
    }
    public void UnPause()
    {
        this.pausing = false;
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        // The gizmo shows one second of travel.
        Gizmos.DrawLine(this.transform.position, this.transform.position + (Vector3)this.velocity);
    }
}
