/*
 * Treats this object's descendant transforms, sorted by world x, as the points of a polyline. For
 * a given x it returns the linearly interpolated rail point between the neighbouring points, or
 * the nearer end point when x lies outside. The sorted list is cached in Awake and rebuilt each
 * Update only while m_ForceUpdate is set, a flag Awake clears. Gizmos draw the rail from a freshly
 * built list.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// X軸を基にY軸を求めるメソッドを用意している
/// </summary>
public class TrackRail : MonoBehaviour {

    public bool m_ForceUpdate = false;

    public struct Data {
        /// <summary>
        /// 現在のX値がクリップ範囲内かどうか
        /// </summary>
        public bool isInnnerRange;

        public Vector2 position;
    }

    public Transform[] _objectArray = null;
    Transform[] m_TransformArray = null;

    void Awake() {
        this.m_TransformArray = this._GetAllTransform();
        this.m_ForceUpdate = false;
    }

    void Update() {

        if (this.m_ForceUpdate) {
            this.m_TransformArray = this._GetAllTransform();
        }
    }

    /// <summary>
    /// 自身の子供に配置された座標から、指定したX座標でのレール上の位置を取得する
    /// </summary>
    public Data GetData(float x) {

        Transform[] child = m_TransformArray;

        // Sentinels: min starts at the lowest float x and max at the highest, and both are
        // replaced as points are found.
        Vector3 min = Vector3.zero + Vector3.right * float.MinValue;
        Vector3 max = Vector3.zero + Vector3.right * float.MaxValue;
        bool minActive = false;
        bool maxActive = false;

        // Walks the sorted array from both ends at once, ending with min at the last point with x
        // <= query and max at the first point with x > query. For example, points at x 0, 5 and 10
        // with query 7 give min 5 and max 10.
        for (int i = 0; i < child.Length; ++i) {
            Vector3 pos = child[i].position;
            Vector3 pos2 = child[child.Length - i - 1].position;

            // 指定したX座標範囲内かどうか
            if (pos.x <= x) {
                minActive = true;
                min = pos;
            }
            if (x < pos2.x) {
                maxActive = true;
                max = pos2;
            }
        }

        // 要素x が含まれる場合線形補間
        float lerpT = (x - min.x) / (max.x - min.x);
        Data data;
        // In the example, lerpT is (7-5)/(10-5) = 0.4. Vector3.Lerp clamps t to 0..1, and the
        // Vector2 field drops z.
        data.position = Vector3.Lerp(min, max, lerpT);
        // True only when rail points exist on both sides of x; x equal to or beyond the last point
        // finds no max.
        data.isInnnerRange = minActive && maxActive;

        //範囲外なら端に固定
        if (minActive && !maxActive) {
            // Beyond the last point the result stays at that point, and before the first point it
            // stays at the first.
            data.position = min;
        }
        if (!minActive && maxActive) {
            data.position = max;
        }

        return data;
    }

    private Transform[] _GetAllTransform() {

        // GetComponentsInChildren returns this object's own transform plus all active descendants,
        // so the root is filtered out before sorting by x.
        return this.GetComponentsInChildren<Transform>()
                    .Where(trans => trans != this.transform)
                    .OrderBy(trans => trans.position.x)
                    .ToArray();
    }

    void OnDrawGizmos() {
        Gizmos.color = Color.green;

        Transform[] transformArray = this._GetAllTransform();

        // Starting at 1 joins each point to its predecessor, drawing one segment fewer than there
        // are points.
        for (int i = 1; i < transformArray.Length; ++i) {
            Vector3 minPos = transformArray[i - 1].position;
            Vector3 maxPos = transformArray[i].position;
            Gizmos.DrawLine(minPos, maxPos);
        }
    }
}
