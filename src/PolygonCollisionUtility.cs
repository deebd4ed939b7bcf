/*
 * Tests 2D polygons for overlap with the separating axis method and uses that test to filter Unity
 * physics hits. CastPolygonOverlapsUnbounded takes the query polygon's axis-aligned bounds,
 * gathers candidates with a zero-distance box cast, turns each polygon or box collider into
 * world-space vertices and keeps hits that pass PolygonsOverlapClosedEdges. That test builds edges
 * with EdgeVectorsClosed, turns each into a perpendicular axis, projects both vertex lists with
 * ProjectPolygon and compares the intervals with IntervalDistance. AnyConvexPartOverlaps splits a
 * concave outline with BayazitDecomposer first, and a separate even-odd test checks single points.
 */
using System.Collections.Generic;
using System.Linq;
using DigitalRuby.AdvancedPolygonCollider;
using UnityEngine;

public class PolygonCollisionUtility
{
    #region Циклический сдвиг вектора нормалей

    /// <summary>
    /// Gives one edge per vertex, pointing to the next vertex, with the last edge wrapping back to
    /// the first; a triangle (0,0),(1,0),(0,1) yields (1,0),(-1,1),(0,-1). An empty list yields no
    /// edges and a single point yields one zero edge.
    /// </summary>
    public static List<Vector2> EdgeVectorsClosed(List<Vector2> points)
    {
        Vector2 current;
        Vector2 next;
        List<Vector2> edges = new List<Vector2>();
        for (int i = 0; i < points.Count(); i++)
        {
            current = points[i];
            if (i + 1 >= points.Count())
            {
                next = points[0];
            }
            else
            {
                next = points[i + 1];
            }

            edges.Add(next - current);
        }

        return edges;
    }

    #endregion

    #region Выпуклый многоугольник

    /// <summary>
    /// Requires at least one point, because points[0] seeds both bounds. For example, axis (1,0)
    /// and points (2,0),(5,1),(-1,3) give min -1 and max 5.
    /// </summary>
    public static void ProjectPolygon(Vector2 axis, List<Vector2> points, out float min, out float max)
    {
        float projection = Vector2.Dot(axis, points[0]);
        min = projection;
        max = projection;

        for (int i = 1; i < points.Count(); i++)
        {
            projection = Vector2.Dot(axis, points[i]);

            if (projection < min)
            {
                min = projection;
            }
            else if (projection > max)
            {
                max = projection;
            }

        }
    }
    #endregion

    #region Вогнутый многоугольник + Выпуклый многоугольник ops
    //Concave polygon + Convex polygon
    public static bool AnyConvexPartOverlaps(List<Vector2> polygon, List<Vector2> concavePolygon)
    {
        bool result = false;

        // Returns true at the first overlapping convex part, and false when no part overlaps or
        // the partition yields none.
        foreach (List<Vector2> convexPart in BayazitDecomposer.ConvexPartition(concavePolygon))
        {
            if (PolygonsOverlapClosedEdges(polygon, convexPart))
            {
                result = true;
                break;
            }
        }

        return result;
    }
    #endregion

    #region Convex vs CC OPS

    /// <summary>
    /// A positive result is the gap between the intervals, and zero or negative means they touch or
    /// overlap. A [0,2] and B [3,5] give 3-2=1, so they are apart; A [4,6] and B [0,5] give 4-5=-1.
    /// </summary>
    private static float IntervalDistance(float minA, float maxA, float minB, float maxB)
    {
        return minA < minB
              ? minB - maxA
              : minA - maxB;
    }
    #endregion

    #region Выпуклый CC box cast
    /// <summary>
    /// box cast all colliders
    /// </summary>
    /// <param name="points"></param>
    /// <param name="layerMask"></param>
    /// <param name="ignore"></param>
    /// <returns></returns>
    public static List<RaycastHit2D> CastPolygonOverlapsUnbounded(List<Vector2> points, LayerMask? layerMask = null, Transform ignore = null)
    {
        // The extremes start at opposite limits so that the first point sets all four.
        float minX = float.MaxValue;
        float maxX = float.MinValue;
        float minY = float.MaxValue;
        float maxY = float.MinValue;

        foreach (Vector2 point in points)
        {

            if (point.x < minX)
            {
                minX = point.x;
            }
            if (point.y < minY)
            {
                minY = point.y;
            }
            if (point.x > maxX)
            {
                maxX = point.x;
            }
            if (point.y > maxY)
            {
                maxY = point.y;
            }
        }

        Rect bounds = Rect.MinMaxRect(minX, minY, maxX, maxY);
        RaycastHit2D[] hits;
        if (layerMask.HasValue)
        {
            // With a zero direction, the cast only reports colliders that already overlap the box.
            // Without a mask it uses Physics2D's default layers.
            hits = Physics2D.BoxCastAll(bounds.center, bounds.size, 0f, Vector2.zero, Mathf.Infinity, layerMask.Value);
        }
        else
        {
            hits = Physics2D.BoxCastAll(bounds.center, bounds.size, 0f, Vector2.zero);
        }

        List<RaycastHit2D> result = new List<RaycastHit2D>();
        foreach (RaycastHit2D hit in hits)
        {
            // Drops hits on the given transform, for example the caller's own object.
            if (hit.transform == ignore)
            {
                continue;
            }
            PolygonCollider2D polygonCollider = hit.collider as PolygonCollider2D;
            if (polygonCollider != null)
            {
                List<Vector2> worldPoints = new List<Vector2>();
                foreach (Vector2 localPoint in polygonCollider.points)
                {
                    // Collider points are local and shifted by the collider's offset, and the
                    // overlap test needs world coordinates.
                    worldPoints.Add(hit.collider.transform.TransformPoint(localPoint + polygonCollider.offset));
                }
                bool treatAsConvex = true;
                if (treatAsConvex && PolygonsOverlapClosedEdges(points, worldPoints) || !treatAsConvex && AnyConvexPartOverlaps(points, worldPoints))
                {
                    result.Add(hit);
                }
            }
            else
            {
                // Only polygon and box colliders are tested, so any other collider type found by
                // the cast is left out.
                BoxCollider2D boxCollider = hit.collider as BoxCollider2D;
                if (boxCollider != null)
                {
                    // Uses the corners of the world-space axis-aligned bounds in counter-clockwise
                    // order, so a rotated box is tested as its enclosing rectangle.
                    List<Vector2> corners = new List<Vector2>
                    {
                        boxCollider.bounds.min,
                        new Vector2(boxCollider.bounds.max.x, boxCollider.bounds.min.y),
                        boxCollider.bounds.max,
                        new Vector2(boxCollider.bounds.min.x, boxCollider.bounds.max.y)
                    };
                    if (PolygonsOverlapClosedEdges(points, corners))
                    {
                        result.Add(hit);
                    }
                }
            }
        }


        return result;
    }
    #endregion

    #region Точка в многоугольнике

    public static bool IsPointInsideOrOnEdge(Vector2[] polygon, Vector2 point)
    {
        // j starts at the last vertex, so the first edge joins the last vertex to the first; an
        // empty array returns false.
        int j = polygon.Length - 1;
        bool inside = false;

        if (j >= 0)
        {
            for (int i = 0; i < polygon.Length; j = i++)
            {
                // A point that exactly equals a vertex counts as inside.
                if (polygon[i] == point)
                {
                    inside = true;
                    break;
                }

                // The half-open comparison counts each vertex crossing once and skips horizontal
                // edges, so the division below never divides by zero.
                if (((polygon[i].y <= point.y && point.y < polygon[j].y) ||
                    (polygon[j].y <= point.y && point.y < polygon[i].y)))
                {
                    // Flips when the edge crosses a rightward ray from the point. For the square
                    // (0,0),(2,0),(2,2),(0,2) and point (1,1), only edge x=2 lies to the right,
                    // giving one flip and so inside.
                    if (point.x < (polygon[j].x - polygon[i].x) * (point.y - polygon[i].y) /
                    (polygon[j].y - polygon[i].y) + polygon[i].x)
                    {
                        inside = !inside;
                    }
                }
            }
        }

        return inside;
    }

    #endregion

    #region Выпуклый многоугольник OPS
    //Convex - Convex (up orientiation normal)
    public static bool PolygonsOverlapClosedEdges(List<Vector2> polygonA, List<Vector2> polygonB)
    {
        // Overlap is assumed until some axis separates the shapes; for convex shapes, no gap on
        // any edge normal means they intersect.
        bool result = true;

        List<Vector2> edgesA = EdgeVectorsClosed(polygonA);
        List<Vector2> edgesB = EdgeVectorsClosed(polygonB);

        int edgeCountA = edgesA.Count();
        int edgeCountB = edgesB.Count();

        for (int axisIndex = 0; axisIndex < edgeCountA + edgeCountB; axisIndex++)
        {
            // Axes of A then B
            Vector2 axis;
            if (axisIndex < edgeCountA)
                axis = edgesA[axisIndex];
            else
                axis = edgesB[axisIndex - edgeCountA];

            // Normalize
            Vector2 normAxis = new Vector2(-axis.y, axis.x);
            // Normalizing keeps both projections in world units. A zero edge from a repeated
            // vertex stays zero and projects everything to 0, so it never separates.
            normAxis.Normalize();

            // Project both shapes onto normAxis
            float minA = 0f;
            float maxA = 0f;
            float minB = 0f;
            float maxB = 0f;

            ProjectPolygon(normAxis, polygonA, out minA, out maxA);
            ProjectPolygon(normAxis, polygonB, out minB, out maxB);


            // if there is no overlapping of the projections, since they
            // do overlap by a small margin, due to the padding we know they do not 
            // overlap at all
            if (IntervalDistance(minA, maxA, minB, maxB) > 0f)
            {
                // A single separating axis proves there is no overlap; a distance of exactly 0
                // (touching) is still reported as overlap.
                result = false;
                break;
            }

        }

        return result;
    }


    #endregion
}
