/*
 * Resolves three per-platform storage directories on first access and caches each one in a static
 * field, creating the nested app folders when they are absent. On macOS players,
 * CurrentWorkingPath reuses the application support path; on other platforms it uses the process's
 * current directory. The application support path falls back to DungeonBuilderDataPath when its
 * base folder is missing or folder creation throws.
 */
using UnityEngine;
using System.IO;
using System;

public class StoragePaths {
private static string currentWorkingPath;
private static string dungeonBuilderDataPath;
private static string applicationSupportDataPath;

public static string CurrentWorkingPath {
	get {
		if (currentWorkingPath == null) {
			if (Application.platform == RuntimePlatform.OSXPlayer) {
				currentWorkingPath = ApplicationSupportDataPath;
			} else {
				// Trailing separators are trimmed, so a drive root such as "C:\" becomes "C:".
				currentWorkingPath = Path.GetFullPath (".").TrimEnd ('\\', '/');
			}
		}
		return currentWorkingPath;
	}
}
public static string DungeonBuilderDataPath {
	get {
		if (dungeonBuilderDataPath == null) {
			string text = null;
			switch (Application.platform) {
			case RuntimePlatform.WindowsEditor:
				// This returns without setting the field, so in the Windows editor each call
				// recomputes the path and creates no folders.
				return Path.GetFullPath (".").TrimEnd ('\\', '/');
			case RuntimePlatform.WindowsPlayer:
				text = Environment.GetFolderPath (Environment.SpecialFolder.MyDocuments);
				break;
			case RuntimePlatform.OSXPlayer:
			case RuntimePlatform.LinuxPlayer:
				// Documents/Applications is used only if it already exists; otherwise Documents
				// itself is used.
				text = string.Format ("{0}/Applications", Environment.GetFolderPath (Environment.SpecialFolder.MyDocuments));
				if (!Directory.Exists (text)) {
					text = Environment.GetFolderPath (Environment.SpecialFolder.MyDocuments);
				}
				break;
			default:
				text = Environment.GetFolderPath (Environment.SpecialFolder.MyDocuments);
				break;
			}
			// Two nested subfolders are appended, and each missing one is created.
			text = string.Format ("{0}/Dortetra", text);
			if (!Directory.Exists (text)) {
				Directory.CreateDirectory (text);
			}
			text = string.Format ("{0}/DungeonBuilder", text);
			if (!Directory.Exists (text)) {
				Directory.CreateDirectory (text);
			}
			dungeonBuilderDataPath = text;
		}
		return dungeonBuilderDataPath;
	}
}
public static string ApplicationSupportDataPath {
	get {
		if (applicationSupportDataPath == null) {
			string text = null;
			if (Application.platform == RuntimePlatform.WindowsEditor) {
				applicationSupportDataPath = Path.GetFullPath (".").TrimEnd ('\\', '/');
				return applicationSupportDataPath;
			}
			if (Application.platform == RuntimePlatform.OSXPlayer) {
				// On macOS this path is built under the MyDocuments folder value.
				text = string.Format ("{0}/Library/Application Support", Environment.GetFolderPath (Environment.SpecialFolder.MyDocuments));
			} else {
				text = Environment.GetFolderPath (Environment.SpecialFolder.ApplicationData);
			}
			if (Directory.Exists (text)) {
				try {
					text = string.Format ("{0}/Dortetra", text);
					if (!Directory.Exists (text)) {
						Directory.CreateDirectory (text);
					}
					text = string.Format ("{0}/DungeonBuilder", text);
					if (!Directory.Exists (text)) {
						Directory.CreateDirectory (text);
					}
					applicationSupportDataPath = text;
				} catch (Exception) {
					// Any exception while creating the folders falls back to the data path.
					applicationSupportDataPath = DungeonBuilderDataPath;
				}
			} else {
				applicationSupportDataPath = DungeonBuilderDataPath;
			}
		}
		return applicationSupportDataPath;
	}
}
}
