using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// 共通の便利関数
/// </summary>
public static class CommonUtillity
{
    /// <summary>
    /// 寄生体を出すときの向き
    /// </summary>
    public enum OutParasiteTurnType
    {
        /// <summary>
        /// そのまま
        /// </summary>
        None,

        /// <summary>
        /// 右へ飛ぶときは左右反転する
        /// </summary>
        RightInverse,
    }

    #region 数値

    /// <summary>
    /// カルチャに依らず小数を読む
    /// </summary>
    public static bool FloatTryParse(string text, out float value)
    {
        // The invariant culture reads "1.5" the same on machines whose locale uses a comma
        // separator.
        return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }

    /// <summary>
    /// カルチャに依らず小数を読む。読めなければ0
    /// </summary>
    public static float FloatParse(string text)
    {
        float value;
        // On failure TryParse sets value to 0, which is returned.
        FloatTryParse(text, out value);
        return value;
    }

    /// <summary>
    /// 0からcount-1までの重複しない番号をランダムにpick個
    /// </summary>
    public static IEnumerable<int> GetNums(int count, int pick)
    {
        // Shuffles by random keys. A pick above count returns all count numbers. ToArray fixes the
        // result so re-enumerating gives the same order.
        return Enumerable.Range(0, count).OrderBy(_ => Random.value).Take(pick).ToArray();
    }

    /// <summary>
    /// 初速speed、加速度accでdist進むのにかかる時間(二次方程式の2つの解)
    /// </summary>
    public static Vector2 DistToTime(float dist, float speed, float acc)
    {
        // With no acceleration the motion is linear and both solutions are equal. speed must be
        // nonzero here.
        if (Mathf.Approximately(acc, 0f))
        {
            var time = dist / speed;
            return new Vector2(time, time);
        }

        // dist = speed * t + acc * t * t / 2
        var root = Mathf.Sqrt(speed * speed + 2f * acc * dist);
        // x is the plus-root solution, the positive time when acc is positive.
        return new Vector2((-speed + root) / acc, (-speed - root) / acc);
    }

    #endregion

    #region 位置

    /// <summary>
    /// selfがotherより右にいるか
    /// </summary>
    public static bool IsRight(Vector3 self, Vector3 other)
    {
        // Equal x returns false.
        return self.x > other.x;
    }

    public static Vector3 SetX(Vector3 vector, float x)
    {
        vector.x = x;
        return vector;
    }

    public static Vector3 SetXY(this Vector3 vector, float x, float y)
    {
        vector.x = x;
        vector.y = y;
        return vector;
    }

    /// <summary>
    /// xとyだけをxyのものにする(zはそのまま)
    /// </summary>
    public static Vector3 SetXY(this Vector3 vector, Vector3 xy)
    {
        return SetXY(vector, xy.x, xy.y);
    }

    public static void SetPositionX(this Transform transform, Vector3 position)
    {
        transform.position = SetX(transform.position, position.x);
    }

    public static void SetPositionY(this Transform transform, float y)
    {
        var position = transform.position;
        position.y = y;
        transform.position = position;
    }

    public static void SetPositionXY(this Transform transform, Vector3 position)
    {
        transform.position = transform.position.SetXY(position);
    }

    #endregion

    #region コルーチン

    /// <summary>
    /// fromからtoへ初速speed、加速度accで動かす
    /// </summary>
    public static IEnumerator AccMove(Transform transform, Vector3 from, Vector3 to, float speed, float acc)
    {
        Vector3 dir = to - from;
        float dist = dir.magnitude;
        dir = dir.normalized;

        var times = DistToTime(dist, speed, acc);
        float time = times.x;

        transform.position = from;
        // Uses times.x. The final assignment snaps to `to`, absorbing any overshoot from the last
        // frame.
        while (time > 0f)
        {
            time -= Time.deltaTime;
            dist -= speed * Time.deltaTime;
            speed += acc * Time.deltaTime;
            // Position is measured back from the target by the remaining distance.
            transform.position = to - dir * dist;
            yield return null;
        }
        transform.position = to;
    }

    /// <summary>
    /// time秒の間、毎フレーム経過時間を渡す
    /// </summary>
    public static IEnumerator CoroutineTimer(float time, Action<float> onUpdate)
    {
        // onUpdate never sees elapsed >= time. A time of zero or less gives no calls.
        for (float elapsed = 0f; elapsed < time; elapsed += Time.deltaTime)
        {
            onUpdate(elapsed);
            yield return null;
        }
    }

    #endregion

    #region 射出

    /// <summary>
    /// 重力gravityの下でtime秒後にdelta先へ届く初速
    /// </summary>
    public static Vector2 CalcCatapultSpeed(Vector3 delta, float gravity, float time)
    {
        // From delta = v*t + g*t*t/2. Example: delta.y 0, gravity -9.8, time 1 gives y speed 4.9.
        // time must be nonzero.
        return new Vector2(delta.x / time, delta.y / time - 0.5f * gravity * time);
    }

    /// <summary>
    /// 速さmagで撃ったときにtoTargetへ最も近づく角度を degMin～degMax (度) から探し、その初速を返す
    /// </summary>
    /// <param name="mag">初速の大きさ</param>
    /// <param name="degMax">探す角度の上限</param>
    /// <param name="degMin">探す角度の下限</param>
    /// <param name="toTarget">撃つ位置から的への差分</param>
    /// <param name="gravity">重力加速度(y)</param>
    /// <param name="time">弾道を調べる時間</param>
    /// <param name="fromHighAngle">上の角度から探す</param>
    /// <param name="allowDist">この距離まで近づく角度が見つかったらそこで決める</param>
    public static Vector2 SearchDegVector(float mag, float degMax, float degMin, Vector2 toTarget, float gravity, float time, bool fromHighAngle, float allowDist = 0.1f)
    {
        const float stepDeg = 1.0f;
        const float stepTime = 0.02f;

        // Angles are measured from horizontal toward the target's side. A target x of zero counts
        // as right.
        float side = toTarget.x < 0f ? -1f : 1f;
        float bestDist = float.MaxValue;
        Vector2 bestVelocity = Vector2.zero;

        // Example: 30 to 60 degrees gives count 30, so 31 angles inclusive. degMax below degMin
        // runs no angles and returns zero.
        int count = Mathf.FloorToInt((degMax - degMin) / stepDeg);
        for (int i = 0; i <= count; i++)
        {
            float deg = fromHighAngle ? degMax - i * stepDeg : degMin + i * stepDeg;
            float rad = deg * Mathf.Deg2Rad;
            var velocity = new Vector2(side * Mathf.Cos(rad), Mathf.Sin(rad)) * mag;

            // 弾道の中で的に最も近い距離
            float nearDist = float.MaxValue;
            // Samples every 0.02 s from t = 0 up to and including time when it lands on a step.
            for (float t = 0f; t <= time; t += stepTime)
            {
                var position = velocity * t + Vector2.up * (0.5f * gravity * t * t);
                nearDist = Mathf.Min(nearDist, (toTarget - position).magnitude);
            }

            if (nearDist < bestDist)
            {
                bestDist = nearDist;
                bestVelocity = velocity;
            }

            // Stops at the first close-enough angle, so fromHighAngle decides between the high and
            // the low arc.
            if (nearDist <= allowDist)
            {
                break;
            }
        }

        return bestVelocity;
    }

    /// <summary>
    /// 寄生体を出し、time秒でtargetへ届くように飛ばす
    /// </summary>
    public static void OutParasite(VillagerParasite original, Vector3 from, Vector3 target, Transform parent, float time, OutParasiteTurnType turnType)
    {
        var parasite = UnityEngine.Object.Instantiate(original);
        parasite.transform.parent = parent;
        parasite.transform.position = from;

        // Flipped only when flying right.
        if (turnType == OutParasiteTurnType.RightInverse && target.x > from.x)
        {
            var scale = parasite.transform.localScale;
            scale.x *= -1f;
            parasite.transform.localScale = scale;
        }

        var rigidbody2D = parasite.GetComponent<Rigidbody2D>();
        // Scaled by the body's gravityScale so the computed arc matches what the physics applies.
        var gravity = rigidbody2D.gravityScale * Physics2D.gravity.y;
        rigidbody2D.velocity = CalcCatapultSpeed(target - from, gravity, time);

        parasite.Setup();
    }

    #endregion
}
