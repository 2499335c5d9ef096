/*
 * Decides on each physics step whether the body stands on ground, slides, is airborne, is knocked
 * back or is bound. FixedUpdate refreshes a list of downward linecast hits from the child
 * GroundPoint, sorted by x. _calculateGroundState then turns the hit normals, GroundPoint's
 * contact count and its glide-layer check into a state, which CallSky and knockBackState may
 * override. Other components read the result through state and the is* properties, and
 * TryGetContactPoint2D hands out normals from the same list.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using NORROVIO.Common;
using NORROVIO_Extension;

[RequireComponent(typeof(Rigidbody2D))]
public class GroundChecker : MonoBehaviour
{
    /// <summary>
    /// Maximum angle in degrees between a hit normal and straight up for that hit to count as
    /// footing.
    /// </summary>
    public float limitAngleForGround = 45;

    public bool knockBackState { get; set; }

    [HideInInspector]
    public List<RaycastHit2D> _listRayCastHit2D_Now;

    public enum State
    {
        Foothold,
        Foothold_LineCast,
        Glide,
        Sky,
        Bind,
        KnockBack,
    }

    private State _state;
    public State state
    {
        get { return this._state; }
        set 
        {
            this._state = value;
        }
    }

    public bool isFoothold
    {
        get {
            return this.state == State.Foothold || this.state == State.Foothold_LineCast;
        }
    }
    public bool isGlide
    {
        get
        {
            return this.state == State.Glide;
        }
    }
    public bool isSky
    {
        get{
            return this.state == State.Sky;
        }
    }
    public bool isGround
    {
        get
        {
            return this.isFoothold || this.isGlide;
        }
    }

    private LayerMask _groundLayer;

    public bool skyFixed
    {
        get
        {
            if (this._rigidBody2D == null) { return false; }
            return this._rigidBody2D.mode == Rigidbody2D_Controler.Mode.Fly;
        }
    }

    private GroundPoint _groundPoint;
    private bool _forceSkyState;
    private Rigidbody2D_Controler _rigidBody2D;

    public Rigidbody2D bestNormalRigidbody { get; private set; }

    public void SetDisable()
    {
        this.state = State.Bind;

        this._groundPoint.SetDisable();
    }

    public void SetEnable()
    {
        this.state = State.Sky;
        this._groundPoint.SetEnable();
    }

    public bool TryGetContactPoint2D(TypeDirection inType, out Vector2 outNormal)
    {
        outNormal = Vector2.zero;

        if (this.state == State.Sky) { return false; }

        // Right takes the hit with the smallest x; any other direction takes the hit with the
        // largest x.
        if (inType == TypeDirection.Right)
        {
            outNormal = this._listRayCastHit2D_Now.First().normal;
        }
        else
        {
            outNormal = this._listRayCastHit2D_Now.Last().normal;
        }

        return true;
    }

    void Awake()
    {
        this._groundPoint = this.GetComponentInChildren<GroundPoint>();
        this._listRayCastHit2D_Now = new List<RaycastHit2D>();
        this._rigidBody2D = this.GetRigidbody2D_Controler();

        this.state = State.Sky;
    }

    public void CallSky()
    {
        this._forceSkyState = true;
    }
    public void OffSky()
    {
        this._forceSkyState = false;
    }

    private void _updateRaycastData()
    {
        this._listRayCastHit2D_Now.Clear();

        if (this._groundPoint == null) { return;  }

        foreach (var hit in this._groundPoint.GetAllRaycast())
        {
            this._listRayCastHit2D_Now.Add(hit);
        }
        // Sorts left to right by x scaled by 1000 and truncated to int, so points less than 0.001
        // apart compare as equal.
        this._listRayCastHit2D_Now.Sort((a, b) =>
        {
            return (int)((a.point.x * 1000) - (b.point.x * 1000));
        });
    }

    private void FixedUpdate()
    {
        if (this._listRayCastHit2D_Now == null) { return;  }

        // The list is refreshed even while bound, so TryGetContactPoint2D still sees current hits.
        this._updateRaycastData();

        if(this.state == State.Bind){return ;}
        // 引力や力をあたえられて地面からの高さが変わる場合
        // 地面を歩くか滑るか空中にいるかを決める
        var stateOld = this._calculateGroundState();
        // Footing is judged from the computed state before any override, so forcing Sky while
        // standing still clears knockBackState.
        var isFoothold = stateOld == State.Foothold || stateOld == State.Foothold_LineCast;

        var state = stateOld;

        if (this._forceSkyState)
        {
            state = State.Sky;
        }

        // Knockback lasts until footing is found and outranks a forced Sky; e.g. with
        // knockBackState set and no footing, the result is KnockBack even after CallSky.
        if(this.knockBackState && !isFoothold)
        {
            state = State.KnockBack;
        }
        else
        {
            this.knockBackState = false;
        }

        this.state = state;
    }

    private GroundChecker.State _calculateGroundState()
    {
        var state = State.Foothold;
        var limitAngle = float.MaxValue;

        this.bestNormalRigidbody = null;

        // No hits means Sky; any hits start as Glide and become footing only if one normal is flat
        // enough. For example, a normal of (0.5, 0.866) is 30 degrees from up, which is under the
        // default 45.
        if (this._listRayCastHit2D_Now.Count == 0)
        {
            state = State.Sky;
        }
        else
        {
            state = State.Glide;

            foreach (var hit in this._listRayCastHit2D_Now)
            {
                var angle = Vector2.Angle(hit.normal, Vector2.up);
                if (angle < this.limitAngleForGround)
                {
                    state = State.Foothold;
                    // Footing seen only by a linecast, with no physical contact, becomes
                    // Foothold_LineCast, or Sky in the stage's new sky-ground mode.
                    if (this._groundPoint.CollisionNum <= 0)
                    {
                        state = State.Foothold_LineCast;

                        if (_groundPoint.IsSkyGroundNewMode)
                        {
                            // 強制的天空化
                            state = State.Sky;
                        }
                    }

                    // Tracks the flattest qualifying hit; its rigidbody is kept unless it is this
                    // body's own.
                    if (angle < limitAngle)
                    {
                        limitAngle = angle;
                        if (hit.rigidbody != this._rigidBody2D._rigidbody2D)
                        {
                            this.bestNormalRigidbody = hit.rigidbody;
                        }
                    }
                }
            }
        }

        // 両足の床がGlideGroundなら滑っても良い（上記ステートを上書き）
        if (_groundPoint && _groundPoint.IsAllGlideGround()) {
            // Runs after every other rule, so contacts that are all on glide ground give Glide
            // even when no linecast hit.
            state = State.Glide;
        }

        return state;
    }
}
