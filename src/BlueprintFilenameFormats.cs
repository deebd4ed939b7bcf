using System.Collections.Generic;
using System.Xml.Linq;

/// <summary>
/// Every method acts on the window from GetActiveWindow and does nothing when the calling thread
/// has no active window, which comes back as zero.
/// </summary>
public class WindowController
{
    [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetActiveWindow")]
    private static extern System.IntPtr GetActiveWindow();

    /// <summary>
    /// ShowWindowAsync posts the command and returns at once, so the change may not have happened
    /// when the caller continues. The int is a Win32 SW_ command: 0 hide, 1 normal, 3 maximize, 4
    /// show at last size without activating, 5 show, 6 minimize, 7 minimize without activating, 8
    /// show in current state without activating.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "ShowWindowAsync")]
    private static extern bool ShowWindowAsync(System.IntPtr hWnd, int nCmdShow);

    public static void ShowNoActivate()
    {
        System.IntPtr activeWindow = GetActiveWindow();
        if (!activeWindow.Equals(System.IntPtr.Zero))
            ShowWindowAsync(activeWindow, 8);
    }

    public static void MinimizeNoActivate()
    {
        System.IntPtr activeWindow = GetActiveWindow();
        if (!activeWindow.Equals(System.IntPtr.Zero))
            ShowWindowAsync(activeWindow, 7);
    }

    public static void HideWindow()
    {
        System.IntPtr activeWindow = GetActiveWindow();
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
        if (!activeWindow.Equals(System.IntPtr.Zero))
            ShowWindowAsync(activeWindow, 3);
    }

    public static void ShowCurrentWindow()
    {
        System.IntPtr activeWindow = GetActiveWindow();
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
        if (!activeWindow.Equals(System.IntPtr.Zero))
            ShowWindowAsync(activeWindow, 6);
    }

    public static void RestoreWindow()
    {
        System.IntPtr activeWindow = GetActiveWindow();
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

public class LocalizationLoader
{
    const string EntryElement = "Entry";
    const string KeyAttribute = "Key";

    public Dictionary<string, Dictionary<string, string>> LoadXmlFiles(string directory)
    {
        if (!System.IO.Directory.Exists(directory))
        {
            // A missing folder is an error, not an empty result.
            throw new System.IO.IOException(string.Format("The directory {0} does not exist", directory));
        }

        Dictionary<string, Dictionary<string, string>> languages = new Dictionary<string, Dictionary<string, string>>();

        // Only files directly in the folder are read, and subfolders are ignored.
        string[] files = System.IO.Directory.GetFiles(directory);
        foreach (string filePath in files)
        {
            string fileName = System.IO.Path.GetFileName(filePath);
            if (fileName.ToLowerInvariant().EndsWith(".xml"))
            {
                // The segment name is the text before the first '#', or else the file name minus
                // ".xml": "en#menus.xml" and "en.xml" both give "en". The extension test ignores
                // case but the name keeps it, so "EN.xml" forms its own segment.
                string segmentName = fileName.Contains("#") ? fileName.Substring(0, fileName.IndexOf("#")) : fileName.Substring(0, fileName.Length - 4);
                if (languages.ContainsKey(segmentName))
                {
                    // Later files of a segment only add keys still missing, so for a key in
                    // several files the file that GetFiles lists first wins.
                    MergeEntries(languages[segmentName], ParseEntries(System.IO.File.ReadAllText(filePath)));
                }
                else
                    languages.Add(segmentName, ParseEntries(System.IO.File.ReadAllText(filePath)));
            }
        }

        return languages;
    }

    public LocalizationLoader()
    {
    }

    void MergeEntries(Dictionary<string, string> target, Dictionary<string, string> source)
    {
        foreach (string key in source.Keys)
        {
            if (!target.ContainsKey(key))
                target.Add(key, source[key]);
        }
    }

    Dictionary<string, string> ParseEntries(string xml)
    {
        Dictionary<string, string> entries = new Dictionary<string, string>();

        // Malformed XML throws here and aborts the whole load, and no partial result is returned.
        var root = XElement.Parse(xml);
        // Only direct children of the root named Entry are read.
        var segmentEntries = root.Elements(EntryElement);
        foreach (XElement entry in segmentEntries)
        {
            // Keys are stored in lower case, so lookups must use lower-case keys. An Entry without
            // a Key attribute throws a NullReferenceException here.
            string key = entry.Attribute(KeyAttribute).Value.ToLowerInvariant();
            string text = entry.Value.Replace("[LINEBREAK]", "\n");
            // Within one file, a repeated key keeps its last value.
            entries[key] = text;
        }

        return entries;
    }
}
