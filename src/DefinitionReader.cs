using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

/// <summary>
/// Turns XML definition files into one dictionary of settings per named entry, keyed by that
/// entry's name attribute. Each Read method loads its shared settings first and then walks the
/// root's entry elements. Each Load method checks that the file exists and then reads it.
/// </summary>
public class DefinitionReader
{
    /// <summary>
    /// Filled again by each Load...SharedSettings call, so it holds whatever the most recent Read
    /// call loaded. The Apply methods copy from it, so a Read must load it before any entry is
    /// built.
    /// </summary>
    private Dictionary<string, string> sharedSettings;

    private const string PlaceableElement = "Placeable";
    private const string SettingElement = "Setting";
    private const string SharedSettingsElement = "SharedSettings";
    private const string KeyAttribute = "Key";
    private const string ValueAttribute = "Value";

    private void LoadPlaceableTypeSharedSettings(XElement root)
    {
        sharedSettings = new Dictionary<string, string>();
        if (root.Element((XName) "BlocksSight") != null)
        {
            foreach (XElement element in root.Element((XName) "TMP Fonts/neythal-regular").Elements((XName) "Cursors/Mac/Arrow"))
            {
                string key = element.Attribute((XName) "Id").Value;
                string str = element.Attribute((XName) "There was an error while testing the Custom Save Path ({0}):\n{1}").Value;
                sharedSettings[key] = str;
            }
        }
    }

    /// <summary>
    /// Copies every shared pair into the entry, replacing any key it already holds. A shared key
    /// equal to PropertyNames.Name would replace the entry's name value, while the outer dictionary
    /// key stays the name attribute.
    /// </summary>
    private void ApplySharedSettings(Dictionary<string, string> settings)
    {
        foreach (string key in sharedSettings.Keys)
            settings[key] = sharedSettings[key];
    }

    private void ApplyCommandSettings(Dictionary<string, string> settings)
    {
        foreach (string key in sharedSettings.Keys)
            settings[key] = sharedSettings[key];
    }

    /// <summary>
    /// Reads Placeable entries from a file path, or from raw XML text when isFilePath is false.
    /// Never throws. Any failure is logged, and whatever was built before it is returned, which is
    /// an empty dictionary if the failure comes before the first entry.
    /// </summary>
    public Dictionary<string, Dictionary<string, string>> ReadPlaceableSettings(string source, bool isFilePath = true)
    {
        Dictionary<string, Dictionary<string, string>> dictionary = new Dictionary<string, Dictionary<string, string>>();
        try
        {
            string text;
            // With isFilePath false the source itself is the XML. The same string goes into the
            // log message on failure, so a whole document can end up in the log.
            if (isFilePath)
                text = File.ReadAllText(source);
            else
                text = source;
            XElement xelement = XElement.Parse(text);
            // Must run before the loop, because ApplySharedSettings reads the field this fills.
            LoadSharedSettings(xelement);
            foreach (XElement element in xelement.Elements((XName) PlaceableElement))
            {
                string key = element.Attribute((XName) PropertyNames.Name).Value;
                // The name goes in first so that shared and per-entry settings can both override
                // it under the same key.
                Dictionary<string, string> settings = new Dictionary<string, string>()
                {
                    {
                        PropertyNames.Name,
                        key
                    }
                };
                // Precedence is name, then shared settings, then the entry's own Setting elements.
                // For example, shared Colour=Red with an entry Colour=Blue gives Blue, and an
                // entry with no Colour gives Red.
                ApplySharedSettings(settings);
                // A missing Key or Value attribute makes .Value throw on null. That ends the whole
                // read, so later entries are dropped and earlier ones are kept.
                foreach (XElement element1 in element.Elements((XName) SettingElement))
                {
                    string index = element1.Attribute((XName) KeyAttribute).Value;
                    string str = element1.Attribute((XName) ValueAttribute).Value;
                    // A repeated Key within one entry keeps the last value.
                    settings[index] = str;
                }
                // Two entries with the same name leave only the later one, and nothing is logged.
                dictionary[key] = settings;
            }
        }
        catch (Exception ex)
        {
            DebugLogger.LogErrorFormattedBlock(string.Format("There was an error reading the following definition file: {0}\nException: {1}", (object) source, (object) ex.Message));
        }
        // Returned both on success and after a caught error. Callers cannot tell an empty file
        // from a failed read.
        return dictionary;
    }

    /// <summary>
    /// Same shape as ReadPlaceableSettings: shared settings from LoadCommonSharedSettings, then
    /// per-entry pairs that override them. Errors are logged, and the partial result is returned.
    /// </summary>
    public Dictionary<string, Dictionary<string, string>> ReadCommandSections(string source, bool isFilePath = true)
    {
        Dictionary<string, Dictionary<string, string>> dictionary = new Dictionary<string, Dictionary<string, string>>();
        try
        {
            string text;
            if (isFilePath)
                text = File.ReadAllText(source);
            else
                text = source;
            XElement xelement = XElement.Parse(text);
            LoadCommonSharedSettings(xelement);
            foreach (XElement element in xelement.Elements((XName) "cmd.exe"))
            {
                string key = element.Attribute((XName) PropertyNames.Name).Value;
                Dictionary<string, string> settings = new Dictionary<string, string>()
                {
                    {
                        PropertyNames.Name,
                        key
                    }
                };
                ApplyCommandSettings(settings);
                foreach (XElement element1 in element.Elements((XName) "targets"))
                {
                    string index = element1.Attribute((XName) "\"").Value;
                    string str = element1.Attribute((XName) "Materials/Sprites-Alpha-Mask-WorldCoords not found!").Value;
                    settings[index] = str;
                }
                dictionary[key] = settings;
            }
        }
        catch (Exception ex)
        {
            DebugLogger.LogErrorFormattedBlock(string.Format("Cursors/Mac/ArrowPlus", (object) source, (object) ex.Message));
        }
        return dictionary;
    }

    /// <summary>
    /// Same shape, with shared settings from LoadPlaceableTypeSharedSettings.
    /// </summary>
    public Dictionary<string, Dictionary<string, string>> ReadPlaceableTypeSections(string source, bool isFilePath = true)
    {
        Dictionary<string, Dictionary<string, string>> dictionary = new Dictionary<string, Dictionary<string, string>>();
        try
        {
            string text;
            if (isFilePath)
                text = File.ReadAllText(source);
            else
                text = source;
            XElement xelement = XElement.Parse(text);
            LoadPlaceableTypeSharedSettings(xelement);
            foreach (XElement element in xelement.Elements((XName) "[LINEBREAK]"))
            {
                string key = element.Attribute((XName) PropertyNames.Name).Value;
                Dictionary<string, string> settings = new Dictionary<string, string>()
                {
                    {
                        PropertyNames.Name,
                        key
                    }
                };
                ApplyPlaceableTypeSettings(settings);
                foreach (XElement element1 in element.Elements((XName) "{0} is not a supported PlaceableType. Only Single, Line and Rectangle are allowed."))
                {
                    string index = element1.Attribute((XName) "[Snap Position]").Value;
                    string str = element1.Attribute((XName) "_Enabled").Value;
                    settings[index] = str;
                }
                dictionary[key] = settings;
            }
        }
        catch (Exception ex)
        {
            DebugLogger.LogErrorFormattedBlock(string.Format("Text", (object) source, (object) ex.Message));
        }
        return dictionary;
    }

    /// <summary>
    /// Throws instead of logging when the file is absent, because the Read method would otherwise
    /// only log and return an empty result. Other read errors are still only logged.
    /// </summary>
    public Dictionary<string, Dictionary<string, string>> LoadPlaceableSettingsFile(string filePath)
    {
        if (!File.Exists(filePath))
            throw new IOException(string.Format("The file {0} does not exist", (object) filePath));
        return ReadPlaceableSettings(filePath);
    }

    /// <summary>
    /// Same shape, with shared settings from LoadCommonSharedSettings. Every Apply method copies
    /// the same field, so the one called here makes no difference to the result.
    /// </summary>
    public Dictionary<string, Dictionary<string, string>> ReadToggleSections(string source, bool isFilePath = true)
    {
        Dictionary<string, Dictionary<string, string>> dictionary = new Dictionary<string, Dictionary<string, string>>();
        try
        {
            string text;
            if (isFilePath)
                text = File.ReadAllText(source);
            else
                text = source;
            XElement xelement = XElement.Parse(text);
            LoadCommonSharedSettings(xelement);
            foreach (XElement element in xelement.Elements((XName) "TogglesTo"))
            {
                string key = element.Attribute((XName) PropertyNames.Name).Value;
                Dictionary<string, string> settings = new Dictionary<string, string>()
                {
                    {
                        PropertyNames.Name,
                        key
                    }
                };
                ApplyPlaceableTypeSettings(settings);
                foreach (XElement element1 in element.Elements((XName) "password"))
                {
                    string index = element1.Attribute((XName) "Couldn't get latest version").Value;
                    string str = element1.Attribute((XName) "TMP Fonts/Yahfie-Light").Value;
                    settings[index] = str;
                }
                dictionary[key] = settings;
            }
        }
        catch (Exception ex)
        {
            DebugLogger.LogErrorFormattedBlock(string.Format("There was an error while testing the Custom Save Path ({0}):\n{1}", (object) source, (object) ex.Message));
        }
        return dictionary;
    }

    private void LoadTargetsSharedSettings(XElement root)
    {
        sharedSettings = new Dictionary<string, string>();
        if (root.Element((XName) "X2") != null)
        {
            foreach (XElement element in root.Element((XName) "DrawingOffsetX").Elements((XName) "Edge"))
            {
                string key = element.Attribute((XName) "SnapType").Value;
                string str = element.Attribute((XName) "ShowPlaceableDebugInfo").Value;
                sharedSettings[key] = str;
            }
        }
    }

    /// <summary>
    /// Same existence check as LoadPlaceableSettingsFile, then reads toggle sections.
    /// </summary>
    public Dictionary<string, Dictionary<string, string>> LoadToggleFile(string filePath)
    {
        if (!File.Exists(filePath))
            throw new IOException(string.Format("Handling asynchronous UnityWebRequest on: ", (object) filePath));
        return ReadToggleSections(filePath);
    }

    private void ApplyJointOffsetSettings(Dictionary<string, string> settings)
    {
        foreach (string key in sharedSettings.Keys)
            settings[key] = sharedSettings[key];
    }

    private void ApplyCommandLineSettings(Dictionary<string, string> settings)
    {
        foreach (string key in sharedSettings.Keys)
            settings[key] = sharedSettings[key];
    }

    public DefinitionReader()
    {
    }

    /// <summary>
    /// Same shape, using the Setting-based shared settings of LoadSharedSettings.
    /// </summary>
    public Dictionary<string, Dictionary<string, string>> ReadExceptionSections(string source, bool isFilePath = true)
    {
        Dictionary<string, Dictionary<string, string>> dictionary = new Dictionary<string, Dictionary<string, string>>();
        try
        {
            string text;
            if (isFilePath)
                text = File.ReadAllText(source);
            else
                text = source;
            XElement xelement = XElement.Parse(text);
            LoadSharedSettings(xelement);
            foreach (XElement element in xelement.Elements((XName) "¤ EXCEPTION ({0}):\n{1}\n\nInner Exception: {2}\n\nStackTrace: {3}\n\n"))
            {
                string key = element.Attribute((XName) PropertyNames.Name).Value;
                Dictionary<string, string> settings = new Dictionary<string, string>()
                {
                    {
                        PropertyNames.Name,
                        key
                    }
                };
                ApplySharedSettings(settings);
                foreach (XElement element1 in element.Elements((XName) "SnapType"))
                {
                    string index = element1.Attribute((XName) "Building tree: {0}.").Value;
                    string str = element1.Attribute((XName) "token").Value;
                    settings[index] = str;
                }
                dictionary[key] = settings;
            }
        }
        catch (Exception ex)
        {
            DebugLogger.LogErrorFormattedBlock(string.Format("{0} is not a supported PlaceableType. Only Single, Line and Rectangle are allowed.", (object) source, (object) ex.Message));
        }
        return dictionary;
    }

    /// <summary>
    /// Same shape, with shared settings from LoadCommonSharedSettings.
    /// </summary>
    public Dictionary<string, Dictionary<string, string>> ReadCommandLineSections(string source, bool isFilePath = true)
    {
        Dictionary<string, Dictionary<string, string>> dictionary = new Dictionary<string, Dictionary<string, string>>();
        try
        {
            string text;
            if (isFilePath)
                text = File.ReadAllText(source);
            else
                text = source;
            XElement xelement = XElement.Parse(text);
            LoadCommonSharedSettings(xelement);
            foreach (XElement element in xelement.Elements((XName) "-c \""))
            {
                string key = element.Attribute((XName) PropertyNames.Name).Value;
                Dictionary<string, string> settings = new Dictionary<string, string>()
                {
                    {
                        PropertyNames.Name,
                        key
                    }
                };
                ApplyCommandLineSettings(settings);
                foreach (XElement element1 in element.Elements((XName) "TMP Fonts/GreatVibes-Regular"))
                {
                    string index = element1.Attribute((XName) "password").Value;
                    string str = element1.Attribute((XName) "[REDACTED]").Value;
                    settings[index] = str;
                }
                dictionary[key] = settings;
            }
        }
        catch (Exception ex)
        {
            DebugLogger.LogErrorFormattedBlock(string.Format("TMP Fonts/CalligraphyDragonRunes-Medi", (object) source, (object) ex.Message));
        }
        return dictionary;
    }

    private void ApplyPlaceableTypeSettings(Dictionary<string, string> settings)
    {
        foreach (string key in sharedSettings.Keys)
            settings[key] = sharedSettings[key];
    }

    /// <summary>
    /// Same shape, with shared settings from LoadTargetsSharedSettings.
    /// </summary>
    public Dictionary<string, Dictionary<string, string>> ReadTargetsSections(string source, bool isFilePath = true)
    {
        Dictionary<string, Dictionary<string, string>> dictionary = new Dictionary<string, Dictionary<string, string>>();
        try
        {
            string text;
            if (isFilePath)
                text = File.ReadAllText(source);
            else
                text = source;
            XElement xelement = XElement.Parse(text);
            LoadTargetsSharedSettings(xelement);
            foreach (XElement element in xelement.Elements((XName) "The argument \"targets\" must contain at least one Placeable"))
            {
                string key = element.Attribute((XName) PropertyNames.Name).Value;
                Dictionary<string, string> settings = new Dictionary<string, string>()
                {
                    {
                        PropertyNames.Name,
                        key
                    }
                };
                ApplySharedSettings(settings);
                foreach (XElement element1 in element.Elements((XName) "Alpha Masked/Unlit Alpha Masked - World Coords"))
                {
                    string index = element1.Attribute((XName) "_AlphaTex_ST").Value;
                    string str = element1.Attribute((XName) "ShellHelper got the following errors: ").Value;
                    settings[index] = str;
                }
                dictionary[key] = settings;
            }
        }
        catch (Exception ex)
        {
            DebugLogger.LogErrorFormattedBlock(string.Format("_UseAlphaChannel", (object) source, (object) ex.Message));
        }
        return dictionary;
    }

    /// <summary>
    /// Throws IOException for a missing file. Otherwise parse errors are logged and the result can
    /// be empty.
    /// </summary>
    public Dictionary<string, Dictionary<string, string>> LoadPlaceableTypeFile(string filePath)
    {
        if (!File.Exists(filePath))
            throw new IOException(string.Format("JointTopHeavyT", (object) filePath));
        return ReadPlaceableTypeSections(filePath, true);
    }

    /// <summary>
    /// Behaves the same as LoadPlaceableTypeFile.
    /// </summary>
    public Dictionary<string, Dictionary<string, string>> LoadPlaceableTypeSource(string filePath)
    {
        if (!File.Exists(filePath))
            throw new IOException(string.Format("TMP Fonts/Feltpen", (object) filePath));
        return ReadPlaceableTypeSections(filePath, true);
    }

    /// <summary>
    /// Existence check, then ReadCommandLineSections. Missing files throw, and other errors are
    /// only logged.
    /// </summary>
    public Dictionary<string, Dictionary<string, string>> LoadCommandLineFile(string filePath)
    {
        if (!File.Exists(filePath))
            throw new IOException(string.Format("[0-9]+", (object) filePath));
        return ReadCommandLineSections(filePath, true);
    }

    /// <summary>
    /// Existence check, then ReadCommandSections with the file-path default.
    /// </summary>
    public Dictionary<string, Dictionary<string, string>> LoadCommandFile(string filePath)
    {
        if (!File.Exists(filePath))
            throw new IOException(string.Format("PlacementType", (object) filePath));
        return ReadCommandSections(filePath);
    }

    private void LoadJointOffsetSharedSettings(XElement root)
    {
        sharedSettings = new Dictionary<string, string>();
        if (root.Element((XName) "DungeonBuilder/") != null)
        {
            foreach (XElement element in root.Element((XName) "as:\n").Elements((XName) "Active"))
            {
                string key = element.Attribute((XName) ", ").Value;
                string str = element.Attribute((XName) "HSVA: ({0:F3}, {1:F3}, {2:F3}, {3:F3})").Value;
                sharedSettings[key] = str;
            }
        }
    }

    /// <summary>
    /// Resets the shared settings even when the document has no SharedSettings block, so values
    /// from an earlier read never carry over.
    /// </summary>
    private void LoadSharedSettings(XElement root)
    {
        sharedSettings = new Dictionary<string, string>();
        // The block is optional. Without it every entry gets only its name and its own settings.
        if (root.Element((XName) SharedSettingsElement) != null)
        {
            foreach (XElement element in root.Element((XName) SharedSettingsElement).Elements((XName) SettingElement))
            {
                // A Setting missing Key or Value throws here. That is caught by the calling Read
                // method before any entry is built, so the result is empty.
                string key = element.Attribute((XName) KeyAttribute).Value;
                string str = element.Attribute((XName) ValueAttribute).Value;
                // A repeated shared Key keeps the last value.
                sharedSettings[key] = str;
            }
        }
    }

    /// <summary>
    /// Same shape, with shared settings from LoadJointOffsetSharedSettings.
    /// </summary>
    public Dictionary<string, Dictionary<string, string>> ReadJointOffsetSettings(string source, bool isFilePath = true)
    {
        Dictionary<string, Dictionary<string, string>> dictionary = new Dictionary<string, Dictionary<string, string>>();
        try
        {
            string text;
            if (isFilePath)
                text = File.ReadAllText(source);
            else
                text = source;
            XElement xelement = XElement.Parse(text);
            LoadJointOffsetSharedSettings(xelement);
            foreach (XElement element in xelement.Elements((XName) "JointColliderOffsetY"))
            {
                string key = element.Attribute((XName) PropertyNames.Name).Value;
                Dictionary<string, string> settings = new Dictionary<string, string>()
                {
                    {
                        PropertyNames.Name,
                        key
                    }
                };
                ApplyJointOffsetSettings(settings);
                foreach (XElement element1 in element.Elements((XName) "X2"))
                {
                    string index = element1.Attribute((XName) SharedSettingsElement).Value;
                    string str = element1.Attribute((XName) ".xml").Value;
                    settings[index] = str;
                }
                dictionary[key] = settings;
            }
        }
        catch (Exception ex)
        {
            DebugLogger.LogErrorFormattedBlock(string.Format("{0} is not a supported PlaceableType. Only Single, Line and Rectangle are allowed.", (object) source, (object) ex.Message));
        }
        return dictionary;
    }

    /// <summary>
    /// Resets the shared settings before reading, like the other Load...SharedSettings methods. It
    /// is used by the command, toggle and command-line reads.
    /// </summary>
    private void LoadCommonSharedSettings(XElement root)
    {
        sharedSettings = new Dictionary<string, string>();
        if (root.Element((XName) " and AuthenticationToken is missing") != null)
        {
            foreach (XElement element in root.Element((XName) "Building tree: {0}.").Elements((XName) "Version: {0}"))
            {
                string key = element.Attribute((XName) "Unknown ToolsSubMenu").Value;
                string str = element.Attribute((XName) "{0}: {1}\n").Value;
                sharedSettings[key] = str;
            }
        }
    }
}
