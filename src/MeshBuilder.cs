/*
 * Builds a named Unity mesh from a 2D outline by fanning triangles out from the first point, with
 * alternating corner UVs and normals and bounds recalculated.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

internal class MeshBuilder
{
    public static Mesh BuildPolygonMesh(List<Vector2> points, string meshName)
    {
        Mesh mesh = new Mesh();
        // One extra slot repeats the first point through the modulo wrap; an empty list throws on
        // modulo by zero.
        Vector3[] vertices = new Vector3[points.Count() + 1];
        Vector2[] uvs = new Vector2[vertices.Count()];
        for (int i = 0; i < vertices.Count(); i++)
        {
            vertices[i] = points[i % points.Count()];
            if (i % 2 == 0)
            {
                uvs[i] = new Vector2(0f, 0f);
            }
            else
            {
                uvs[i] = new Vector2(1f, 1f);
            }
        }

        // Fan from vertex 0: 4 points give 5 vertices and 3 triangles (0,1,2),(0,2,3),(0,3,4).
        int[] triangles = new int[3 * (vertices.Count() - 2)];
        int first = 0;
        int second = 1;
        int third = 2;
        for (int i = 0; i < triangles.Count(); i += 3)
        {
            triangles[i] = first;
            triangles[i + 1] = second;
            triangles[i + 2] = third;
            second++;
            third++;
        }

        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.triangles = triangles;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        mesh.name = meshName;
        return mesh;
    }
}
