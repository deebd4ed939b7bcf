/*
 * Computes one UI scale factor: a positive session override wins. Otherwise players not on macOS
 * divide screen DPI by a 96 reference, and macOS players get 1.5 when any listed resolution is
 * wider than 2000 pixels, else 1.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class DpiScaling
{
    public static float ScaleFactor
    {
        get
        {
            float? scaleOverride = AppBootstrap.Session.UIScaleOverride;
            if (scaleOverride.HasValue && scaleOverride.GetValueOrDefault() > 0 && scaleOverride.HasValue)
            {
                return AppBootstrap.Session.UIScaleOverride.Value;
            }
            else if (Application.platform != RuntimePlatform.OSXPlayer)
            {
                // For example, 144 DPI gives 144 / 96 = 1.5. A DPI of zero or less falls back to
                // 1.
                if (Screen.dpi > 0.0)
                {
                    return Screen.dpi / ReferenceDpi;
                }
                return 1;
            }
            else
            {
                return System.Linq.Enumerable.Any(Screen.resolutions, delegate (Resolution resolution)
       {
           return resolution.width > 2000;
       }) ? 1.5f : 1f;
            }
        }
    }
    private static float ReferenceDpi = 96;
}
