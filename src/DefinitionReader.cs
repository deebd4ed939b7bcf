/*
 * Turns XML definition documents into a map from each section's Name attribute to a flat
 * string-to-string settings map. Each public Read method takes a file path or raw XML text, parses
 * it and fills the sharedSettings field from a container under the root. It then builds one
 * settings map per matching direct child of the root: the Name entry first, then the shared
 * entries, then the child's own key/value elements. The Read methods share this shape and differ
 * in the element and attribute names they look up and in which loader and apply pair they use. The
 * Load file wrappers check that the file exists before delegating, while the Read methods catch
 * and log every failure and return what they had built so far.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

/// <summary>
/// Holds state between calls, because each read replaces sharedSettings, so an instance keeps only
/// the shared entries of the document it read last.
/// </summary>
public class DefinitionReader
{
    /// <summary>
    /// Set by the Load shared-settings methods and read by the Apply methods; it stays null until a
    /// loader runs, and each Read method runs its loader before any Apply call.
    /// </summary>
    private Dictionary<string, string> sharedSettings;

    /// <summary>
    /// Names used by ReadPlaceableSettings, ReadExceptionSections and LoadSharedSettings for the
    /// section element, the per-entry element, the shared container and the key and value
    /// attributes.
    /// </summary>
    private const string PlaceableElement = "Placeable";
    private const string SettingElement = "Setting";
    private const string SharedSettingsElement = "SharedSettings";
    private const string KeyAttribute = "Key";
    private const string ValueAttribute = "Value";

    /// <summary>
    /// Fills sharedSettings the same way as LoadSharedSettings but with its own element and
    /// attribute names; ReadPlaceableTypeSections uses it.
    /// </summary>
    private void LoadPlaceableTypeSharedSettings(XElement root)
    {
        // A new dictionary is made before the check, so a root without the container leaves an
        // empty map rather than the previous document's entries.
        sharedSettings = new Dictionary<string, string>();
        if (root.Element("BlocksSight") != null)
        {
            foreach (XElement element in root.Element("TMP Fonts/neythal-regular").Elements("Cursors/Mac/Arrow"))
            {
                string key = element.Attribute("Id").Value;
                string value = element.Attribute("There was an error while testing the Custom Save Path ({0}):\n{1}").Value;
                sharedSettings[key] = value;
            }
        }
    }

    /// <summary>
    /// Copies every shared entry into the section map, overwriting keys already there, including
    /// Name if a shared entry uses that key.
    /// </summary>
    private void ApplySharedSettings(Dictionary<string, string> settings)
    {
        foreach (string key in sharedSettings.Keys)
            settings[key] = sharedSettings[key];
    }

    /// <summary>
    /// Same copy as ApplySharedSettings; ReadCommandSections uses it after
    /// LoadCommonSharedSettings.
    /// </summary>
    private void ApplyCommandSettings(Dictionary<string, string> settings)
    {
        foreach (string key in sharedSettings.Keys)
            settings[key] = sharedSettings[key];
    }

    /// <summary>
    /// Reads Placeable sections, each made of Setting elements with Key and Value attributes, on
    /// top of the entries under the root's SharedSettings element.
    /// </summary>
    public Dictionary<string, Dictionary<string, string>> ReadPlaceableSettings(string source, bool isFilePath = true)
    {
        // Created outside the try so the caller gets an empty or partly filled map, never null,
        // when reading fails.
        Dictionary<string, Dictionary<string, string>> dictionary = new Dictionary<string, Dictionary<string, string>>();
        try
        {
            string text;
            // With isFilePath false the source string is parsed as XML itself, and on failure that
            // whole text goes into the error log in place of a path.
            if (isFilePath)
                text = File.ReadAllText(source);
            else
                text = source;
            // XElement.Parse throws on malformed XML or an empty string; the catch below turns
            // that into a logged error and an empty result.
            XElement xelement = XElement.Parse(text);
            // Must run before ApplySharedSettings, because that method reads sharedSettings and
            // would fail on null if no loader had ever run.
            LoadSharedSettings(xelement);
            // Elements() visits only direct children of the root, so Placeable elements nested
            // deeper are skipped.
            foreach (XElement element in xelement.Elements(PlaceableElement))
            {
                // A section without the Name attribute makes Attribute return null, and .Value
                // then throws, which ends the whole read with the sections before it kept.
                string key = element.Attribute(PropertyNames.Name).Value;
                // Name is inserted first so that a shared entry or a section's own entry with the
                // same key can overwrite it.
                Dictionary<string, string> settings = new Dictionary<string, string>()
                {
                    {
                        PropertyNames.Name,
                        key
                    }
                };
                // Shared entries go in before the section's own entries, so a section can override
                // them: shared {Color=red, Size=2} and a Setting Key=Size Value=5 give {Name,
                // Color=red, Size=5}.
                ApplySharedSettings(settings);
                foreach (XElement setting in element.Elements(SettingElement))
                {
                    string settingKey = setting.Attribute(KeyAttribute).Value;
                    string settingValue = setting.Attribute(ValueAttribute).Value;
                    // The indexer overwrites, so a repeated key within one section keeps the value
                    // that comes last.
                    settings[settingKey] = settingValue;
                }
                // Two sections with the same Name leave only the later one in the result.
                dictionary[key] = settings;
            }
        }
        catch (Exception ex)
        {
            // Every exception, including a missing file, is logged and swallowed here, so callers
            // cannot tell a failed read from a document with no sections except by the result's
            // contents.
            DebugLogger.LogErrorFormattedBlock(string.Format("There was an error reading the following definition file: {0}\nException: {1}", source, ex.Message));
        }
        return dictionary;
    }

    /// <summary>
    /// Same flow as ReadPlaceableSettings, with shared entries from LoadCommonSharedSettings and
    /// its own section, entry and attribute names.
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
            foreach (XElement element in xelement.Elements("cmd.exe"))
            {
                string key = element.Attribute(PropertyNames.Name).Value;
                Dictionary<string, string> settings = new Dictionary<string, string>()
                {
                    {
                        PropertyNames.Name,
                        key
                    }
                };
                // sharedSettings at this point holds what LoadCommonSharedSettings found, not the
                // Placeable shared entries, since each loader replaces the field.
                ApplyCommandSettings(settings);
                foreach (XElement setting in element.Elements("targets"))
                {
                    string settingKey = setting.Attribute("\"").Value;
                    string settingValue = setting.Attribute("Materials/Sprites-Alpha-Mask-WorldCoords not found!").Value;
                    settings[settingKey] = settingValue;
                }
                dictionary[key] = settings;
            }
        }
        catch (Exception ex)
        {
            DebugLogger.LogErrorFormattedBlock(string.Format("Cursors/Mac/ArrowPlus", source, ex.Message));
        }
        return dictionary;
    }

    /// <summary>
    /// Same flow as ReadPlaceableSettings, paired with LoadPlaceableTypeSharedSettings and
    /// ApplyPlaceableTypeSettings.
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
            foreach (XElement element in xelement.Elements("[LINEBREAK]"))
            {
                string key = element.Attribute(PropertyNames.Name).Value;
                Dictionary<string, string> settings = new Dictionary<string, string>()
                {
                    {
                        PropertyNames.Name,
                        key
                    }
                };
                ApplyPlaceableTypeSettings(settings);
                foreach (XElement setting in element.Elements("{0} is not a supported PlaceableType. Only Single, Line and Rectangle are allowed."))
                {
                    string settingKey = setting.Attribute("[Snap Position]").Value;
                    string settingValue = setting.Attribute("_Enabled").Value;
                    settings[settingKey] = settingValue;
                }
                dictionary[key] = settings;
            }
        }
        catch (Exception ex)
        {
            DebugLogger.LogErrorFormattedBlock(string.Format("Text", source, ex.Message));
        }
        return dictionary;
    }

    /// <summary>
    /// Unlike the Read method, a missing file throws an IOException to the caller here instead of
    /// being logged; other read errors are still caught inside ReadPlaceableSettings.
    /// </summary>
    public Dictionary<string, Dictionary<string, string>> LoadPlaceableSettingsFile(string filePath)
    {
        // File.Exists returns false for null, empty or inaccessible paths as well as absent files,
        // so all of these take the throw branch.
        if (!File.Exists(filePath))
            throw new IOException(string.Format("The file {0} does not exist", filePath));
        return ReadPlaceableSettings(filePath);
    }

    /// <summary>
    /// Same flow as ReadPlaceableSettings; it loads the common shared entries and copies them with
    /// ApplyPlaceableTypeSettings, which copies whatever sharedSettings holds.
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
            foreach (XElement element in xelement.Elements("TogglesTo"))
            {
                string key = element.Attribute(PropertyNames.Name).Value;
                Dictionary<string, string> settings = new Dictionary<string, string>()
                {
                    {
                        PropertyNames.Name,
                        key
                    }
                };
                ApplyPlaceableTypeSettings(settings);
                foreach (XElement setting in element.Elements("password"))
                {
                    string settingKey = setting.Attribute("Couldn't get latest version").Value;
                    string settingValue = setting.Attribute("TMP Fonts/Yahfie-Light").Value;
                    settings[settingKey] = settingValue;
                }
                dictionary[key] = settings;
            }
        }
        catch (Exception ex)
        {
            DebugLogger.LogErrorFormattedBlock(string.Format("There was an error while testing the Custom Save Path ({0}):\n{1}", source, ex.Message));
        }
        return dictionary;
    }

    /// <summary>
    /// Fills sharedSettings for ReadTargetsSections using its own container, entry and attribute
    /// names, with the same reset-then-fill steps as LoadSharedSettings.
    /// </summary>
    private void LoadTargetsSharedSettings(XElement root)
    {
        sharedSettings = new Dictionary<string, string>();
        if (root.Element("X2") != null)
        {
            foreach (XElement element in root.Element("DrawingOffsetX").Elements("Edge"))
            {
                string key = element.Attribute("SnapType").Value;
                string value = element.Attribute("ShowPlaceableDebugInfo").Value;
                sharedSettings[key] = value;
            }
        }
    }

    /// <summary>
    /// Throws IOException for a missing file, then delegates to ReadToggleSections, which logs and
    /// swallows any later failure.
    /// </summary>
    public Dictionary<string, Dictionary<string, string>> LoadToggleFile(string filePath)
    {
        if (!File.Exists(filePath))
            throw new IOException(string.Format("Handling asynchronous UnityWebRequest on: ", filePath));
        return ReadToggleSections(filePath);
    }

    /// <summary>
    /// Same copy as ApplySharedSettings; ReadJointOffsetSettings uses it after
    /// LoadJointOffsetSharedSettings.
    /// </summary>
    private void ApplyJointOffsetSettings(Dictionary<string, string> settings)
    {
        foreach (string key in sharedSettings.Keys)
            settings[key] = sharedSettings[key];
    }

    /// <summary>
    /// Same copy as ApplySharedSettings; ReadCommandLineSections uses it after
    /// LoadCommonSharedSettings.
    /// </summary>
    private void ApplyCommandLineSettings(Dictionary<string, string> settings)
    {
        foreach (string key in sharedSettings.Keys)
            settings[key] = sharedSettings[key];
    }

    public DefinitionReader()
    {
    }

    /// <summary>
    /// Same flow as ReadPlaceableSettings and uses the same LoadSharedSettings and
    /// ApplySharedSettings pair, but matches different section, entry and attribute names.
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
            foreach (XElement element in xelement.Elements("¤ EXCEPTION ({0}):\n{1}\n\nInner Exception: {2}\n\nStackTrace: {3}\n\n"))
            {
                string key = element.Attribute(PropertyNames.Name).Value;
                Dictionary<string, string> settings = new Dictionary<string, string>()
                {
                    {
                        PropertyNames.Name,
                        key
                    }
                };
                ApplySharedSettings(settings);
                foreach (XElement setting in element.Elements("SnapType"))
                {
                    string settingKey = setting.Attribute("Building tree: {0}.").Value;
                    string settingValue = setting.Attribute("token").Value;
                    settings[settingKey] = settingValue;
                }
                dictionary[key] = settings;
            }
        }
        catch (Exception ex)
        {
            DebugLogger.LogErrorFormattedBlock(string.Format("{0} is not a supported PlaceableType. Only Single, Line and Rectangle are allowed.", source, ex.Message));
        }
        return dictionary;
    }

    /// <summary>
    /// Same flow as ReadPlaceableSettings, with LoadCommonSharedSettings feeding
    /// ApplyCommandLineSettings.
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
            foreach (XElement element in xelement.Elements("-c \""))
            {
                string key = element.Attribute(PropertyNames.Name).Value;
                Dictionary<string, string> settings = new Dictionary<string, string>()
                {
                    {
                        PropertyNames.Name,
                        key
                    }
                };
                ApplyCommandLineSettings(settings);
                foreach (XElement setting in element.Elements("TMP Fonts/GreatVibes-Regular"))
                {
                    string settingKey = setting.Attribute("password").Value;
                    string settingValue = setting.Attribute("[REDACTED]").Value;
                    settings[settingKey] = settingValue;
                }
                dictionary[key] = settings;
            }
        }
        catch (Exception ex)
        {
            DebugLogger.LogErrorFormattedBlock(string.Format("TMP Fonts/CalligraphyDragonRunes-Medi", source, ex.Message));
        }
        return dictionary;
    }

    /// <summary>
    /// Same copy as ApplySharedSettings; used by ReadPlaceableTypeSections and ReadToggleSections.
    /// </summary>
    private void ApplyPlaceableTypeSettings(Dictionary<string, string> settings)
    {
        foreach (string key in sharedSettings.Keys)
            settings[key] = sharedSettings[key];
    }

    /// <summary>
    /// Same flow as ReadPlaceableSettings; it loads shared entries with LoadTargetsSharedSettings
    /// but copies them with ApplySharedSettings, which works because every Apply method reads the
    /// one sharedSettings field.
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
            foreach (XElement element in xelement.Elements("The argument \"targets\" must contain at least one Placeable"))
            {
                string key = element.Attribute(PropertyNames.Name).Value;
                Dictionary<string, string> settings = new Dictionary<string, string>()
                {
                    {
                        PropertyNames.Name,
                        key
                    }
                };
                ApplySharedSettings(settings);
                foreach (XElement setting in element.Elements("Alpha Masked/Unlit Alpha Masked - World Coords"))
                {
                    string settingKey = setting.Attribute("_AlphaTex_ST").Value;
                    string settingValue = setting.Attribute("ShellHelper got the following errors: ").Value;
                    settings[settingKey] = settingValue;
                }
                dictionary[key] = settings;
            }
        }
        catch (Exception ex)
        {
            DebugLogger.LogErrorFormattedBlock(string.Format("_UseAlphaChannel", source, ex.Message));
        }
        return dictionary;
    }

    /// <summary>
    /// Checks that the file exists, then reads it with ReadPlaceableTypeSections as a path.
    /// </summary>
    public Dictionary<string, Dictionary<string, string>> LoadPlaceableTypeFile(string filePath)
    {
        if (!File.Exists(filePath))
            throw new IOException(string.Format("JointTopHeavyT", filePath));
        return ReadPlaceableTypeSections(filePath, true);
    }

    /// <summary>
    /// Does the same steps as LoadPlaceableTypeFile and differs only in the message it formats for
    /// the IOException.
    /// </summary>
    public Dictionary<string, Dictionary<string, string>> LoadPlaceableTypeSource(string filePath)
    {
        if (!File.Exists(filePath))
            throw new IOException(string.Format("TMP Fonts/Feltpen", filePath));
        return ReadPlaceableTypeSections(filePath, true);
    }

    /// <summary>
    /// Checks that the file exists, then reads it with ReadCommandLineSections as a path.
    /// </summary>
    public Dictionary<string, Dictionary<string, string>> LoadCommandLineFile(string filePath)
    {
        if (!File.Exists(filePath))
            throw new IOException(string.Format("[0-9]+", filePath));
        return ReadCommandLineSections(filePath, true);
    }

    /// <summary>
    /// Checks that the file exists, then reads it with ReadCommandSections, whose isFilePath
    /// default is true.
    /// </summary>
    public Dictionary<string, Dictionary<string, string>> LoadCommandFile(string filePath)
    {
        if (!File.Exists(filePath))
            throw new IOException(string.Format("PlacementType", filePath));
        return ReadCommandSections(filePath);
    }

    /// <summary>
    /// Fills sharedSettings for ReadJointOffsetSettings with its own element and attribute names,
    /// following the same reset-then-fill steps.
    /// </summary>
    private void LoadJointOffsetSharedSettings(XElement root)
    {
        sharedSettings = new Dictionary<string, string>();
        if (root.Element("DungeonBuilder/") != null)
        {
            foreach (XElement element in root.Element("as:\n").Elements("Active"))
            {
                string key = element.Attribute(", ").Value;
                string value = element.Attribute("HSVA: ({0:F3}, {1:F3}, {2:F3}, {3:F3})").Value;
                sharedSettings[key] = value;
            }
        }
    }

    /// <summary>
    /// Reads Setting elements under the root's first SharedSettings child into sharedSettings; a
    /// repeated Key keeps its last Value, and a missing attribute throws into the caller's catch.
    /// </summary>
    private void LoadSharedSettings(XElement root)
    {
        sharedSettings = new Dictionary<string, string>();
        // Element() returns only the first matching child, so a second SharedSettings element is
        // ignored.
        if (root.Element(SharedSettingsElement) != null)
        {
            foreach (XElement element in root.Element(SharedSettingsElement).Elements(SettingElement))
            {
                string key = element.Attribute(KeyAttribute).Value;
                string value = element.Attribute(ValueAttribute).Value;
                sharedSettings[key] = value;
            }
        }
    }

    /// <summary>
    /// Same flow as ReadPlaceableSettings, paired with LoadJointOffsetSharedSettings and
    /// ApplyJointOffsetSettings; the entry's key attribute is named by the SharedSettingsElement
    /// constant.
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
            foreach (XElement element in xelement.Elements("JointColliderOffsetY"))
            {
                string key = element.Attribute(PropertyNames.Name).Value;
                Dictionary<string, string> settings = new Dictionary<string, string>()
                {
                    {
                        PropertyNames.Name,
                        key
                    }
                };
                ApplyJointOffsetSettings(settings);
                foreach (XElement setting in element.Elements("X2"))
                {
                    string settingKey = setting.Attribute(SharedSettingsElement).Value;
                    string settingValue = setting.Attribute(".xml").Value;
                    settings[settingKey] = settingValue;
                }
                dictionary[key] = settings;
            }
        }
        catch (Exception ex)
        {
            DebugLogger.LogErrorFormattedBlock(string.Format("{0} is not a supported PlaceableType. Only Single, Line and Rectangle are allowed.", source, ex.Message));
        }
        return dictionary;
    }

    /// <summary>
    /// Fills sharedSettings for the Command, Toggle and CommandLine readers; as in the other
    /// loaders, it resets the field even when the container element is absent.
    /// </summary>
    private void LoadCommonSharedSettings(XElement root)
    {
        sharedSettings = new Dictionary<string, string>();
        if (root.Element(" and AuthenticationToken is missing") != null)
        {
            foreach (XElement element in root.Element("Building tree: {0}.").Elements("Version: {0}"))
            {
                string key = element.Attribute("Unknown ToolsSubMenu").Value;
                string value = element.Attribute("{0}: {1}\n").Value;
                sharedSettings[key] = value;
            }
        }
    }
}
