/*
 * Keeps the map save files in one folder and lists, writes and reads them. The folder is the
 * custom path from the map settings if a test file can be written there, and otherwise a default
 * folder that is created on construction. Saves caches the file list and rebuilds it whenever the
 * resolved folder differs from the one last scanned. Writing runs on a worker thread that a
 * coroutine polls; it then updates the cached list and SelectedSave and raises SaveListChanged.
 * Loading turns path placeholders back into the current working path before deserializing.
 */
using Model.Domain;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;

public class SaveManager
{
    public event EventHandler SaveListChanged;

    private readonly MapSettingsController _mapSettings;

    /// <summary>
    /// Cached list, newest first; it matches the folder only while _loadedDirectory equals
    /// SaveDirectory.
    /// </summary>
    private List<MapSaveInfo> _saves;

    private readonly string _defaultSaveDirectory;

    private const string InstallDirectoryPlaceholder = "[InstallDirectory]";

    private const string AutosaveName = "Autosave";

    /// <summary>
    /// The worker thread in StartSaveRoutine and LoadSave both use this one serializer instance.
    /// </summary>
    private readonly XmlSerializer _serializer = new XmlSerializer(typeof(MapSave));

    /// <summary>
    /// Save XML is read with DTDs forbidden and no resolver, so no external entities or documents
    /// are fetched.
    /// </summary>
    private static readonly XmlReaderSettings SafeReaderSettings = new XmlReaderSettings
    {
        DtdProcessing = DtdProcessing.Prohibit,
        XmlResolver = null
    };

    public MapSaveInfo SelectedSave;

    private string _loadedDirectory;

    public SaveManager(MapSettingsController mapSettings)
    {
        _mapSettings = mapSettings;
        // Listeners are only told to refresh; the Saves getter notices the new folder on its next
        // read and rescans.
        _mapSettings.SavePathChanged += OnSavePathChanged;
        _defaultSaveDirectory = $"{StoragePaths.DungeonBuilderDataPath}/My Maps";
        // The default folder is always there to fall back to when the custom one becomes unusable.
        if (!Directory.Exists(_defaultSaveDirectory))
        {
            Directory.CreateDirectory(_defaultSaveDirectory);
        }
    }

    /// <summary>
    /// Deletes the file if present, drops the entry from the cached list, clears the selection if
    /// it pointed at this entry, then notifies listeners.
    /// </summary>
    public void DeleteSaveInfo(MapSaveInfo saveInfo)
    {
        if (File.Exists(saveInfo.FilePath))
        {
            File.Delete(saveInfo.FilePath);
        }

        Saves.Remove(saveInfo);

        if (SelectedSave == saveInfo)
        {
            SelectedSave = null;
        }

        SaveListChanged?.Invoke(this, new EventArgs());
    }
    
    public void DeleteSaveEntry(MapSaveInfo saveInfo)
    {
        if (File.Exists(saveInfo.FilePath))
        {
            File.Delete(saveInfo.FilePath);
        }

        Saves.Remove(saveInfo);

        if (SelectedSave == saveInfo)
        {
            SelectedSave = null;
        }

        SaveListChanged?.Invoke(this, new EventArgs());
    }
    
    public void DeleteSaveItem(MapSaveInfo saveInfo)
    {
        if (File.Exists(saveInfo.FilePath))
        {
            File.Delete(saveInfo.FilePath);
        }

        Saves.Remove(saveInfo);

        if (SelectedSave == saveInfo)
        {
            SelectedSave = null;
        }

        SaveListChanged?.Invoke(this, new EventArgs());
    }

    public void ClearCurrentSave()
    {
        SelectedSave = null;
    }

    public void ClearAutosaveSelection()
    {
        SelectedSave = null;
    }

    public void DropCurrentSave()
    {
        SelectedSave = null;
    }

    public void ClearSelectedSave()
    {
        SelectedSave = null;
    }

    public void ForgetCurrentSave()
    {
        SelectedSave = null;
    }

    public void ResetCurrentSave()
    {
        SelectedSave = null;
    }

    public void ClearSaveSelection()
    {
        SelectedSave = null;
    }

    public List<MapSaveInfo> Saves
    {
        get
        {
            // Every read resolves SaveDirectory, which writes and deletes a probe file. If the
            // custom path stops being writable, the resolved folder changes to the default one and
            // the list is rebuilt from there.
            if (_loadedDirectory != SaveDirectory)
            {
                _saves = LoadSaves();
            }

            return _saves;
        }
    }
    
    private void OnSavePathChanged(object sender, EventArgs args)
    {
        SaveListChanged?.Invoke(this, new EventArgs());
    }
    
    /// <summary>
    /// Probes the custom path by creating the folder if needed and writing an empty test.txt. A
    /// null or empty path returns false without touching the disk. Any exception is logged and
    /// yields false, and the finally block removes the probe file in both outcomes.
    /// </summary>
    private bool IsCustomSavePathUsable()
    {
        bool usable = false;

        if (!string.IsNullOrEmpty(_mapSettings.SavePath))
        {
            string testFile = $"{_mapSettings.SavePath}/test.txt";

            try
            {
                if (!Directory.Exists(_mapSettings.SavePath))
                {
                    Directory.CreateDirectory(_mapSettings.SavePath);
                }

                if (File.Exists(testFile))
                {
                    File.Delete(testFile);
                }

                using (File.CreateText(testFile))
                {
                }
                
                usable = true;
            }
            catch (Exception e)
            {
                DebugLogger.LogWarningFormattedBlock(
                    $"There was an error while testing the Custom Save Path ({_mapSettings.SavePath}):\n{e.Message}");
            }
            finally
            {
                if (File.Exists(testFile))
                {
                    File.Delete(testFile);
                }
            }
        }

        return usable;
    }

    private List<MapSaveInfo> LoadSaves()
    {
        var saves = new List<MapSaveInfo>();

        // The extension check ignores case, so "Map.XML" is listed too.
        foreach (string file in Directory.GetFiles(SaveDirectory)
            .Where(path => path.ToLowerInvariant().EndsWith(".xml")))
        {
            string fileName = Path.GetFileName(file);
            // Removes the four-character extension, so "Castle.xml" becomes the save name
            // "Castle".
            string saveName = fileName.Substring(0, fileName.Length - 4);

            DateTime timeStamp = File.GetLastWriteTime(file);

            saves.Add(new MapSaveInfo(saveName, file, timeStamp));
        }

        // Recording the scanned folder stops the Saves getter from rescanning on every read.
        _loadedDirectory = SaveDirectory;
        return saves.OrderByDescending(save => save.TimeStamp).ToList();
    }

    public string SaveDirectory
    {
        get
        {
            if (!IsCustomSavePathUsable())
            {
                return _defaultSaveDirectory;
            }

            return _mapSettings.SavePath;
        }
    }

    /// <summary>
    /// A coroutine that the caller must iterate to completion. A null name becomes "Autosave", and
    /// the name is sanitized before the path is built, so listing and lookup use the safe name.
    /// </summary>
    public IEnumerator StartSaveRoutine(string saveName, List<Placeable> placeables,
        List<PlaceableGroup> placeableGroups, MapSettingContainer settings, bool setCurrent = true)
    {
        saveName ??= AutosaveName;
        saveName = FileNameSanitizer.MakeFileNameSafe(saveName);
        var save = new MapSave(placeables, placeableGroups, settings);
        string filePath = $"{SaveDirectory}/{saveName}.xml";
        string text = null;

        var writerThread = new Thread(() =>
        {
            using (var writer = new StringWriter())
            {
                _serializer.Serialize(writer, save);
                text = writer.ToString();
            }

            // Storing the placeholder instead of the absolute working path keeps saves valid if
            // the install folder moves; LoadSave reverses this.
            text = text.Replace(StoragePaths.CurrentWorkingPath, InstallDirectoryPlaceholder);
            File.WriteAllText(filePath, text);
        });
        
        writerThread.Start();

        // Yields once per step until the worker thread ends, so serializing and file I/O stay off
        // the caller's thread.
        while (writerThread.IsAlive)
        {
            yield return null;
        }

        // A save with the same sanitized name overwrote its file, so its old entry is replaced
        // rather than duplicated.
        var existing = Saves
            .FirstOrDefault(info => info.SaveName == saveName);

        if (existing != null)
        {
            Saves.Remove(existing);
        }

        var newSave = new MapSaveInfo(saveName, filePath, DateTime.Now);

        // Inserting at index 0 keeps the newest-first order that LoadSaves produces.
        Saves.Insert(0, newSave);

        if (setCurrent)
        {
            SelectedSave = newSave;
        }

        SaveListChanged?.Invoke(this, new EventArgs());
    }

    public Model.Domain.MapSave LoadSave(MapSaveInfo saveInfo)
    {
        MapSave save;
        // The order of the replacements matters. The first two only produce placeholders, and the
        // last one resolves them. For example, "<ImagePath>Custom/a.png" becomes
        // "<ImagePath>[InstallDirectory]/custom/a.png" and then the working path followed by
        // "/custom/a.png".
        using (StringReader reader = new StringReader(File.ReadAllText(saveInfo.FilePath)
                   .Replace("<ImagePath>Custom", $"<ImagePath>{InstallDirectoryPlaceholder}/custom")
                   .Replace("[UserDirectory]", InstallDirectoryPlaceholder)
                   .Replace(InstallDirectoryPlaceholder, StoragePaths.CurrentWorkingPath)))
        using (XmlReader xmlReader = XmlReader.Create(reader, SafeReaderSettings))
        {
            save = _serializer.Deserialize(xmlReader) as MapSave;
        }

        // Loading the autosave clears the selection, so only named saves are kept as the current
        // map.
        if (saveInfo.SaveName != AutosaveName)
        {
            SelectedSave = saveInfo;
        }
        else
        {
            ClearAutosaveSelection(); // This will force the game to not remember autosaves as last map.
        }

        return save;
    }
}
