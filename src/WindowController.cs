/// <summary>
/// Changes the show state of the calling thread's active window through Win32. Every public method
/// follows the same path: it reads the active window handle, does nothing if that handle is zero,
/// and otherwise posts one fixed show command to ShowWindowAsync. No state is kept between calls,
/// so they can run in any order. Several methods send identical commands: for example, four
/// different hide methods all send 0. No result is reported back, so a refused request goes
/// unnoticed.
/// </summary>
public class WindowController
{
    /// <summary>
    /// Returns the active window attached to the calling thread's message queue, or zero when that
    /// thread has none, so calls from a thread without its own window leave everything unchanged.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetActiveWindow")]
    private static extern System.IntPtr GetActiveWindow();

    /// <summary>
    /// Posts the show request to the thread that owns the window and returns without waiting for it
    /// to be carried out; every caller here discards the bool result.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "ShowWindowAsync")]
    private static extern bool ShowWindowAsync(System.IntPtr hWnd, int nCmdShow);

    public static void ShowNoActivate()
    {
        System.IntPtr activeWindow = GetActiveWindow();
        // Zero means no active window, and the request is skipped rather than posted with a null
        // handle. Command 8 is SW_SHOWNA, which shows the window in its current state without
        // activating it.
        if (!activeWindow.Equals(System.IntPtr.Zero))
            ShowWindowAsync(activeWindow, 8);
    }

    public static void MinimizeNoActivate()
    {
        System.IntPtr activeWindow = GetActiveWindow();
        // Command 7 is SW_SHOWMINNOACTIVE, which minimizes the window while the active window
        // stays active.
        if (!activeWindow.Equals(System.IntPtr.Zero))
            ShowWindowAsync(activeWindow, 7);
    }

    public static void HideWindow()
    {
        System.IntPtr activeWindow = GetActiveWindow();
        // Command 0 is SW_HIDE, which hides the window and activates another one.
        if (!activeWindow.Equals(System.IntPtr.Zero))
            ShowWindowAsync(activeWindow, 0);
    }

    public static void HideWindowOnly()
    {
        System.IntPtr activeWindow = GetActiveWindow();
        if (!activeWindow.Equals(System.IntPtr.Zero))
            ShowWindowAsync(activeWindow, 0);
    }

    public static void MaximizeWindow()
    {
        System.IntPtr activeWindow = GetActiveWindow();
        // Command 3 is SW_SHOWMAXIMIZED, which activates the window as well as maximizing it.
        if (!activeWindow.Equals(System.IntPtr.Zero))
            ShowWindowAsync(activeWindow, 3);
    }

    public static void ShowCurrentWindow()
    {
        System.IntPtr activeWindow = GetActiveWindow();
        // Command 5 is SW_SHOW, which activates the window and shows it at its current size and
        // position.
        if (!activeWindow.Equals(System.IntPtr.Zero))
            ShowWindowAsync(activeWindow, 5);
    }

    public static void HideWindowQuiet()
    {
        System.IntPtr activeWindow = GetActiveWindow();
        if (!activeWindow.Equals(System.IntPtr.Zero))
            ShowWindowAsync(activeWindow, 0);
    }

    public static void ShowCurrentWindowAgain()
    {
        System.IntPtr activeWindow = GetActiveWindow();
        if (!activeWindow.Equals(System.IntPtr.Zero))
            ShowWindowAsync(activeWindow, 5);
    }

    public static void MinimizeWindowInactive()
    {
        System.IntPtr activeWindow = GetActiveWindow();
        if (!activeWindow.Equals(System.IntPtr.Zero))
            ShowWindowAsync(activeWindow, 7);
    }

    public static void ShowWindowInactive()
    {
        System.IntPtr activeWindow = GetActiveWindow();
        // Command 4 is SW_SHOWNOACTIVATE, which shows the window at its most recent size and
        // position without activating it.
        if (!activeWindow.Equals(System.IntPtr.Zero))
            ShowWindowAsync(activeWindow, 4);
    }

    public static void MinimizeWindowInactiveAlt()
    {
        System.IntPtr activeWindow = GetActiveWindow();
        if (!activeWindow.Equals(System.IntPtr.Zero))
            ShowWindowAsync(activeWindow, 7);
    }

    public static void MaximizeWindowAlt()
    {
        System.IntPtr activeWindow = GetActiveWindow();
        if (!activeWindow.Equals(System.IntPtr.Zero))
            ShowWindowAsync(activeWindow, 3);
    }

    public static void MinimizeWindow()
    {
        System.IntPtr activeWindow = GetActiveWindow();
        // Command 6 is SW_MINIMIZE, which minimizes the window and activates the next top-level
        // window in Z order.
        if (!activeWindow.Equals(System.IntPtr.Zero))
            ShowWindowAsync(activeWindow, 6);
    }

    public static void RestoreWindow()
    {
        System.IntPtr activeWindow = GetActiveWindow();
        // Command 1 is SW_SHOWNORMAL, which activates the window and restores it from minimized or
        // maximized to its normal size.
        if (!activeWindow.Equals(System.IntPtr.Zero))
            ShowWindowAsync(activeWindow, 1);
    }

    public static void ShowWindowNoActivate()
    {
        System.IntPtr activeWindow = GetActiveWindow();
        if (!activeWindow.Equals(System.IntPtr.Zero))
            ShowWindowAsync(activeWindow, 8);
    }

    public static void MinimizeWindowNoActivate()
    {
        System.IntPtr activeWindow = GetActiveWindow();
        if (!activeWindow.Equals(System.IntPtr.Zero))
            ShowWindowAsync(activeWindow, 7);
    }

    public static void MaximizeWindowNoActivate()
    {
        System.IntPtr activeWindow = GetActiveWindow();
        // Despite the name, command 3 still activates the window as it maximizes it.
        if (!activeWindow.Equals(System.IntPtr.Zero))
            ShowWindowAsync(activeWindow, 3);
    }

    public static void ShowWindowNoActivateAlt()
    {
        System.IntPtr activeWindow = GetActiveWindow();
        if (!activeWindow.Equals(System.IntPtr.Zero))
            ShowWindowAsync(activeWindow, 8);
    }

    public static void ShowWindowInactiveAlt()
    {
        System.IntPtr activeWindow = GetActiveWindow();
        if (!activeWindow.Equals(System.IntPtr.Zero))
            ShowWindowAsync(activeWindow, 4);
    }

    public static void RestoreWindowAlt()
    {
        System.IntPtr activeWindow = GetActiveWindow();
        if (!activeWindow.Equals(System.IntPtr.Zero))
            ShowWindowAsync(activeWindow, 1);
    }

    public static void HideWindowSilently()
    {
        System.IntPtr activeWindow = GetActiveWindow();
        if (!activeWindow.Equals(System.IntPtr.Zero))
            ShowWindowAsync(activeWindow, 0);
    }
}
