// Stand-in for Unity's 2D physics queries: an axis-aligned box sweep against the enabled BoxCollider2Ds of the scene.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public abstract Bounds bounds { get; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        public Vector2 offset { get; set; }

        public override Bounds bounds
        {
            get
            {
                var scale = transform.lossyScale;
                var s = new Vector3(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y), 0);
                var c = transform.position + new Vector3(offset.x * scale.x, offset.y * scale.y, 0);
                return new Bounds(new Vector3(c.x, c.y, 0), s);
            }
        }
    }

    public struct ContactFilter2D
    {
        public bool useLayerMask;
        public LayerMask layerMask;
    }

    public struct RaycastHit2D
    {
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }
        public Collider2D collider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public struct PhysicsScene2D
    {
        /// <summary>
        /// Sweeps the box (no rotation) along the direction and fills results with the colliders it
        /// meets, nearest first; a collider the box already overlaps is hit at distance 0.
        /// </summary>
        public int BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, ContactFilter2D contactFilter, RaycastHit2D[] results)
        {
            var dir = direction.normalized;
            var half = size * 0.5f;
            var hits = new List<RaycastHit2D>();
            // Only BoxCollider2D is searched, so Unity's other Collider2D shapes are never hit.
            foreach (var collider in UnityStandIn.Host.FindAll<BoxCollider2D>())
            {
                if (!collider.isActiveAndEnabled)
                {
                    continue;
                }
                if (contactFilter.useLayerMask && (contactFilter.layerMask.value & (1 << collider.gameObject.layer)) == 0)
                {
                    continue;
                }
                var b = collider.bounds;
                Vector2 min = (Vector2)b.min - half;
                Vector2 max = (Vector2)b.max + half;
                float tEnter = 0, tExit = distance;
                if (!Slab(origin.x, dir.x, min.x, max.x, ref tEnter, ref tExit) || !Slab(origin.y, dir.y, min.y, max.y, ref tEnter, ref tExit))
                {
                    continue;
                }
                // Touching without entering is no hit.
                if (tEnter >= tExit && tEnter > 0)
                {
                    continue;
                }
                var center = origin + dir * tEnter;
                float px = Overlap(center.x - half.x, center.x + half.x, b.min.x, b.max.x);
                float py = Overlap(center.y - half.y, center.y + half.y, b.min.y, b.max.y);
                hits.Add(new RaycastHit2D
                {
                    point = new Vector2(px, py),
                    normal = -dir,
                    distance = tEnter,
                    fraction = distance > 0 ? tEnter / distance : 0,
                    collider = collider,
                });
            }
            int count = 0;
            foreach (var hit in hits.OrderBy(h => h.distance))
            {
                if (count >= results.Length)
                {
                    break;
                }
                results[count++] = hit;
            }
            return count;
        }

        private static bool Slab(float origin, float dir, float min, float max, ref float tEnter, ref float tExit)
        {
            if (Math.Abs(dir) < 1e-9f)
            {
                return origin > min && origin < max;
            }
            float t1 = (min - origin) / dir;
            float t2 = (max - origin) / dir;
            if (t1 > t2)
            {
                (t1, t2) = (t2, t1);
            }
            tEnter = Math.Max(tEnter, t1);
            tExit = Math.Min(tExit, t2);
            return tEnter <= tExit && t2 > 0;
        }

        private static float Overlap(float aMin, float aMax, float bMin, float bMax) => (Math.Max(aMin, bMin) + Math.Min(aMax, bMax)) * 0.5f;
    }
}
