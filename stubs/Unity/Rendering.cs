// Stand-in for the engine's renderers and render assets (sprites, meshes, materials, fonts), the cursor and immediate-mode GUI (no drawing).
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material shared;
        public bool enabled { get; set; } = true;
        /// <summary>
        /// The getter returns the stored material itself and creates a shader-less one on first
        /// use, while Unity's material getter gives a per-renderer copy.
        /// </summary>
        public Material material { get => shared ?? (shared = new Material((Shader)null)); set => shared = value; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public Vector2 size { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        Mesh shared;
        public Mesh mesh { get => shared ?? (shared = new Mesh()); set => shared = value; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];

        public void Clear()
        {
            vertices = new Vector3[0];
            uv = new Vector2[0];
            triangles = new int[0];
        }

        /// <summary>
        /// Both do nothing here, while Unity recomputes the mesh's bounds and normals.
        /// </summary>
        public void RecalculateBounds() { }
        public void RecalculateNormals() { }
    }

    public class Shader : Object { }

    public class Material : Object
    {
        Material() { }
        public Material(Shader shader) { }
        public Color color { get; set; } = Color.white;
        public Vector2 mainTextureOffset { get; set; }
    }

    public class Font : Object { }

    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        internal static Texture2D texture;
        internal static Vector2 hotspot;

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            Cursor.texture = texture;
            Cursor.hotspot = hotspot;
        }
    }

    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawTexture(Rect position, Texture image) { }
        public static void BeginGroup(Rect position) { }
        public static void EndGroup() { }
    }

    public static class GUIUtility
    {
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint) { }
    }
}
