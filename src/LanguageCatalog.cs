/*
 * Loads per-language translation tables from XML files under the working path's custom/languages
 * folder and translates keys through a string extension method. Initialize must run before
 * LanguageNames is read; Translate looks up the lowercased key for the current language setting.
 */
using System.Linq;

public static class LanguageCatalog {
    private static string languagesPath;

    private static System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>> translations;

    private static string translationPrefix = "";

    public static void Initialize(LocalizationLoader loader) {
        languagesPath = string.Format("{0}/custom/languages", StoragePaths.CurrentWorkingPath);
        translations = loader.LoadXmlFiles(languagesPath);
    }

    public static System.Collections.Generic.List<string> LanguageNames {
        get {
            return translations.Keys.ToList();
        }
    }

    public static string Translate(this string key) {
        string translation = key;
        // The original casing is kept for the fallback, so "Start" is looked up as "start" but
        // comes back as "Start" if no translation exists.
        key = key.ToLowerInvariant();
        if (MapSettingsController.LanguageSetting != null && languagesPath != null && translations.ContainsKey(MapSettingsController.LanguageSetting) && translations[MapSettingsController.LanguageSetting].ContainsKey(key)) {
            translation = translationPrefix + translations[MapSettingsController.LanguageSetting][key];
        }
        return translation;
    }
}
