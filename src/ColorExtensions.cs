/*
 * Converts a Unity Color to HSV plus alpha: RgbToHcv finds hue, chroma and the largest channel,
 * and ToHsv divides chroma by that value for saturation.
 */
using UnityEngine;
public static class ColorExtensions
{
    private const float Epsilon = 1e-10f;
    public static HsvaColor ToHsv(this Color color)
    {
        Vector3 hcv = RgbToHcv(color);
        // Epsilon keeps black (value 0) from dividing by zero, giving saturation 0.
        float s = hcv.y / (hcv.z + Epsilon);
        return new HsvaColor(hcv.x, s, hcv.z, color.a);
    }

    private static Vector3 RgbToHcv(Color color)
    {
        Vector4 greenBlue = (color.g < color.b) ? new Vector4(color.b, color.g, -1f, 0.6666667f) : new Vector4(color.g, color.b, 0f, -0.33333334f);

        // Orders channels so x is the maximum; pure red (1,0,0) yields (1,0,0,0), chroma 1, hue 0.
        Vector4 ordered = (color.r < greenBlue.x) ? new Vector4(greenBlue.x, greenBlue.y, greenBlue.w, color.r) : new Vector4(color.r, greenBlue.y, greenBlue.z, greenBlue.x);

        float chroma = ordered.x - Mathf.Min(ordered.w, ordered.y);

        return new Vector3(Mathf.Abs((ordered.w - ordered.y) / (6f * chroma + Epsilon) + ordered.z), chroma, ordered.x);
    }
}
