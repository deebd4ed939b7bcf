using UnityEngine;

public static class AngleMath
{
    /// <summary>
    /// Rounds to the nearest multiple of 0.5, e.g. 1.3 gives 1.5.
    /// </summary>
    public static float RoundToHalf(float value)
    {
        return Mathf.Round(value * 2f) / 2f;
    }

    /// <summary>
    /// Unit vector at the given angle, counter-clockwise from the x axis.
    /// </summary>
    public static Vector2 DegreesToDirection(float degrees)
    {
        float radians = degrees * Mathf.Deg2Rad;
        return new Vector2(Mathf.Cos(radians), Mathf.Sin(radians));
    }
}
