// Stand-in for the DigitalRuby AdvancedPolygonCollider package: the sprite collider (here the sprite's rectangle) and a convex partition.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DigitalRuby.AdvancedPolygonCollider
{
    /// <summary>
    /// Adds a PolygonCollider2D when the component is added, and on the first Update after
    /// RunOnceNextUpdate is set, fills that collider once from the sprite. The decomposer splits a
    /// polygon into convex pieces, each returned as a list of vertices.
    /// </summary>
    public class AdvancedPolygonCollider2D : MonoBehaviour
    {
        /// <summary>
        /// AlphaTolerance, DistanceThreshold and UseCache are only stored in this stub and nothing
        /// reads them, whereas the package uses them when it traces the sprite's outline.
        /// </summary>
        public int AlphaTolerance { get; set; }
        public int DistanceThreshold { get; set; }
        public bool UseCache { get; set; }
        public bool RunOnceNextUpdate { get; set; }

        internal override void OnAdded()
        {
            if (GetComponent<PolygonCollider2D>() == null) gameObject.AddComponent<PolygonCollider2D>();
        }

        void Update()
        {
            if (!RunOnceNextUpdate) return;
            RunOnceNextUpdate = false;
            var sprite = GetComponent<SpriteRenderer>()?.sprite;
            var polygon = GetComponent<PolygonCollider2D>();
            if (sprite != null && polygon != null) polygon.points = Collider2D.SpriteRect(sprite);
        }
    }

    // Convex partition of a simple polygon: ear-clipping triangulation, then diagonals removed while both sides stay convex (Hertel-Mehlhorn).
    public static class BayazitDecomposer
    {
        public static List<List<Vector2>> ConvexPartition(List<Vector2> vertices)
        {
            var p = vertices.Where((v, i) => v != vertices[(i + vertices.Count - 1) % vertices.Count]).ToList();
            if (p.Count < 3) return new List<List<Vector2>> { p };
            if (Area(p) < 0) p.Reverse();
            var pieces = Triangulate(p);
            for (bool merged = true; merged;)
            {
                merged = false;
                for (int i = 0; i < pieces.Count && !merged; i++)
                    for (int j = i + 1; j < pieces.Count && !merged; j++)
                    {
                        var m = Merge(pieces[i], pieces[j], p);
                        if (m == null) continue;
                        pieces[i] = m;
                        pieces.RemoveAt(j);
                        merged = true;
                    }
            }
            return pieces.Select(piece => piece.Select(k => p[k]).ToList()).ToList();
        }

        static float Cross(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;

        static float Area(List<Vector2> p)
        {
            float a = 0;
            for (int i = 0; i < p.Count; i++) a += Cross(p[i], p[(i + 1) % p.Count]);
            return a;
        }

        static bool InTriangle(Vector2 q, Vector2 a, Vector2 b, Vector2 c) => q != a && q != b && q != c &&
            Cross(b - a, q - a) >= 0 && Cross(c - b, q - b) >= 0 && Cross(a - c, q - c) >= 0;

        static List<List<int>> Triangulate(List<Vector2> p)
        {
            var idx = Enumerable.Range(0, p.Count).ToList();
            var triangles = new List<List<int>>();
            while (idx.Count > 3)
            {
                int n = idx.Count, ear = -1, flat = -1;
                for (int i = 0; i < n && ear < 0; i++)
                {
                    int prev = (i + n - 1) % n, next = (i + 1) % n;
                    Vector2 a = p[idx[prev]], b = p[idx[i]], c = p[idx[next]];
                    float turn = Cross(b - a, c - b);
                    if (System.Math.Abs(turn) < 1e-9f) flat = i;
                    if (turn <= 1e-9f) continue;
                    bool empty = true;
                    for (int k = 0; k < n && empty; k++)
                        if (k != i && k != prev && k != next && InTriangle(p[idx[k]], a, b, c)) empty = false;
                    if (empty) ear = i;
                }
                if (ear < 0 && flat >= 0) { idx.RemoveAt(flat); continue; }
                if (ear < 0) ear = 0;
                triangles.Add(new List<int> { idx[(ear + n - 1) % n], idx[ear], idx[(ear + 1) % n] });
                idx.RemoveAt(ear);
            }
            triangles.Add(idx);
            return triangles;
        }

        // Joins two pieces across a shared edge if the result is still convex.
        static List<int> Merge(List<int> a, List<int> b, List<Vector2> p)
        {
            for (int i = 0; i < a.Count; i++)
            {
                int from = a[i], to = a[(i + 1) % a.Count];
                int j = b.FindIndex(k => k == to);
                if (j < 0 || b[(j + 1) % b.Count] != from) continue;
                var m = new List<int>();
                for (int k = 1; k <= a.Count; k++) m.Add(a[(i + k) % a.Count]);
                for (int k = 2; k < b.Count; k++) m.Add(b[(j + k) % b.Count]);
                for (int k = 0; k < m.Count; k++)
                    if (Cross(p[m[(k + 1) % m.Count]] - p[m[k]], p[m[(k + 2) % m.Count]] - p[m[(k + 1) % m.Count]]) < -1e-6f) return null;
                return m;
            }
            return null;
        }
    }
}
