/*
 * Answers shortcut-modifier queries from Unity's legacy Input keys, with either the left or the
 * right key counting. On the macOS player and editor the Command keys take the place of Control,
 * while Shift and Alt are read the same way on every platform.
 */
using UnityEngine;

/// <summary>
/// Modifier keys: Command stands for Ctrl on macOS.
/// </summary>
public static class ModifierKeyInput
{
    private static bool IsMac => Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor;

    public static bool IsCtrlOrCommandHeld()
    {
        return IsMac
            ? Input.GetKey(KeyCode.LeftCommand) || Input.GetKey(KeyCode.RightCommand)
            : Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
    }

    /// <summary>
    /// GetKeyUp is true only during the frame the key is let go, so this must be polled every
    /// frame, unlike the Held checks, which stay true while the key is down.
    /// </summary>
    public static bool WasCtrlOrCommandReleased()
    {
        return IsMac
            ? Input.GetKeyUp(KeyCode.LeftCommand) || Input.GetKeyUp(KeyCode.RightCommand)
            : Input.GetKeyUp(KeyCode.LeftControl) || Input.GetKeyUp(KeyCode.RightControl);
    }

    public static bool IsShiftHeld()
    {
        return Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
    }

    public static bool IsAltHeld()
    {
        return Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
    }

    public static bool WasAltReleased()
    {
        return Input.GetKeyUp(KeyCode.LeftAlt) || Input.GetKeyUp(KeyCode.RightAlt);
    }
}
