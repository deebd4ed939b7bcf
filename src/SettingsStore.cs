/*
 * Keeps string settings from two "key: value" text files, a user file and a system file, in
 * dictionaries keyed by lowercased names. The constructor loads both files, creating any that is
 * missing, and sets LoadFailed if anything throws. Reads look in the user settings before the
 * system settings, while writes change only the user dictionary and file.
 */
using System;
using System.Collections.Generic;
using System.IO;

public class SettingsStore
{
    /// <summary>
    /// Rewrites the whole user file from every user entry, so the system file is never written. A
    /// null value is saved as "key: " and is skipped on the next load.
    /// </summary>
    public void SaveUserSetting(string settingName, object value) { string valueText = value != null ? value.ToString() : null; userSettings[settingName.ToLowerInvariant()] = valueText; string fileContent = string.Empty; foreach (string key in userSettings.Keys) { fileContent = fileContent + $"{key}: {userSettings[key]}\n"; } File.WriteAllText(userConfigPath, fileContent); }
    /// <summary>
    /// User values shadow system values for the same lowercased name. Values of "username" and
    /// "password" are logged as "[REDACTED]", and null is returned when neither dictionary has the
    /// key.
    /// </summary>
    public string FetchSettingValue(string settingName) { string valueText = null; string key = settingName.ToLowerInvariant(); if (userSettings.ContainsKey(key)) { valueText = userSettings[key]; string loggedUserValue = key != "username" && key != "password" ? valueText : "[REDACTED]"; DebugLogger.LogInfoFormattedBlock(string.Format("Read setting \"{0}\" from user config. Value was \"{1}\".", settingName, loggedUserValue)); } else if (systemSettings.ContainsKey(key)) { valueText = systemSettings[key]; string loggedSystemValue = key != "username" && key != "password" ? valueText : "[REDACTED]"; DebugLogger.LogInfoFormattedBlock(string.Format("Read setting \"{0}\" from system config. Value was \"{1}\".", settingName, loggedSystemValue)); } else { DebugLogger.LogInfoFormattedBlock(string.Format("Tried to read setting \"{0}\" from config, but the setting wasn't present.", settingName)); } return valueText; }
    private string userConfigPath = $"{StoragePaths.CurrentWorkingPath}/dungeonbuilder.cfg";
    private Dictionary<string, string> userSettings = new Dictionary<string, string>();
    private string systemConfigPath = $"{StoragePaths.CurrentWorkingPath}/dungeonbuilder_system.cfg";
    private Dictionary<string, string> systemSettings = new Dictionary<string, string>();
    public SettingsStore()
    {
        try
        {
            if (File.Exists(userConfigPath))
            {
                userConfigText = File.ReadAllText(userConfigPath);
                // The key is the text before the first colon, lowercased, and the value starts two
                // characters after it. For example, "Volume: 80" gives "volume" → "80". Entries
                // with an empty key or value are dropped, and later duplicates overwrite earlier
                // ones.
                string[] userLines = userConfigText.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries); foreach (string userLine in userLines) { if (userLine.Contains(":")) { string key = userLine.Substring(0, userLine.IndexOf(':')).ToLowerInvariant(); string userValue = userLine.Substring(userLine.IndexOf(':') + 2).Trim(); if (!string.IsNullOrEmpty(userValue) && !string.IsNullOrEmpty(key)) { userSettings[key] = userValue; } } }
            }
            else
            {
                File.Create(userConfigPath).Dispose();
            }
            if (File.Exists(systemConfigPath))
            {
                systemConfigText = File.ReadAllText(systemConfigPath);
                string[] systemLines = systemConfigText.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries); foreach (string systemLine in systemLines) { if (systemLine.Contains(":")) { string key = systemLine.Substring(0, systemLine.IndexOf(':')).ToLowerInvariant(); string systemValue = systemLine.Substring(systemLine.IndexOf(':') + 2).Trim(); if (!string.IsNullOrEmpty(systemValue) && !string.IsNullOrEmpty(key)) { systemSettings[key] = systemValue; } } }
            }
            else
            {
                File.Create(systemConfigPath).Dispose();
                DebugLogger.LogErrorFormattedBlock($"Couldn't find \"{systemConfigPath}\". The file was created, but this isn't good.");
            }
        }
        catch
        {
            // Any exception ends loading, so entries parsed before it stay in the dictionaries.
            LoadFailed = true;
        }
    }

    private string userConfigText;
    private string systemConfigText;
    public bool LoadFailed;
}
