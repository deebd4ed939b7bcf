/*
 * Holds an unchangeable record of a saved map, made of its name, file path and timestamp, checked
 * once in the constructor.
 */
using System;

namespace Model.Domain
{
    public class MapSaveInfo
    {
        public string SaveName { get; private set; }

        public string FilePath { get; private set; }

        public DateTime TimeStamp { get; private set; }

        public MapSaveInfo(string saveName, string filePath, DateTime timeStamp)
        {
            // Null arguments throw ArgumentNullException before the empty checks run, so the
            // IsNullOrEmpty tests only catch empty strings, which throw ArgumentException.
            if (saveName == null)
            {
                throw new ArgumentNullException("saveName");
            }

            if (filePath == null)
            {
                throw new ArgumentNullException("filePath");
            }

            if (String.IsNullOrEmpty(saveName))
            {
                throw new ArgumentException("saveName may not be empty.");
            }

            if (String.IsNullOrEmpty(filePath))
            {
                throw new ArgumentException("filePath may not be empty.");
            }

            SaveName = saveName;
            FilePath = filePath;
            TimeStamp = timeStamp;
        }
    }
}
