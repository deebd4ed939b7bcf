using UnityEngine;
public static class ColorExtensions
{
    private const float Epsilon = 1e-10f;
    public static HsvaColor ToHsv(this Color color)
    {
        Vector3 vector = RgbToHcv(color);
        // Black yields saturation 0, not NaN.
        float s = vector.y / (vector.z + Epsilon);
        return new HsvaColor(vector.x, s, vector.z, color.a);
    }

    private static Vector3 RgbToHcv(Color color)
    {
        Vector4 vector = (color.g < color.b) ? new Vector4(color.b, color.g, -1f, 0.6666667f) : new Vector4(color.g, color.b, 0f, -0.33333334f);

        Vector4 vector2 = (color.r < vector.x) ? new Vector4(vector.x, vector.y, vector.w, color.r) : new Vector4(color.r, vector.y, vector.z, vector.x);

        float num = vector2.x - Mathf.Min(vector2.w, vector2.y);

        // Hue comes out in 0..1, and Epsilon makes grey (zero chroma) give hue 0 instead of NaN.
        return new Vector3(Mathf.Abs((vector2.w - vector2.y) / (6f * num + Epsilon) + vector2.z), num, vector2.x);
    }
}
