// Stand-in for UnityEngine (Unity engine): plain 2D physics, the Physics2D queries and settings, and Physics.gravity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Offers only Linecast, LinecastNonAlloc, OverlapBoxNonAlloc, IsTouching and the two ignore
    /// calls, and routes them through PhysicsWorld2D. Unity's Raycast, OverlapCircle, OverlapPoint
    /// and BoxCast are not present.
    /// </summary>
    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
        public static bool queriesHitTriggers { get; set; } = true;
        public static bool queriesStartInColliders { get; set; } = true;

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
        {
            var hits = PhysicsWorld2D.CastSegment(start, end, layerMask);
            return hits.Count > 0 ? hits[0] : default(RaycastHit2D);
        }

        public static int LinecastNonAlloc(Vector2 start, Vector2 end, RaycastHit2D[] results, int layerMask = DefaultRaycastLayers)
        {
            var hits = PhysicsWorld2D.CastSegment(start, end, layerMask);
            int n = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = hits[i];
            return n;
        }

        // The angle is ignored: boxes stay axis-aligned.
        public static int OverlapBoxNonAlloc(Vector2 point, Vector2 size, float angle, Collider2D[] results, int layerMask = DefaultRaycastLayers)
        {
            var query = PhysicsBox2D.Around(point, Mathf.Abs(size.x), Mathf.Abs(size.y));
            int n = 0;
            foreach (var c in PhysicsWorld2D.Colliders())
            {
                if (n >= results.Length) break;
                if (PhysicsWorld2D.QueryAccepts(c, layerMask) && c.WorldBox().Touches(query, 0f)) results[n++] = c;
            }
            return n;
        }

        public static bool IsTouching(Collider2D collider1, Collider2D collider2) { return PhysicsWorld2D.Touching(collider1, collider2); }

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
        {
            if (collider1 == null || collider2 == null) throw new ArgumentNullException(collider1 == null ? "collider1" : "collider2");
            var pair = new ColliderPair2D(collider1, collider2);
            if (ignore) PhysicsWorld2D.ignoredPairs.Add(pair); else PhysicsWorld2D.ignoredPairs.Remove(pair);
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (layer1 < 0 || layer1 > 31) throw new ArgumentOutOfRangeException("layer1");
            if (layer2 < 0 || layer2 > 31) throw new ArgumentOutOfRangeException("layer2");
            var m = PhysicsWorld2D.layerIgnore;
            if (ignore) { m[layer1] |= 1 << layer2; m[layer2] |= 1 << layer1; }
            else { m[layer1] &= ~(1 << layer2); m[layer2] &= ~(1 << layer1); }
        }
    }

    // 3-D physics: only the gravity setting the game reads.
    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
    }
}
