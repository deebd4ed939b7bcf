// Stand-in for the engine's 2D physics: colliders' world shapes and the RaycastAll/BoxCastAll queries against them.
using System;
using System.Collections.Generic;
using System.Linq;
using DigitalRuby.AdvancedPolygonCollider;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public class Collider2D : Behaviour
    {
        internal static readonly List<Collider2D> all = new List<Collider2D>();
        public Collider2D() { all.Add(this); }
        public Vector2 offset { get; set; }
        internal virtual List<Vector2[]> LocalShapes() => new List<Vector2[]>();
        public virtual int shapeCount => LocalShapes().Count;

        internal List<Vector2[]> WorldShapes() =>
            LocalShapes().Select(s => s.Select(p => (Vector2)transform.TransformPoint(p + offset)).ToArray()).ToList();

        public Bounds bounds
        {
            get
            {
                var points = WorldShapes().SelectMany(s => s).ToList();
                float z = transform.position.z;
                var b = new Bounds(transform.position, Vector3.zero);
                if (points.Count > 0)
                    b.SetMinMax(new Vector3(points.Min(p => p.x), points.Min(p => p.y), z), new Vector3(points.Max(p => p.x), points.Max(p => p.y), z));
                return b;
            }
        }

        internal static Vector2[] SpriteRect(Sprite s)
        {
            var b = s.bounds;
            return new[] { new Vector2(b.min.x, b.min.y), new Vector2(b.max.x, b.min.y), new Vector2(b.max.x, b.max.y), new Vector2(b.min.x, b.max.y) };
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        Vector2[] path = new Vector2[0];
        public Vector2[] points { get => (Vector2[])path.Clone(); set => path = (Vector2[])(value ?? new Vector2[0]).Clone(); }
        internal override List<Vector2[]> LocalShapes() => path.Length >= 3 ? new List<Vector2[]> { path } : new List<Vector2[]>();
        public override int shapeCount => path.Length < 3 ? 0 : BayazitDecomposer.ConvexPartition(path.ToList()).Count;

        /// <summary>
        /// The path is the sprite's bounding rectangle, while Unity builds the outline from the
        /// sprite's physics shape, which follows transparent edges.
        /// </summary>
        internal override void OnAdded()
        {
            var sprite = GetComponent<SpriteRenderer>()?.sprite;
            if (sprite != null) path = SpriteRect(sprite);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override List<Vector2[]> LocalShapes()
        {
            float x = size.x / 2, y = size.y / 2;
            return new List<Vector2[]> { new[] { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) } };
        }

        internal override void OnAdded()
        {
            var sprite = GetComponent<SpriteRenderer>()?.sprite;
            if (sprite == null) return;
            size = sprite.bounds.size;
            offset = sprite.bounds.center;
        }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var dir = direction;
            dir.Normalize();
            var hits = new List<RaycastHit2D>();
            foreach (var c in Candidates(layerMask))
            {
                float best = float.PositiveInfinity;
                foreach (var s in c.WorldShapes())
                {
                    if (Inside(origin, s)) { best = 0f; break; }
                    if (dir == Vector2.zero) continue;
                    for (int i = 0; i < s.Length; i++)
                        best = Math.Min(best, RaySegment(origin, dir, s[i], s[(i + 1) % s.Length]));
                }
                if (best <= distance && !float.IsPositiveInfinity(best)) hits.Add(new RaycastHit2D { collider = c, point = origin + dir * best, distance = best });
            }
            return Sorted(hits);
        }

        public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var rotation = Quaternion.Euler(0f, 0f, angle);
            float hx = size.x / 2, hy = size.y / 2;
            var box = new[] { new Vector2(-hx, -hy), new Vector2(hx, -hy), new Vector2(hx, hy), new Vector2(-hx, hy) }
                .Select(p => origin + (Vector2)(rotation * p)).ToArray();
            var dir = direction;
            dir.Normalize();
            var swept = dir == Vector2.zero ? box : Hull(box.Concat(box.Select(p => p + dir * Math.Min(distance, 1e7f))));
            var hits = new List<RaycastHit2D>();
            foreach (var c in Candidates(layerMask))
                foreach (var s in c.WorldShapes())
                {
                    if (!Overlap(swept, s, out var point)) continue;
                    // The distance is the gap along the cast direction between the box's leading
                    // extent and the shape's nearest point. Unity reports how far the box actually
                    // moves before first contact, which can differ when those two points do not
                    // face each other.
                    float d = Overlap(box, s, out _) ? 0f : Math.Max(0f, s.Min(p => Vector2.Dot(p - origin, dir)) - box.Max(p => Vector2.Dot(p - origin, dir)));
                    hits.Add(new RaycastHit2D { collider = c, point = point, distance = d });
                    break;
                }
            return Sorted(hits);
        }

        // By distance; hits at the same distance front to back (ascending z, nearest the camera first).
        static RaycastHit2D[] Sorted(List<RaycastHit2D> hits) =>
            hits.OrderBy(h => h.distance).ThenBy(h => h.collider.transform.position.z).ToArray();

        static List<Collider2D> Candidates(int layerMask)
        {
            Collider2D.all.RemoveAll(c => c.destroyed);
            return Collider2D.all.Where(c => c.isActiveAndEnabled && (layerMask & (1 << c.gameObject.layer)) != 0).ToList();
        }

        static float Cross(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;

        // Distance along o + d*t to segment ab, or +infinity.
        static float RaySegment(Vector2 o, Vector2 d, Vector2 a, Vector2 b)
        {
            var s = b - a;
            float den = Cross(d, s);
            if (Math.Abs(den) < 1e-12f) return float.PositiveInfinity;
            var q = a - o;
            float t = Cross(q, s) / den, u = Cross(q, d) / den;
            return t >= 0 && u >= 0 && u <= 1 ? t : float.PositiveInfinity;
        }

        static bool Inside(Vector2 p, Vector2[] s)
        {
            bool inside = false;
            for (int i = 0, j = s.Length - 1; i < s.Length; j = i++)
                if ((s[i].y > p.y) != (s[j].y > p.y) && p.x < (s[j].x - s[i].x) * (p.y - s[i].y) / (s[j].y - s[i].y) + s[i].x)
                    inside = !inside;
            return inside;
        }

        static bool Overlap(Vector2[] a, Vector2[] b, out Vector2 point)
        {
            foreach (var p in b) if (Inside(p, a)) { point = p; return true; }
            foreach (var p in a) if (Inside(p, b)) { point = p; return true; }
            for (int i = 0; i < a.Length; i++)
                for (int j = 0; j < b.Length; j++)
                {
                    var d = a[(i + 1) % a.Length] - a[i];
                    float t = RaySegment(a[i], d, b[j], b[(j + 1) % b.Length]);
                    if (t <= 1f) { point = a[i] + d * t; return true; }
                }
            point = default;
            return false;
        }

        static Vector2[] Hull(IEnumerable<Vector2> points)
        {
            var p = points.OrderBy(v => v.x).ThenBy(v => v.y).ToList();
            var h = new List<Vector2>();
            for (int pass = 0; pass < 2; pass++)
            {
                int start = h.Count;
                foreach (var v in p)
                {
                    while (h.Count >= start + 2 && Cross(h[h.Count - 1] - h[h.Count - 2], v - h[h.Count - 2]) <= 0) h.RemoveAt(h.Count - 1);
                    h.Add(v);
                }
                h.RemoveAt(h.Count - 1);
                p.Reverse();
            }
            return h.ToArray();
        }
    }
}
