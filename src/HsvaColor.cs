/*
 * Stores a colour as hue, saturation, value and alpha floats and converts it to Unity's Color or
 * Color32 through ToRgb. Conversions from RGB go through ColorExtensions.ToHsv. Equality treats
 * two colours as equal when they would render identically, even if their stored components differ.
 */
using UnityEngine;

public struct HsvaColor
{
    public float Hue;
    public float Saturation;
    public float Value;
    public float Alpha;

    public static bool AreNotEqual(HsvaColor left, HsvaColor right)
    {
        return !AreEqual(left, right);
    }

    public HsvaColor(float Hue, float Saturation, float Value, float Alpha)
    {
        this.Hue = Hue;
        this.Saturation = Saturation;
        this.Value = Value;
        this.Alpha = Alpha;
    }

    public static Color32 ToColor32(HsvaColor color) => color.ToRgb();

    /// <summary>
    /// Hashing the RGB result keeps hashes consistent with AreEqual: colours it equates (any hue at
    /// zero value, for example) produce the same Color.
    /// </summary>
    public override int GetHashCode() => ToColor(this).GetHashCode();

    public static HsvaColor FromColor32(Color32 color32) => ColorExtensions.ToHsv(color32);

    /// <summary>
    /// Components are compared with exact float equality, so tiny rounding differences make colours
    /// unequal.
    /// </summary>
    public static bool AreEqual(HsvaColor left, HsvaColor right)
    {
        if (left.Alpha != right.Alpha)
            return false;

        // With zero value every colour is black
        if (left.Value == 0f && right.Value == 0f)
            return true;

        // With zero saturation the hue does not matter
        if (left.Saturation == 0f && right.Saturation == 0f)
            return left.Value == right.Value;

        return left.Hue == right.Hue &&
            left.Saturation == right.Saturation &&
            left.Value == right.Value;
    }

    public override bool Equals(object other)
    {
        if (other == null)
            return false;

        HsvaColor hsva;
        // Color and Color32 arguments are converted to HSVA first, so an RGB colour can equal an
        // HsvaColor.
        if (other is HsvaColor otherHsva)
            hsva = otherHsva;
        else if (other is Color color)
            hsva = FromColor(color);
        else if (other is Color32 color32)
            hsva = FromColor32(color32);
        else
            return false;

        return AreEqual(this, hsva);
    }

    public static Color ToColor(HsvaColor color) => color.ToRgb();

    public override string ToString()
    {
        return string.Format("HSVA: ({0:F3}, {1:F3}, {2:F3}, {3:F3})", new object[] { Hue, Saturation, Value, Alpha });
    }

    public Color ToRgb()
    {
        // The pure hue colour is blended towards white as saturation drops, then scaled by value;
        // hue 0, saturation 0.5, value 1 gives (1, 0.5, 0.5).
        Vector3 rgb = (HueToRgb(Hue) - Vector3.one) * Saturation + Vector3.one;
        rgb *= Value;
        return new Color(rgb.x, rgb.y, rgb.z, Alpha);
    }

    /// <summary>
    /// Hue is expected in 0..1; hue 0 gives (1,0,0) and hue 1/3 gives (0,1,0).
    /// </summary>
    private static Vector3 HueToRgb(float Hue)
    {
        float red = Mathf.Abs(Hue * 6f - 3f) - 1f;
        float green = 2f - Mathf.Abs(Hue * 6f - 2f);
        float blue = 2f - Mathf.Abs(Hue * 6f - 4f);
        return new Vector3(Mathf.Clamp01(red),
            Mathf.Clamp01(green),
            Mathf.Clamp01(blue));
    }

    public static HsvaColor FromColor(Color color) => ColorExtensions.ToHsv(color);
}
