using UnityEngine;

public static class PlatformLabels
{
    /// <summary>
    /// Name of the shortcut modifier that ModifierKeyInput reads, for tooltips.
    /// </summary>
    public static string ShortcutModifierLabel =>
        Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor ? "Cmd" : "Ctrl";
}
