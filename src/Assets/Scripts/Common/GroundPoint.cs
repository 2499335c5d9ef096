/*
 * Feeds ground data to GroundChecker from two sources: downward linecasts against the Ground layer
 * from each offset in arrayCheckPosition, and a dictionary of current physical collisions kept by
 * the collision callbacks. GetAllRaycast yields at most one hit per offset, while CollisionNum and
 * IsAllGlideGround summarise the dictionary. CheckCollision runs every frame and every physics
 * step and prunes entries whose collider has gone null. The stage's sky-ground mode flag is read
 * at Awake if scene setup has already ended, and again when NotifyManagerSetupEnded is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class GroundPoint : MonoBehaviour, ISequenceObserver
{
    [SerializeField]
    private Vector2[] arrayCheckPosition;

    [SerializeField]
    private float lineSize;

    /// <summary>
    /// A single-slot buffer reused by every linecast, so each offset reports only one hit.
    /// </summary>
    readonly RaycastHit2D[] m_ArrayNonAllocRaycastHit = new RaycastHit2D[1];
    /// <summary>
    /// Caps how many stale entries one CheckCollision pass can remove; any more are left for the
    /// next pass.
    /// </summary>
    readonly GameObject[] m_RemoveArray = new GameObject[5]; // 5 is player leg 

    private LayerMask _groundLayer;
    private int GlideGroundLayer;

    public bool IsSkyGroundNewMode { get; private set; }

    public Dictionary<GameObject, Collision2D> DictCollision2D { get; private set; }

    public int CollisionNum { get { return this.GetContactCollisionNum(); } }

    public void SetDisable()
    {
        this.DictCollision2D.Clear();
        this.GetComponent<Collider2D>().enabled = false;
    }

    public void SetEnable()
    {
        this.GetComponent<Collider2D>().enabled = true;
    }

    /// <summary>
    /// Lazy iterator: the casts run as the caller enumerates, and each yield copies the struct out
    /// of the shared buffer.
    /// </summary>
    public IEnumerable<RaycastHit2D> GetAllRaycast()
    {
        for (var i = 0; i < this.arrayCheckPosition.Length; i++)
        {
            var hitNum = this._GetGroundOne(this.arrayCheckPosition[i]);
            if (hitNum >= 1)
            {
                if (hitNum > 1)
                {
                    Debug.LogWarning("hitNum Many");
                }

                if (this.m_ArrayNonAllocRaycastHit[0].collider == null)
                {
                    continue;
                }
                yield return this.m_ArrayNonAllocRaycastHit[0];
            }
        }
    }

    public bool IsAllGlideGround()
    {
        var countGlide = 0;
        var countValid = 0;
        foreach (var c in this.DictCollision2D)
        {
            if (c.Value.collider == null)
            {
                continue;
            }

            foreach (var contact in c.Value.contacts)
            {
                countValid++;
                if (((Component)contact.collider).gameObject.layer == this.GlideGroundLayer)
                {
                    countGlide++;
                }
            }
        }

        // Counts individual contact points, not collisions, and no contacts at all gives false;
        // e.g. 3 contacts with 2 on GlideGround gives false.
        return countValid != 0 && countValid == countGlide;
    }
    private int GetContactCollisionNum()
    {
        // Old mode counts every tracked object. In new mode an edge collider counts only if one of
        // its contacts has a normal with an upward component, while any other entry counts,
        // including one whose collider is null.
        if (!this.IsSkyGroundNewMode)
        {
            return this.DictCollision2D.Count;
        }

        var result = 0;
        foreach (var c in this.DictCollision2D)
        {
            if (c.Value.collider != null ? c.Value.collider is EdgeCollider2D : false)
            {
                var num = c.Value.contacts.Count(contact =>
                {
                    return Vector2.Dot(contact.normal, Vector2.up) > 0;
                });

                if (num > 0)
                {
                    result++;
                }
            }
            else
            {
                result++;
            }
        }

        return result;
    }

    void Awake()
    {
        // Shifted into a bit mask for the linecast filter; GlideGroundLayer stays a plain layer
        // index that is compared against object layers.
        this._groundLayer = (LayerMask)(1 << LayerMask.NameToLayer("Ground"));
        this.GlideGroundLayer = LayerMask.NameToLayer("GlideGround");

        this.DictCollision2D = new Dictionary<GameObject, Collision2D>();

        var managerBase = Finder.GetManager<SequenceManager>();
        if (managerBase != null && managerBase.GetEndNewSceneSetup() && managerBase.sceneBehaviour != null)
        {
            if (managerBase.sceneBehaviour is Stage instance)
            {
                this.IsSkyGroundNewMode = instance.m_IsSkyGroundNewMode;
            }
        }
    }

    void OnCollisionEnter2D(Collision2D col)
    {
        // Keyed by game object, so a second collision with the same object replaces the first.
        this.DictCollision2D[col.gameObject] = col;
    }

    void OnCollisionExit2D(Collision2D col)
    {
        if (this.DictCollision2D.ContainsKey(col.gameObject))
        {
            this.DictCollision2D.Remove(col.gameObject);
        }
    }

    int _GetGroundOne(Vector2 pos)
    {
        var myPos = this.transform.position;
        // Offsets are added in world space, ignoring rotation and scale, and each line runs
        // lineSize units straight down.
        var start = (Vector3)pos + myPos;
        var end = ((Vector3)pos) + Vector3.down * this.lineSize + myPos;

        return Physics2D.LinecastNonAlloc(start, end, this.m_ArrayNonAllocRaycastHit, this._groundLayer);
    }

    void Update()
    {
        this.CheckCollision();
    }
    void FixedUpdate()
    {
        this.CheckCollision();
    }

    private void CheckCollision()
    {
        for (var i = 0; i < this.m_RemoveArray.Length; i++)
        {
            this.m_RemoveArray[i] = null;
        }

        var removeRequestIndex = 0;
        // Stops collecting at five; removal happens after the loop because a dictionary can't be
        // changed while it is being enumerated.
        foreach (var c in this.DictCollision2D)
        {
            if (c.Value.collider == null)
            {
                this.m_RemoveArray[removeRequestIndex++] = c.Key;
                if (removeRequestIndex >= this.m_RemoveArray.Length)
                {
                    break;
                }
            }
        }

        for (var i = 0; i < this.m_RemoveArray.Length; i++)
        {
            if (this.m_RemoveArray[i] == null)
            {
                continue;
            }
            this.DictCollision2D.Remove(this.m_RemoveArray[i]);
        }
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        var myPos = this.transform.position;
        foreach (var pos in this.arrayCheckPosition)
        {
            var start = (Vector3)pos + myPos;
            var end = ((Vector3)pos) + Vector3.down * this.lineSize + myPos;

            Gizmos.DrawLine(start, end);
        }
    }


    /// <summary>
    /// Same read as in Awake, for objects created before scene setup finished.
    /// </summary>
    public void NotifyManagerSetupEnded()
    {
        var managerBase = Finder.GetManager<SequenceManager>();
        if (managerBase != null && managerBase.GetEndNewSceneSetup() && managerBase.sceneBehaviour != null)
        {
            if (managerBase.sceneBehaviour is Stage instance)
            {
                this.IsSkyGroundNewMode = instance.m_IsSkyGroundNewMode;
            }
        }
    }

}
