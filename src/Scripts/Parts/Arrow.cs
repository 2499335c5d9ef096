/*
 * A projectile that flies on its Rigidbody2D, turns to face its velocity and sticks into what it
 * hits. Shot sets the velocity, and FixedUpdate keeps the arrow aligned to its flight until it
 * sticks, unless rotateType is OnlyHit. When _isAttached accepts a hit, the arrow stops and
 * freezes its body, then parents itself to the struck object and triggers "hit". Its Weapon is
 * disabled on the next FixedUpdate, and the arrow destroys itself after the animation ends. Pause
 * and UnPause save and restore the velocity and stop the animator.
 */
using System.Collections;
using UnityEngine;

[RequireComponent( typeof( Rigidbody2D ) )]
public class Arrow : MonoBehaviour,IPausable 
{
    public  bool       isEnemy;
    public  RotateType rotateType = RotateType.Always;
    private bool       _isPaused = false;
    private Vector2    _tempVelocity;
    private bool       _isCallAttach = false;
    private bool       isTouchFirst  = false;

    /// <summary>
    /// Optional filter; returning true for (arrow transform, hit collider) makes the arrow ignore
    /// that hit and keep flying.
    /// </summary>
    public System.Func<Transform, Collider2D, bool>  isIgnoreEvent;

    public enum RotateType{
        Always,
        OnlyHit,
    }

    public Rigidbody2D rigidBody2d { get; private set; }
    public Animator animator { get; private set; }
    public Weapon weapon { get; private set; }
    public DirectionHandler directionHandler { get; private set; }

    // 回転アニメーションが無効になるフラグ(任意のタイミングで行う)
    public bool disableRotateAnimation { get; private set; }

    // 画面の当たり判定を保持
    public Collider2D screenCollider { get; private set; }

    void Awake () {
        rigidBody2d = GetComponent<Rigidbody2D>();
        animator    = GetComponent<Animator>();
        weapon      = GetComponent<Weapon>();
        directionHandler = GetComponent<DirectionHandler>();
    }

    void Update() {
        // 画面の当たり判定が無い場合、取得して保持
        if( null == screenCollider ){
            // Polled every frame until EnemyManager exists and supplies its collider, then kept.
            var manager = Finder.GetManager<EnemyManager>();
            if( null != manager ) {
                screenCollider = manager.myCollider;
            }
        }
    }

    public void Pause(){
        _isPaused = true;
        // The velocity is saved before the body is frozen so UnPause can restore the exact flight.
        _tempVelocity = rigidBody2d.velocity;
        rigidBody2d.isKinematic = true;
        rigidBody2d.velocity = new Vector2( 0, 0 );
        animator.enabled = false;
    }

    public void UnPause(){
        _isPaused = false;
        rigidBody2d.isKinematic = false;
        rigidBody2d.velocity = _tempVelocity;
        animator.enabled = true;
    }

    // force, speed, directionを指定して発射
    public void Shot( Vector2 v ) {
        rigidBody2d.velocity = v;
        transform.localScale = Vector3.one;
    }

    void FixedUpdate() {
        if( _isPaused ){ return; }
        // The Weapon is disabled one physics step after the hit rather than inside the trigger
        // callback.
        if( _isCallAttach ){
            // 当たったら無効に
            weapon.disable = true;
            _isCallAttach = false;
        }
        if( disableRotateAnimation ){ return; }
        // OnlyHit arrows keep their launch rotation in flight and are rotated once, at impact.
        if( rotateType == RotateType.OnlyHit ) { return; }
        _UpdateRotation();
    }

    private void _UpdateRotation(){
        var v = rigidBody2d.velocity;

        if( null != directionHandler ){
            // With a DirectionHandler, the sprite is flipped and the rotation is measured from the
            // matching axis, so a leftward arrow is not drawn upside down; for example, v = (-1,
            // 1) gives a 45° upward tilt from the left axis.
            if( v.x < 0 ){
                directionHandler.Left();
                rigidBody2d.gameObject.transform.rotation = Quaternion.FromToRotation( Vector3.left, v );
            }else{
                directionHandler.Right();
                rigidBody2d.gameObject.transform.rotation = Quaternion.FromToRotation( Vector3.right, v );
            }
        }else{
            // Without a DirectionHandler, the Z rotation is the velocity angle; for example, v =
            // (0, -1) gives -90°, pointing straight down.
            rigidBody2d.gameObject.transform.rotation = Quaternion.AngleAxis( Mathf.Atan2( v.y , v.x ) * Mathf.Rad2Deg  , Vector3.forward );
        }
    }

    void OnCollisionEnter2D( Collision2D inCollision ) {
        // Solid collisions reuse the trigger logic with the other object's collider.
        OnTriggerEnter2D( inCollision.collider );
    }

    void OnTriggerEnter2D( Collider2D inCollider ) {
        if( _isAttached( inCollider ) ) {
            if( rotateType == RotateType.OnlyHit ){
                // This must run before the velocity is zeroed below, because _UpdateRotation reads
                // the impact velocity.
                _UpdateRotation();                
            }
            rigidBody2d.isKinematic = true;
            rigidBody2d.velocity = new Vector2( 0, 0 );
            _isCallAttach = true;
            disableRotateAnimation = true;
            transform.parent = inCollider.gameObject.transform;
            animator.SetTrigger( "hit" );
           StartCoroutine( _ExecCoroutine_Destroy() );
        }
    }

    IEnumerator _ExecCoroutine_Destroy() {
        // Waits 0.2 s so the hit state has started, then polls layer 0 each frame until
        // normalizedTime reaches 1.
        yield return new WaitForSeconds( 0.2f );
        AnimatorStateInfo state;
        do {
            yield return null;
            state = animator.GetCurrentAnimatorStateInfo(0);
        } while( state.normalizedTime < 1 );
        Destroy( gameObject );
    }

    private bool _isAttached( Collider2D inCollider ){
        // 外部依存のイベントがあれば、着弾無視処理を呼ぼす
        if( null != isIgnoreEvent && isIgnoreEvent( transform, inCollider ) ){
            return false;
        }

        // The checks run in this order after the ignore filter: Ground and ArrowTarget stop any
        // arrow, EnemyBody stops only player arrows and PlayerBody stops only enemy arrows.
        if( inCollider.gameObject.layer == LayerMask.NameToLayer( "Ground" ) ){
            return true;
        }

        if( inCollider.gameObject.layer == LayerMask.NameToLayer( "ArrowTarget" ) ){
            return true;
        }

        if( false == isEnemy && inCollider.gameObject.layer == LayerMask.NameToLayer( "EnemyBody" ) ){
            return true;
        }

        if( true == isEnemy && inCollider.gameObject.layer == LayerMask.NameToLayer( "PlayerBody" ) ){
            return true;
        }
        

        return false;
    }
}
