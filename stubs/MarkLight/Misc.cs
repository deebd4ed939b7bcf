// Stand-in for small MarkLight members: Utils, presenter/mapping attributes, ColorValueConverter.
using System;
using System.Globalization;
using UnityEngine;

namespace MarkLight
{
    public static class Utils
    {
        public static bool SuppressLogging;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class HideInPresenterAttribute : Attribute { }

    // The field is the same view field as the one at the path (e.g. "Child.Text").
    [AttributeUsage(AttributeTargets.Field)]
    public class MapToAttribute : Attribute
    {
        public string Path;

        public MapToAttribute(string path)
        {
            Path = path;
        }
    }
}

namespace MarkLight.ValueConverters
{
    public class ColorValueConverter
    {
        // "#RRGGBB" or "#RRGGBBAA"; null when not such a string.
        public static Color? HexToColor(string hex)
        {
            if (hex == null || hex.Length != 7 && hex.Length != 9 || hex[0] != '#') return null;
            var c = new float[] { 0, 0, 0, 1 };
            for (int i = 0; i < (hex.Length - 1) / 2; i++)
            {
                if (!int.TryParse(hex.Substring(1 + 2 * i, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out int v)) return null;
                c[i] = v / 255f;
            }
            return new Color(c[0], c[1], c[2], c[3]);
        }
    }
}
