/*
 * Keeps a username, password, authentication Guid and save time in memory, and persists them to a
 * line-based text file at a fixed path. LoadCachedInfo reads the file through the
 * TextFileTransformer, picks values by line position and fills the fields; SaveSessionInfo writes
 * the same layout back, stamped with the current local time. Both call MarkerFileChecker first,
 * then log and swallow any exception, so failures show up only in the log. HasCachedLogin and
 * IsRecentlySaved report on what the last load produced, while the delete methods and timestamp
 * setters act on the same path and field.
 */
using System;
using System.IO;

public class CredentialCache
{
    private readonly TextFileTransformer fileHandler;
    private readonly string localCachePath;
    private Guid? authenticationToken;
    private string username;
    private string password;
    private DateTime safeTimeStamp;
    private bool cacheNotEmpty;
    private bool readingCache;
    private MarkerFileChecker markerFileChecker;

    /// <summary>
    /// A null username or password argument is skipped, leaving that field null until it is set.
    /// </summary>
    public CredentialCache(string _localDataFilePath, string _username, string _password, TextFileTransformer _handler)
    {
        localCachePath = _localDataFilePath;
        fileHandler = _handler;
        markerFileChecker = new MarkerFileChecker();

        if (_username != null)
            Username = _username;
        if (_password != null)
            Password = _password;
    }

    public string Username
    {
        get
        {
            return username;
        }
        set
        {
            username = value;
        }
    }

    public string Password
    {
        get
        {
            return password;
        }
        set
        {
            password = value;
        }
    }

    public DateTime SafeTimeStamp
    {
        get
        {
            return safeTimeStamp;
        }
        private set
        {
            safeTimeStamp = value;
        }
    }

    public Guid? AuthenticationToken
    {
        get
        {
            return authenticationToken;
        }
        set
        {
            authenticationToken = value;
        }
    }

    public bool HasCachedLogin
    {
        get
        {
            return cacheNotEmpty;
        }
        private set
        {
            cacheNotEmpty = value;
        }
    }

    public bool IsLoading
    {
        get
        {
            return readingCache;
        }
        private set
        {
            readingCache = value;
        }
    }

    /// <summary>
    /// True only when a token is present and SafeTimeStamp is less than 14 days before the current
    /// local time; with no token it is false whatever the stamp.
    /// </summary>
    public bool IsRecentlySaved
    {
        get
        {
            if (AuthenticationToken.HasValue)
                return SafeTimeStamp.AddDays(14.0) > DateTime.Now;

            return false;
        }
    }

    /// <summary>
    /// Produces "hour:minute day/month year" with no zero padding, so 9:05 is written as "9:5";
    /// FromRawStamp parses exactly this shape.
    /// </summary>
    private string GetFormattedDate(DateTime _date)
    {
        return _date.Hour + ":" + _date.Minute + " " + _date.Day + "/" +
               _date.Month + " " + _date.Year;
    }

    /// <summary>
    /// Splitting on ':', ' ' and '/' must give exactly five parts, in the order hour, minute, day,
    /// month, year; any other count is logged and thrown as a FormatException, which LoadCachedInfo
    /// catches.
    /// </summary>
    private DateTime FromRawStamp(string _stamp)
    {
        string[] stampParts = _stamp.Split(new[] {':', ' ', '/'});
        if (stampParts.Length != 5)
        {
            DebugLogger.LogWarningFormattedBlock(string.Format(
                "There are {0}/5 parts in the cached safeTimeStamp. This should only happen on the first launch after upgrading.",
                stampParts.Length));
            throw new FormatException(
                $"There are {stampParts.Length}/5 parts in the cached safeTimeStamp.");
        }

        // Seconds are fixed at 59 because the stored text carries only hours and minutes;
        // int.Parse or the DateTime constructor throws on non-numeric or out-of-range parts.
        return new DateTime(int.Parse(stampParts[4]), int.Parse(stampParts[3]), int.Parse(stampParts[2]),
            int.Parse(stampParts[0]), int.Parse(stampParts[1]), 59);
    }

    public void LoadCachedInfo()
    {
        readingCache = true;
        DebugLogger.LogInfoFormattedBlock("Loading cached info...");

        try
        {
            if (File.Exists(localCachePath))
            {
                markerFileChecker.CheckAllFile(false, localCachePath);
                var text = fileHandler.ReadTextFile(localCachePath);
                if (text != null)
                {
                    // Lines are read by index in the layout SaveSessionInfo writes: 2 is the
                    // username, 4 the password, 5 the timestamp and 11 the token, with label lines
                    // between them. A file with fewer lines throws an index exception, which the
                    // catch below absorbs.
                    var parts = text.Split(new[] {'\n'});
                    DebugLogger.LogInfoFormattedBlock($"There are {parts.Length}/13 items in the cache.");
                    // These assignments run before the timestamp is parsed, so a bad stamp still
                    // leaves the username and password loaded while the token stays unset.
                    username = parts[2];
                    password = parts[4];
                    SafeTimeStamp = FromRawStamp(parts[5]);
                    var rawToken = parts[11];
                    // A save made with no token writes an empty line here, so no token is loaded
                    // and HasCachedLogin stays false.
                    if (!string.IsNullOrEmpty(rawToken))
                    {
                        var displayToken = string.Empty;
                        // Positions 8 through 22 are masked except for hyphens; for a 36-character
                        // hyphenated Guid this keeps the first and last groups visible and hides
                        // the middle three.
                        for (var j = 0; j < rawToken.Length; j++)
                            if (j < 8 || j > 22 || rawToken[j] == '-')
                                displayToken += rawToken[j].ToString();
                            else
                                displayToken += "#";

                        DebugLogger.LogInfoFormattedBlock("Cached authentication token found. It looks like this: " + displayToken);
                        // The Guid constructor throws on text that is not a valid Guid, and in
                        // that case cacheNotEmpty is never set.
                        authenticationToken = new Guid(rawToken);
                        cacheNotEmpty = true;
                    }
                }
                else
                {
                    DebugLogger.LogWarningFormattedBlock(
                        "The local cache appears to be empty, so the information has been lost.");
                }
            }
            else
            {
                DebugLogger.LogWarningFormattedBlock(
                    "Couldn't find a cache file. It should be located here: " + localCachePath);
            }
        }
        catch (Exception e)
        {
            DebugLogger.LogErrorFormattedBlock(
                "An error was prevented while reading local cache, but this resulted in the saved information being lost.");
            DebugLogger.LogExceptionReport(e);
        }
    }

    public void SaveSessionInfo()
    {
        try
        {
            markerFileChecker.CheckAllFile(true, localCachePath);
            // Writes thirteen lines that match the indices LoadCachedInfo reads; a null token
            // interpolates as an empty line. The stamp comes from DateTime.Now, not from the
            // SafeTimeStamp property.
            var textToSave = $"You shouldn't be reading this\nUsername:\n{Username}\nPassword:\n{Password}\n{GetFormattedDate(DateTime.Now)}\nOwnsDungeonBuilder:\nFalse\nOwnsBeta:\nFalse\nMachineGuid:\n{AuthenticationToken}\nYou cheeky bugger";
            fileHandler.WriteTextFile(localCachePath, textToSave);
        }
        catch (Exception e)
        {
            DebugLogger.LogWarningFormattedBlock(
                "An error was prevented while writing local cache, but this resulted in the saved information being lost.");
            DebugLogger.LogExceptionReport(e);
        }
    }

    /// <summary>
    /// Removes the file at localCachePath if it exists and ignores any error; each of the seven
    /// methods that follow does the same.
    /// </summary>
    public void DeleteCacheFile()
    {
        try
        {
            if (File.Exists(localCachePath))
                File.Delete(localCachePath);
        }
        catch
        {
            // ignored
        }
    }

    public void DeleteSessionFile()
    {
        try
        {
            if (File.Exists(localCachePath))
                File.Delete(localCachePath);
        }
        catch
        {
            // ignored
        }
    }

    public void DeleteCacheFileB()
    {
        try
        {
            if (File.Exists(localCachePath))
                File.Delete(localCachePath);
        }
        catch
        {
            // ignored
        }
    }

    public void RemoveCacheFile()
    {
        try
        {
            if (File.Exists(localCachePath))
                File.Delete(localCachePath);
        }
        catch
        {
            // ignored
        }
    }

    public void ClearCacheFile()
    {
        try
        {
            if (File.Exists(localCachePath))
                File.Delete(localCachePath);
        }
        catch
        {
            // ignored
        }
    }

    public void WipeCacheFile()
    {
        try
        {
            if (File.Exists(localCachePath))
                File.Delete(localCachePath);
        }
        catch
        {
            // ignored
        }
    }

    public void ResetCacheFile()
    {
        try
        {
            if (File.Exists(localCachePath))
                File.Delete(localCachePath);
        }
        catch
        {
            // ignored
        }
    }

    public void PurgeCacheFile()
    {
        try
        {
            if (File.Exists(localCachePath))
                File.Delete(localCachePath);
        }
        catch
        {
            // ignored
        }
    }

    /// <summary>
    /// Sets SafeTimeStamp in memory only; the file is unchanged until SaveSessionInfo, which writes
    /// the current time instead. Each of the five methods that follow does the same.
    /// </summary>
    public void UpdateSafeTimeStamp(DateTime timeStamp)
    {
        SafeTimeStamp = timeStamp;
    }

    public void RefreshSafeTimeStamp(DateTime timeStamp)
    {
        SafeTimeStamp = timeStamp;
    }

    public void ApplySafeTimeStamp(DateTime timeStamp)
    {
        SafeTimeStamp = timeStamp;
    }

    public void StoreSafeTimeStamp(DateTime timeStamp)
    {
        SafeTimeStamp = timeStamp;
    }

    public void AssignSafeTimeStamp(DateTime timeStamp)
    {
        SafeTimeStamp = timeStamp;
    }

    public void SetSafeTimeStampProp(DateTime timeStamp)
    {
        SafeTimeStamp = timeStamp;
    }
}
