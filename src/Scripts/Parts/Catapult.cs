/*
 * Launches bullet prefabs from shootPoint toward a target, choosing the initial velocity by mode.
 * Callers queue Param entries with AddList and fire them all with Catapult_Fire, or call Fire
 * directly. Each shot instantiates the prefab and sets up any EnemyBase. It gives the Weapon this
 * object's WeaponOwner and places the bullet at shootPoint under the "Root" object before setting
 * its velocity. FixedTime solves the ballistic formula for a given flight time. Simple uses the
 * fixed angle and speed in simpleParam. FixedSpeed_S tries angles between fixSpeedParam's limits
 * and keeps the one that lands nearest the target.
 */
using System.Collections.Generic;
using UnityEngine;
#pragma warning restore 0618

public class Catapult : MonoBehaviour
{
    public enum Mode
    {
        FixedTime,
        Simple,
        FixedSpeed_S,
    }

    // 参照
    public class Param
    {
        public Mode        mode;
        public GameObject  bullet;
        public GameObject  target;
        /// <summary>
        /// Offset added to the target position; its x is mirrored when the shooter faces left.
        /// </summary>
        public Vector2     position;
        /// <summary>
        /// Flight time in FixedTime mode and launch speed in FixedSpeed_S mode; Simple mode does
        /// not read it.
        /// </summary>
        public float       parameter;
    }

    [System.Serializable]
    public class SimpleParam
    {
        public float     deg;
        public float     mag;
        public float     bulletGravityScale = 0.5f;
    }

    [System.Serializable]
    public class FixSpeedParam
    {
        // タイプFixedSpeed_Sで使用する
        // 方向を探索する時の、最大値(度)
        public float     maxDeg = 80;
        public float     minDeg = 45;
    }


    public List<Param>      bulletList;
    /// <summary>
    /// Written by Fire in FixedTime mode and then read by _GetTargetSpeed.
    /// </summary>
    public new float        time;
    public new GameObject   bullet;
    public Transform        shootPoint;
    // シーン上で射線を見る
    public bool showSimpleCatapultGizmo = false;
    public SimpleParam      simpleParam = null;
    public FixSpeedParam    fixSpeedParam = null;

    private GameObject _root;        // プロジェクト構成上の親

    private new Vector2[] editorPos;

    public DirectionHandler directionHandler { get; private set; }
    public WeaponOwner weaponOwner { get; private set; }

    // Use this for initialization
    void Awake()
    {
        _root = GameObject.FindGameObjectWithTag( "Root" );
        bulletList = new List<Param>();
        directionHandler = GetComponent<DirectionHandler>();
        weaponOwner = GetComponent<WeaponOwner>();
        if( null == shootPoint ) {
            shootPoint = transform;
        }
    }

    public void AddList(Param inParam)
    {
        bulletList.Add( inParam );
    }

    public void Reset()
    {
        bulletList.Clear();
    }

    public void Catapult_Fire()
    {
        foreach( var param in bulletList )
        {
            Fire( param );
        }

        bulletList.Clear();
    }

    public void Fire(Param inParam)
    {
        bullet = inParam.bullet;
        Vector2 pos = inParam.position;

        // ポジションを補正
        if( null != directionHandler && false == directionHandler.isRight ){
            // Example: an offset of (2, 0) becomes (-2, 0) when facing left.
            pos.x = -pos.x;
        }

        Vector2 targetPos = (Vector2)inParam.target.transform.position + pos;

        // まず複製
        GameObject obj = Instantiate(bullet);
        EnemyBase enemyBase = obj.GetComponent<EnemyBase>();
        if( null != enemyBase ) {
            enemyBase.Setup();
        }

        var weapon = obj.GetComponentInChildren<Weapon>();
        weapon.SetOwner( weaponOwner );

        Rigidbody2D mybody = obj.GetComponent<Rigidbody2D>();

        // Parenting to shootPoint with a zero local position copies shootPoint's world position;
        // reparenting to the root keeps that world position.
        mybody.gameObject.transform.parent = shootPoint;
        mybody.gameObject.transform.localPosition = Vector3.zero;
        mybody.gameObject.transform.parent = _root.transform;

        // 移動値
        Vector2 dist = targetPos - (Vector2)(mybody.transform.position);

        // 重力
        float g = mybody.gravityScale * Physics.gravity.y;

        switch( inParam.mode )
        {
            case Mode.FixedTime:
                {
                    time = inParam.parameter;
                    var speed = _GetTargetSpeed(dist, g);
                    mybody.velocity = speed;
                }
                break;
            case Mode.Simple:
                {
                    var rad = simpleParam.deg * Mathf.Deg2Rad;
                    var mag = simpleParam.mag;

                    // Simple mode dereferences directionHandler, mirrors only the x direction and
                    // ignores the target, overriding the bullet's gravityScale afterwards.
                    mybody.velocity = new Vector2( directionHandler.isRight ? Mathf.Cos(rad) : -Mathf.Cos( rad ), Mathf.Sin( rad ) ) * mag;
                    mybody.gravityScale = simpleParam.bulletGravityScale;
                }
                break;
            case Mode.FixedSpeed_S:
                {
                    var mag = inParam.parameter;

                    mybody.velocity = _SearchDegVector(mag, dist, g);
                }
                break;
        }
    }

    /// <summary>
    /// 指定時間で到着する為の初速度を求める
    /// </summary>
    /// <param name="inPos">オリジナルから見た到着地点</param>
    /// <param name="g">(使用しているリジッドボディの重力倍率) * (Physics.gravity)</param>
    /// <returns></returns>
    private Vector2 _GetTargetSpeed(Vector2 inPos,  float g)
    {
        // 公式
        // let vt (m/s) be Vt and time be t
        // let gravity be g (m/s^2)
        // let distance be s
        //
        // s = Vt*t + 0.5*g*t^2
        // Vt*t = s - 0.5*g*t^2
        // Vt = (s - 0.5*g*t^2)/t
        // Vt = s/t - 0.5*g*t
        
        if (time <= 0)
        {
            // A zero or negative time returns no velocity instead of dividing by zero.
            return Vector2.zero;
        }
        
        // まず横軸を求める
        float x = inPos.x;
        float y = inPos.y;
        // Example: a distance of (4, 0), time 2 and g -9.81 give vx = 2 and vy = 0 + 9.81 = 9.81,
        // which brings the height back to 0 at t = 2.
        float fixVelocityX = x/time;
        
        // 縦軸計算
        float fixVelocityY = y/time - 0.5f*g*(time);

        return new Vector2( fixVelocityX, fixVelocityY );
    }

    // 射線速度と角度から求める方法
    private Vector2 _getFixMagDist( float deg, float mag, Vector2 inPos, float g )
    {
        // Solves a·x² + b·x - y = 0 for the horizontal distance at which a shot at this angle and
        // speed reaches height y; dir picks which root is used, and an unreachable height makes
        // the square root NaN.
        float dir = inPos.x >= 0 ? -1 : 1;
        float rad = deg*Mathf.Deg2Rad;
        float y = inPos.y;
        // a = g/2v0^2 cossθ
        float a = (g/(2*(Mathf.Pow(mag * Mathf.Cos(rad),2))));
        // b = tanθ   
        float b = Mathf.Tan( rad );
        // c = -y
        float c = -y;
        // a をかけて*2 する
        float tempc = b*b - 4*a*c;
        // x = (-b +- sqrt( b^2-4ac ) ) / 2a
        return new Vector2( (-b + dir * Mathf.Sqrt(tempc) )/(2*a), y );
    }

    private Vector2 _SearchDegVector( float mag, Vector2 inPos, float g ) {

        // 指定角度から前後を刻む感覚
        float step = 2.5f;
        // 移動方向
        float angleDirection = inPos.x >= 0 ? 0 : 180;
        // 計算終了値
        float endAngle = 0;
        // 移動終着点との距離
        float endDistane = float.MaxValue;
        // 演算回数
        int calcCount = 0;

        // Samples 0° to 87.5° in 2.5° steps but keeps only minDeg..maxDeg, so the defaults of
        // 45..80 try 15 angles; for targets on the left the angle is mirrored as 180 - i.
        for( float i = 0; i < 90; i += step ) {
            // 省略
            if( i > fixSpeedParam.maxDeg || i < fixSpeedParam.minDeg ){ continue; }
            float deg = inPos.x >= 0 ? angleDirection + i : angleDirection - i;
            Vector2 fixDist = _getFixMagDist( deg, mag, inPos, g );

            calcCount++;

            // A NaN distance fails the comparison, so unreachable angles are never chosen; if none
            // qualifies, endAngle stays 0 and the shot goes straight right at full speed.
            float dist = Vector2.Distance( fixDist, inPos );
            if( dist < endDistane ) {
                endDistane = dist;
                endAngle = deg;
            }
        }

        float rad = endAngle * Mathf.Deg2Rad;
        return new Vector2( Mathf.Cos( rad ), Mathf.Sin( rad ) ) * mag;
    }


    void OnDrawGizmosSelected()
    {
        if( false == showSimpleCatapultGizmo ){ return; }

        Gizmos.color = Color.green;
        var rad = simpleParam.deg * Mathf.Deg2Rad;
        var mag = simpleParam.mag;

        var directionHandler = GetComponent<DirectionHandler>();

        // 移動式を探るので、1からループ回数分嗅がせて、移動先のシュミレートを行う感じで
        for( int i = 1; i < 40; i++ )
        {
            float x = 0.15f * i;

            // Height of a parabola at x for the simpleParam angle and speed with gravity 9.81 ×
            // bulletGravityScale, drawn at 39 points 0.15 apart, up to x = 5.85; it mirrors on
            // defaultIsLeft, not the current facing.
            var v = x * Mathf.Tan( rad ) - 0.5f * x * x * 9.81f * simpleParam.bulletGravityScale / ( mag * mag * (float)Mathf.Cos( rad ) * (float)Mathf.Cos( rad ) );

            if( null != directionHandler && directionHandler.defaultIsLeft == true ){
                x *= -1;
            }

            Gizmos.DrawSphere(  new Vector3(x, v, 0) + transform.position, 0.05f );
        }
    }
}
