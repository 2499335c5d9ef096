/*
 * Scores button mashing: each fresh press adds one to a counter that drains over time. Update
 * reports success once the counter passes the threshold, or failure once an optional time limit
 * expires. Input comes from the InputManager found at construction. The timer and counter persist
 * until Reset, so each new attempt starts with Reset, followed by one Update per frame.
 */
using UnityEngine;

public class GachaGachaSystem
{
    [System.Serializable]
    public struct Data
    {
        [Tooltip("インプット量がこれを超えると外れる")]
        public float threshold;
        [Tooltip("放置すると加算量が減る時間")]
        public float decrease;
        public float limitTime;
    }

    public enum TypeStatus
    {
        Success,
        Failure,
        Running,
    }

    public Data data;
    public float _timer { get; private set; }
    public float _countThreshold { get; private set; }
    private float _threshold { get { return data.threshold; } }
    private float _decrease { get { return data.decrease; } }
    private float _limitTime { get { return data.limitTime; } }

    private bool _axisH_isDown = false;
    private bool _axisV_isDown = false;
    public InputManager input { get; private set; }
    public bool IsForeverRunning { get; set; }

    public GachaGachaSystem(Data data)
    {
        input = Finder.GetManager<InputManager>();
        this.data = data;
    }

    public void Reset()
    {
        _countThreshold = 0.0f;
        _timer = 0.0f;
    }

    public TypeStatus Update()
    {
        // A limit of zero or less disables the timeout; the limit is checked before input, so the
        // frame that reaches it counts no press.
        if (_limitTime > 0.0f)
        {
            _timer += Time.deltaTime;
            if (_timer >= _limitTime)
            {
                return TypeStatus.Failure;
            }
        }

        if (_CheckInput())
        {
            _countThreshold++;
        }
        // Example: decrease 2 at 60 fps drains about 0.033 per frame, and the counter never drops
        // below zero.
        _countThreshold = Mathf.Max(0.0f, _countThreshold - Time.deltaTime * _decrease);

        // The counter keeps updating but success is never reported; the time limit still applies.
        if (IsForeverRunning)
        {
            return TypeStatus.Running;
        }

        if (_countThreshold > _threshold)
        {
            return TypeStatus.Success;
        }
        return TypeStatus.Running;
    }

    private bool _CheckInput()
    {
        if (input.GetButtonDown(InputValue.Jump))
        {
            return true;
        }
        if (input.GetButtonDown(InputValue.Attack))
        {
            return true;
        }

        bool isDown = false;
        float x = input.GetAxisRaw(TypeAxis.Horizontal);
        float y = input.GetAxisRaw(TypeAxis.Vertical);
        // Axes count only when they rise above zero, so holding right or up scores once and
        // negative directions never score.
        if (x > 0.0f && _axisH_isDown == false)
        {
            isDown = true;
        }
        if (y > 0.0f && _axisV_isDown == false)
        {
            isDown = true;
        }
        _axisH_isDown = x > 0.0f;
        _axisV_isDown = y > 0.0f;
        return isDown;
    }
}
