/*
 * Turns hex strings into Unity colors through one shared static cache, writes colors back out as
 * hex, and blends a color toward a cached one. Every lookup method reads and fills the same
 * dictionary, so a string parsed by any of them is served from the cache afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using MarkLight.ValueConverters;

public class ColorHelper {

/// <summary>
/// Keyed by the exact input string, so "#fff" and "#FFF" are separate entries.
/// </summary>
static Dictionary<string, Color> ColorCache = new Dictionary<string, Color>();

public static Color? TryGetCachedHexColor(string hex){
 if(hex == null) return default(Color?);
 if (!ColorCache.ContainsKey(hex)){
 // An unparseable string is not cached here, so it is parsed again on every call and keeps
 // returning null.
 if(ColorValueConverter.HexToColor(hex) == null) return default(Color?);
 ColorCache[hex] = ColorValueConverter.HexToColor(hex).Value;
 }
 return ColorCache[hex];
}

public static Color GetCachedColorOrGray(string hex){
 // An unparseable key is cached with the gray value, so the nullable lookups later return gray for
 // it instead of null.
 hex = hex ?? "#404040";
 if (!ColorCache.ContainsKey(hex)){
 ColorCache[hex] = (ColorValueConverter.HexToColor(hex) ?? ColorValueConverter.HexToColor("#404040")).Value;
 }
 return ColorCache[hex];
}

public static Color? TryGetCachedHexColorOrNull(string hex){
 if(hex == null) return default(Color?);
 if (!ColorCache.ContainsKey(hex)){
 if(ColorValueConverter.HexToColor(hex) == null) return default(Color?);
 ColorCache[hex] = ColorValueConverter.HexToColor(hex).Value;
 }
 return ColorCache[hex];
}

public static string ColorToArgbHex(UnityEngine.Color color){
 // The cast truncates: alpha 0.5 gives 127.5, then 127, written "7F"; components are not clamped
 // to 0..1.
 string alpha = ((int)(color.a * 255f)).ToString("X2");
 string red = ((int)(color.r * 255f)).ToString("X2");
 string green = ((int)(color.g * 255f)).ToString("X2");
 string blue = ((int)(color.b * 255f)).ToString("X2");
 return string.Format("#{0}{1}{2}{3}",alpha, red, green, blue);
}

public static string ColorToRgbHex(UnityEngine.Color color){
 string red = ((int)(color.r * 255f)).ToString("X2");
 string green = ((int)(color.g * 255f)).ToString("X2");
 string blue = ((int)(color.b * 255f)).ToString("X2");
 return string.Format("#{0}{1}{2}",red, green, blue);
}

public static Color? TryGetCachedHexColorNullable(string hex){
 if(hex == null) return default(Color?);
 if (!ColorCache.ContainsKey(hex)){
 if(ColorValueConverter.HexToColor(hex) == null) return default(Color?);
 ColorCache[hex] = ColorValueConverter.HexToColor(hex).Value;
 }
 return ColorCache[hex];
}

public static Color? TryGetCachedHexColorAsNullable(string hex){
 if(hex == null) return default(Color?);
 if (!ColorCache.ContainsKey(hex)){
 if(ColorValueConverter.HexToColor(hex) == null) return default(Color?);
 ColorCache[hex] = ColorValueConverter.HexToColor(hex).Value;
 }
 return ColorCache[hex];
}

public static Color BlendTowardGrayColorWeighted(UnityEngine.Color baseColor, string hex, float weight){
 Color cached = GetCachedColorOrGray(hex);
 // Weighted average that counts the base once, alpha included: weight 1 gives the midpoint, weight
 // 0 returns baseColor, weight 3 gives one quarter base and three quarters cached.
 return (baseColor + cached * weight) / (1f + weight);
}

}
