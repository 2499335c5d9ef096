/*
 * Wanders a small creature between random points inside a named area collider, and steers it
 * around the player while the player touches a separate search area. Update runs the
 * HandlerStateFunc, whose current action is _State_Move. When the handler's isFirst flag is set,
 * that action picks a target and starts a coroutine that glides there, idles, then hands
 * _State_Move back to the handler. FixedUpdate watches contact between the player's body and the
 * search area and restarts the cycle whenever that contact begins or ends.
 */
using System.Collections;
using UnityEngine;

public class SmallKagimushi : MonoBehaviour
{
    public string areaName = "kagimushi_area";
    public string playerArea = "player_area";
    public float min;
    public float max;
    public float speed;
    public float idleTimeMin;
    public float idleTimeMax;

    private HandlerStateFunc _handlerStatFunc;
    private Collider2D _kagimushiArea;
    private Collider2D _playerSearchArea;
    private Collider2D _playerBody;
    private bool _isPlayerTouching;
    private Vector2 _fromPosition;
    private Vector2 _toPosition;

    private IEnumerator _coroutine;
    private void Awake()
    {
        // The areas and the player body are looked up by object name once; a missing object throws
        // here.
        _kagimushiArea = GameObject.Find(areaName).GetComponent<Collider2D>();
        _playerSearchArea = GameObject.Find(playerArea).GetComponent<Collider2D>();
        _playerBody = GameObject.Find("Player/body").GetComponent<Collider2D>();

        _handlerStatFunc = new HandlerStateFunc();
        _handlerStatFunc.SetActionCurrent(_State_Move);
    }

    //歩き
    private void _State_Move()
    {
        if (_handlerStatFunc.isFirst == true) 
        {
            // Up to 20 random offsets are tried, and the first whose target lies inside the area
            // collider is taken.
            int count = 20;
            bool isContain = false;
            while (count > 0)
            {
                var rotation = Random.Range(0.0f, Mathf.PI * 2.0f);
                // A random direction scaled by a random length between min and max.
                Vector2 movePos = new Vector2(Mathf.Cos(rotation), Mathf.Sin(rotation)) * Random.Range(min, max);
                Vector2 fromPosition = new Vector2(transform.position.x, transform.position.y);
                Vector2 toPosition = fromPosition + movePos;
                if (_isPlayerTouching == true)
                {
                    // While the player is near, the target is the player's position minus the
                    // offset: a point min to max away from the player, on the side opposite the
                    // offset.
                    toPosition = (Vector2)_playerBody.transform.position - movePos;
                }

                if (_kagimushiArea.OverlapPoint(toPosition) == true)
                {
                    _fromPosition = fromPosition;
                    _toPosition = toPosition;
                    count = 0;
                    isContain = true;
                    // Facing follows the sign of the offset's x: a negative x sets scale x to 1,
                    // otherwise to -1.
                    if (movePos.x < 0) { var ls = transform.localScale; ls.x =  1.0f; transform.localScale = ls; }
                    else               { var ls = transform.localScale; ls.x = -1.0f; transform.localScale = ls; }
                }
                else
                {
                    count--;
                }
            }

            if (isContain == true)
            {
                _coroutine = _ExecCoroutine_Move(_State_Move);
                StartCoroutine(_coroutine);
                return;
            }
            // With no valid target after 20 tries, no move starts and _State_Move is handed back
            // to the handler as its current action.
            _handlerStatFunc.SetActionCurrent(_State_Move);
        }
    }

    private IEnumerator _ExecCoroutine_Move(System.Action endFunc)
    {
        // Travel time is distance over speed; for example, 3 units at speed 1.5 takes 2 seconds.
        float maxTime = Vector2.Distance(_toPosition, _fromPosition) / speed;
        float time = maxTime;

        // A zero distance skips both the glide and the idle wait.
        if (maxTime <= 0.0f)
        {
            _handlerStatFunc.SetActionCurrent(endFunc); 
            yield break;
        }

        while (time > 0.0f)
        {
            // Progress runs from 0 to 1 as time counts down; z is kept, so only x and y move.
            Vector3 pos = (Vector3)Vector2.Lerp(_fromPosition, _toPosition, 1.0f - (time / maxTime));
            pos.z = transform.position.z;
            transform.position = pos;

            yield return null;
            time -= Time.deltaTime;
        }
        {
            // Snaps to the exact target, because the last frame's time step can leave the lerp
            // short of it.
            Vector3 pos = (Vector3)_toPosition;
            pos.z = transform.position.z;
            transform.position = pos;
        }

        time = Random.Range(idleTimeMin, idleTimeMax);
        while (time > 0.0f)
        {
            yield return null;
            time -= Time.deltaTime;
        }

        _handlerStatFunc.SetActionCurrent(endFunc);
    }

    private void Update()
    {
        if (_handlerStatFunc != null)
        {
            _handlerStatFunc.Update();
        }
    }

    private void FixedUpdate()
    {
        var flag = _isPlayerTouching;
        _isPlayerTouching = Physics2D.IsTouching(_playerBody, _playerSearchArea);
        // A change in contact either way aborts the current glide or idle and starts a new target
        // search.
        if (flag != _isPlayerTouching && _coroutine != null)
        {
            StopCoroutine(_coroutine);
            _handlerStatFunc.SetActionCurrent(_State_Move);
        }
    }
}
