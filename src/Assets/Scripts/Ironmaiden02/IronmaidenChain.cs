/*
 * Runs one chain whose moves are started from outside. StartAppear lowers it to a peek point and
 * pulls it back, and StartFall drops it at a random speed and draws it back up. If its bind area
 * meets the player body during the drop, it binds the player. It then drags them up and across to
 * the manager's base point while a GachaGachaSystem runs, and finally damages and releases them.
 * Each normal path ends in Wait, and the manager reads IsWaitState and IsHoldState to pace its
 * group.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using System.Collections;
using Sirenix.OdinInspector;

// _ 落下する
// - あたったらプレイヤーを拘束し、プレイヤー固定
//	 - ガチャガチャ共用

// 自分のメソッドが外で呼ばれ、始める
public class IronmaidenChain : EnemyBase
{
    public enum State
    {
        Wait,
        Appear,
        Fall,
        Hold,
        HoldEnd,
    }

    public bool IsWaitState { get { return m_State == State.Wait; } }
    public bool IsHoldState { get { return m_State == State.Hold; } }

    public IronmaidenChainManager manager { get; set; }
    [LabelText("鎖の末端位置")]
    public Transform m_TailTrs;
    [LabelText("顔出しポイント")]
    public Transform m_AppearTrs;
    [LabelText("着地点")]
    public Transform m_FallTrs;
    [LabelText("出現用に降りてくるときの速さ"), MinMaxSlider(0, 5)]
    public Vector2 m_AppearSpeed;
    [LabelText("顔出し時間")]
    public float m_AppearWaitTime;
    [LabelText("落下初速"), MinMaxSlider(0, 20)]
    public Vector2 m_FallSpeed;
    [LabelText("落下加速度")]
    public float m_FallAcc;
    [LabelText("拘束範囲")]
    public Collider2D m_BindArea;
    [LabelText("落下後待機時間")]
    public float m_AfterFallTime;
    [LabelText("引き上げ速度")]
    public float m_UpSpeed;
    [LabelText("引き上げ横移動開始前待機")]
    public float m_BeforeSideWait;
    [LabelText("拘束時のデータ")]
    public GachaGachaSystem.Data m_GachaGachaData;
    public GachaGachaSystem m_GachaGachaSystem;

    [LabelText("解放ダメージ(Player)")]
    public Weapon m_PlayerReceiveAttackWhenReleased;


    /// <summary>
    /// Tail position minus own position. Subtracting it from a target gives the position that puts
    /// the tail there: offset (0,-3) with fall point (0,-8) moves the object to (0,-5).
    /// </summary>
    private Vector3 m_OffsetPos;


    /// <summary>
    /// The three points are stored once at setup, so later movement does not shift the paths.
    /// </summary>
    private Vector3 m_InitPos;
    private Vector3 m_AppearPos;
    private Vector3 m_FallPos;

    State m_State;

    protected override void SetupAll()
    {
        base.SetupAll();
        int playerLayer = LayerMask.NameToLayer("PlayerBody");
        m_OffsetPos = m_TailTrs.position - transform.position;

        m_InitPos = m_TailTrs.position;
        m_AppearPos =  m_AppearTrs.position;
        m_FallPos = m_FallTrs.position;

        // Only the player body layer binds, and only in Fall, so contact during appear or
        // pull-back moves is ignored.
        m_BindArea.OnTriggerEnter2DAsObservable()
            .Where((collider) => collider.gameObject.layer == playerLayer)
            .Where((_) => m_State == State.Fall)
            .Subscribe((collider)=>
            {
                _SetState(State.Hold);
            });

        _SetState(State.Wait);
    }

    void _SetState(State inState)
    {
        StopAllCoroutines();
        _ResetParameter();
        // When inactive, coroutines stop but m_State keeps its old value, so the manager still
        // sees the previous state.
        if (!isActiveAndEnabled)
        {
            return;
        }

        m_State = inState;
        switch (inState)
        {
            case State.Wait:
                StartCoroutine(_Wait());
                break;
            case State.Appear:
                StartCoroutine(_Appear());
                break;
            case State.Fall:
                StartCoroutine(_Fall());
                break;
            case State.Hold:
                StartCoroutine(_Hold());
                break;
            case State.HoldEnd:
                StartCoroutine(_HoldEnd());
                break;
        }
    }

    // wait
    IEnumerator _Wait()
    {
        m_Animator.Play("wait");
        // After this delay the state stays Wait until the manager calls StartAppear or StartFall.
        yield return new WaitForSeconds(2f);
    }

    IEnumerator _Appear()
    {
        float speed;
        // Separate random speeds are drawn for the way down and back, both from m_AppearSpeed with
        // no acceleration.
        speed = Random.Range(m_AppearSpeed.x, m_AppearSpeed.y);
        yield return StartCoroutine(CommonUtillity.AccMove(this.transform, m_InitPos - m_OffsetPos, m_AppearPos - m_OffsetPos, speed, 0f));
        yield return new WaitForSeconds(m_AppearWaitTime);
        speed = Random.Range(m_AppearSpeed.x, m_AppearSpeed.y);
        yield return StartCoroutine(CommonUtillity.AccMove(this.transform, m_AppearPos - m_OffsetPos, m_InitPos - m_OffsetPos, speed, 0f));
        _SetState(State.Wait);
    }

    IEnumerator _Fall()
    {
        m_BindArea.enabled = true;

        // _ 移動
        float speed = Random.Range(m_FallSpeed.x, m_FallSpeed.y);
        m_Animator.Play("hold_attack");
        yield return StartCoroutine(CommonUtillity.AccMove(
            this.transform,
            m_InitPos - m_OffsetPos,
            m_FallPos - m_OffsetPos,
            speed,
            m_FallAcc
        ));

        // The bind area is live only during the drop. A catch switches to Hold, which stops this
        // routine before the pull-back.
        m_BindArea.enabled = false;
        yield return new WaitForSeconds(m_AfterFallTime);

        // _ 引き戻し
        speed = Random.Range(m_AppearSpeed.x, m_AppearSpeed.y);
        yield return StartCoroutine(CommonUtillity.AccMove(this.transform, this.transform.position, m_InitPos - m_OffsetPos, speed, 0f));
        _SetState(State.Wait);
    }


    // hold
    IEnumerator _Hold()
    {

        m_BindArea.enabled = false;
        m_PlayerKnockBack.DisableKnockBack();
        if (!m_PlayerControler.Bind(this.gameObject, true))
        {
            _SetState(State.Wait);
            yield break;
        }
        // Runs beside this routine, and any _SetState stops it along with everything else.
        StartCoroutine(_HoldMove());

        m_Animator.Play("hold_start");
        yield return null;

        yield return new WaitWhile(()=> (m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1));
        m_Animator.Play("hold_loop");
        
        m_GachaGachaSystem = new GachaGachaSystem(m_GachaGachaData);
        // Pins the player to the tail every frame while the system reports Running, so the
        // _HoldMove drag carries them along.
        while (m_GachaGachaSystem.Update() == GachaGachaSystem.TypeStatus.Running)
        {
            m_PlayerControler.transform.position = this.transform.position + m_OffsetPos;
            yield return null;
        }
        m_PlayerControler.transform.position = this.transform.position + m_OffsetPos;

        // If the player died while held, the routine ends here and the chain stays in Hold.
        if (m_PlayerDeadAction.isDied) { yield break; }

        m_GachaGachaSystem = null;
        m_PlayerKnockBack.EnableKnockBack();
        m_DamageManager.CalcDamage(m_PlayerControler.GetComponent<AttackTarget>(), m_PlayerReceiveAttackWhenReleased, 1, null);
        m_PlayerControler.Bind_Release();

        _SetState(State.HoldEnd);
        yield break;
    }

    IEnumerator _HoldEnd()
    {
        m_Animator.Play("wait");
        // Rises straight to the starting tail height at the current x, so after a hold it stays at
        // the base point's x.
        yield return StartCoroutine(CommonUtillity.AccMove(
            this.transform, 
            this.transform.position,
            this.transform.position.x * Vector3.right + (m_InitPos - m_OffsetPos).y * Vector3.up, 
            m_UpSpeed,
            0f));

        _SetState(State.Wait);
    }

    public void ChainEnd()
    {
        // Used by the manager to cut the chain's current action and send it up.
        _SetState(State.HoldEnd);
    }

    IEnumerator _HoldMove()
    {
        // The first leg moves vertically to the base point's height. After m_BeforeSideWait, the
        // second leg moves horizontally to its x, both at m_UpSpeed.
        var targetPos = Vector3.Scale(Vector3.right, this.transform.position) + Vector3.Scale(Vector3.up, manager.m_BaseChainTrs.position);
        yield return StartCoroutine(CommonUtillity.AccMove(
            this.transform,
            this.transform.position,
            targetPos,
            m_UpSpeed,
            0f));

        yield return new WaitForSeconds(m_BeforeSideWait);

        targetPos = Vector3.Scale(Vector3.up, this.transform.position) + Vector3.Scale(Vector3.right, manager.m_BaseChainTrs.position);
        yield return StartCoroutine(CommonUtillity.AccMove(
            this.transform,
            this.transform.position,
            targetPos,
            m_UpSpeed,
            0f));
    }

    

    public void StartAppear()
    {
        _SetState(State.Appear);
    }

    public void StartFall()
    {
        _SetState(State.Fall);
    }

    // _ ------------------------------
    void _ResetParameter()
    {
        m_BindArea.enabled = false;
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawSphere(m_TailTrs.position, 0.05f);

        Gizmos.color = Color.green;
        Gizmos.DrawSphere(m_AppearTrs.position, 0.05f);

        Gizmos.color = Color.red;
        Gizmos.DrawSphere(m_FallTrs.position, 0.05f);
    }
}
