/*
 * Slows the target's movement for time seconds through a rate callback registered with MoveAction.
 * It keeps at most one status per target by refreshing an existing one instead of attaching again.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using GameDatabase.DataModel;
using Extensions;

/// <summary>
/// あんよ、遅くなるやつ
/// </summary>
public class Slow_Status : AdditiveStatus
{
    public float slowScaleMove;
    public float time;
    private float _time;
    
    public Rigidbody2D      _rigidbody2D        { get; private set; }
    public GroundChecker    groundChecker       { get; private set; }
    public MoveAction       moveAction          { get; private set; }

    // 付与できるか.
    public override bool EnableAttach(AttackTarget inAttackTarget)
    {
        // Looks in the target's children, where Setup parents each status object. A status found
        // there has its countdown restarted, and the new one is refused.
        var beforeAttached = inAttackTarget.GetComponentInChildren<Slow_Status>();
        if (beforeAttached == null)
        {
            // 常に付与.
            return true;
        }
        
        // 既に付与されている場合は時間を戻す.
        beforeAttached._Reset();
        return false;
    }

    public void _Reset()
    {
        _time = time;
    }

    public override void Start()
    {
        base.Start();

        _time               = time;

        moveAction          = target.GetComponent<MoveAction>();
        groundChecker       = target.GetComponent<GroundChecker>();
        _rigidbody2D        = target.GetComponent<Rigidbody2D>();

        // A result of -1 means the rate was not registered, and the status removes itself at once.
        if(moveAction.TrySetRate(statusName, _RateAction) == -1)
        {
            DestroyStatus();
        }
    }

	float _RateAction()
	{
        return slowScaleMove;
	}

    void Update()
    {
        // With time 3, the rate is removed on the first frame after about 3 seconds have passed.
        _time -= UnityEngine.Time.deltaTime;
        if(_time < 0.0f)
        {
            moveAction.UnsetRate(statusName);
            DestroyStatus();
        }
    }
}
