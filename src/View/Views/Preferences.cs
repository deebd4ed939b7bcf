/*
 * Shows a modal preferences window driven by a static flag. ShowPreferences sets the flag, and the
 * next Update freezes the canvas, retranslates labels and dropdown texts, and loads the current
 * session settings into bound fields. While loading, it records the previous folder, UI-scale and
 * play-mode values. Save writes back only the settings that changed, then CloseWindow clears the
 * flag and unfreezes the canvas; Cancel or Escape closes without writing. The map color follows
 * the session through MapSizeChanged.
 */
using MarkLight;
using MarkLight.Views.UI;
using System.IO;
using Model;

namespace View.Views
{
    public class Preferences : UIView
    {
        #region Variablen
        public _string LabelPreferences = new _string();
        public _string LabelLanguage = new _string();
        public _string LabelAutosaveInterval = new _string();
        public _string LabelMinutes = new _string();
        public _string LabelUIScale = new _string();
        public _string LabelSaveFolder = new _string();
        public _string LabelExportFolder = new _string();
        public _string LabelPlayMode = new _string();
        public _string LabelPlayModeFull = new _string();
        public _string LabelPlayModeManual = new _string();
        public _string LabelPlayModeSightAndFog = new _string();
        public _string LabelPlayModeSightOnly = new _string();
        public _string LabelClearCache = new _string();
        public _string LabelDeleteCache = new _string();
        public _string LabelModding = new _string();
        public _string LabelShowPlaceableInfoOnMap = new _string();
        public _string LabelShowVisibilityColliders = new _string();
        public _string LabelChangesDisclaimer = new _string();
        public _string LabelSave = new _string();
        public _string LabelCancel = new _string();
        
        /// <summary>
        /// Language names from the catalog, plus one trailing placeholder entry whose index is kept
        /// in _moreLanguagesToComeIndex.
        /// </summary>
        public ObservableList<string> Languages = new ObservableList<string>();

        public ComboBox LanguageComboBox;
        public string Language;
        
        public _int     AutosaveInterval       = new _int();
        public _int     UIScale                = new _int();
        public _string  SaveFolder             = new _string();
        public _string ExportFolder             = new _string();
        public ObservableList<string> PlayModeOptions = new ObservableList<string>();
        public _bool ShowPlaceableDebug        = new _bool();
        public _bool ShowVisibilityColliders   = new _bool();
        public _bool DeleteCacheDisabled       = new _bool();
        
        /// <summary>
        /// Static so ShowPreferences can open the window without an instance; Update reads it every
        /// frame to drive IsVisible.
        /// </summary>
        private static bool _showPreferences;

        public _Color           MapColor      = new _Color();
        #endregion

        #region Private Variables
        private MapSettingsController 	        _settingsService;
        /// <summary>
        /// These before-values are captured in ReadyPreferences when the window opens, and
        /// SaveChanges compares against them so that only the user's edits are written.
        /// </summary>
        private string                      _saveFolderBefore;
        private string                      _exportFolderBefore;
        private int                         _uiScaleBefore;
        private int                         _playModeOptionBefore;
        private int                         _moreLanguagesToComeIndex;
        #endregion

        #region Initialization
        public override void Initialize()
        {
            _settingsService                         = AppBootstrap.Session;
            _settingsService.MapSizeChanged         += MapSettingsChanged;
            MapColor.Value = _settingsService.MapColor.Value;

            foreach (var language in LanguageCatalog.LanguageNames)
            {
                Languages.Add(language);
            }

            // The placeholder is appended last, and SaveChanges never saves it as a language.
            Languages.Add(LanguageCatalog.Translate("MoreLanguagesToCome"));
            _moreLanguagesToComeIndex = Languages.Count - 1;
            
            UpdateLabels();
            UpdateDropDowns();
            
            base.Initialize();
        }

        private void MapSettingsChanged(object sender, System.EventArgs e)
        {
            MapColor.Value = _settingsService.MapColor.Value;
        }

        #endregion

        #region Methoden
        /// <summary>
        /// Only sets the flag; the window opens and loads settings on the instance's next Update.
        /// </summary>
        internal static void ShowPreferences()
        {
            _showPreferences = true;
        }

        public void CancelChanges()
        {
            CloseWindow();
        }

        /// <summary>
        /// Deletes the cache file, then disables the delete button.
        /// </summary>
        public void DeleteCache()
        {
            AppBootstrap.Cache.DeleteCacheFile();
            DeleteCacheDisabled.Value = true;
        }

        public void Save()
        {
            SaveChanges();
            CloseWindow();
        }

        /// <summary>
        /// Writes each setting back to the session only when it changed, or when an empty folder
        /// field needs clearing; Save calls CloseWindow afterwards.
        /// </summary>
        private void SaveChanges()
        {
            // An empty folder field sets SavePath to null, and ReadyPreferences then shows the
            // loader's default directory. An edited path is made absolute with Path.GetFullPath,
            // and an unchanged one is left alone.
            if (string.IsNullOrEmpty(SaveFolder.Value))
                _settingsService.SavePath = null;
            else if (SaveFolder.Value != _saveFolderBefore)
                _settingsService.SavePath = Path.GetFullPath(SaveFolder.Value);

            // Follows the same rule as the save folder, with ExportImage's directory as the
            // default.
            if (string.IsNullOrEmpty(ExportFolder.Value))
                _settingsService.ExportPath = null;
            else
                if (ExportFolder.Value != _exportFolderBefore)
                    _settingsService.ExportPath = Path.GetFullPath(ExportFolder.Value);


            // Saves the language only when a different entry is chosen and that entry is not the
            // placeholder.
            if (Languages.SelectedItem != MapSettingsController.LanguageSetting.Value &&
                Languages.SelectedIndex != _moreLanguagesToComeIndex)
                _settingsService.SaveLanguage(Languages.SelectedItem);

            // Zero or negative intervals are ignored, so the previous interval stays.
            if (AutosaveInterval.Value != _settingsService.MinutesBetweenAutoSaves &&
                AutosaveInterval.Value > 0)
                _settingsService.MinutesBetweenAutoSaves = AutosaveInterval.Value;

            // UI scale is edited as a percentage. Above 25 it is stored as a factor, so 150
            // becomes 1.5; at 25 or less the override is cleared, and ReadyPreferences then shows
            // the DpiScaling factor instead.
            if (UIScale.Value != _uiScaleBefore)
            {
                if (UIScale.Value > 25)
                    _settingsService.UIScaleOverride = UIScale.Value/100f;
                else
                    _settingsService.UIScaleOverride = null;
            }

            if (ShowPlaceableDebug.Value != _settingsService.ShowPlaceableDebugInfo)
                _settingsService.ShowPlaceableDebugInfo = ShowPlaceableDebug.Value;

            if (ShowVisibilityColliders.Value != _settingsService.ShowDebugVisibilityColliders)
                _settingsService.ShowDebugVisibilityColliders = ShowVisibilityColliders.Value;

            // Play-mode indexes map to three session flags: 0 sets sight, auto-toggle and
            // auto-generate; 1 clears auto-generate; 2 also clears auto-toggle; 3 clears all
            // three.
            if (_playModeOptionBefore != PlayModeOptions.SelectedIndex)
            {
                if (PlayModeOptions.SelectedIndex == 0)
                {
                    _settingsService.PlayerCharacterSight          = true;
                    _settingsService.AutoToggleLowerAlternatives   = true;
                    _settingsService.AutoGenerateLowerAlternatives = true;
                }
                if (PlayModeOptions.SelectedIndex == 1)
                {
                    _settingsService.PlayerCharacterSight          = true;
                    _settingsService.AutoToggleLowerAlternatives   = true;
                    _settingsService.AutoGenerateLowerAlternatives = false;
                }
                if (PlayModeOptions.SelectedIndex == 2)
                {
                    _settingsService.PlayerCharacterSight          = true;
                    _settingsService.AutoToggleLowerAlternatives   = false;
                    _settingsService.AutoGenerateLowerAlternatives = false;
                }
                if (PlayModeOptions.SelectedIndex == 3)
                {
                    _settingsService.PlayerCharacterSight          = false;
                    _settingsService.AutoToggleLowerAlternatives   = false;
                    _settingsService.AutoGenerateLowerAlternatives = false;
                }
            }
                
        }

        /// <summary>
        /// Opens on the first frame where the flag is set but the view is hidden: it freezes the
        /// canvas for this view, retranslates texts and reloads settings, so each opening discards
        /// unsaved edits from the last one.
        /// </summary>
        private void Update()
        {
            if (!IsVisible.Value && _showPreferences)
            {
                CanvasManager.Freeze(this);
                UpdateLabels();
                UpdateDropDowns();
                ReadyPreferences();
            }

            // Visibility follows the static flag every frame, so CloseWindow hides the view on the
            // next Update.
            IsVisible.Value = _showPreferences;

            // Escape closes without saving, the same as the Cancel button.
            if (IsVisible && UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.Escape))
                CancelChanges();
        }

        /// <summary>
        /// Loads session values into the bound fields and records the before-values that
        /// SaveChanges compares against.
        /// </summary>
        private void ReadyPreferences()
        {
            _saveFolderBefore = _settingsService.SavePath ?? AppBootstrap.Loader.SaveDirectory;
            // Backslashes become forward slashes, so an untouched field equals its before-value
            // and is not rewritten on save.
            _saveFolderBefore = _saveFolderBefore.Replace("\\", "/");
            SaveFolder.Value = _saveFolderBefore;

            _exportFolderBefore = _settingsService.ExportPath ?? ExportImage.Instance.ExportDirectory;
            _exportFolderBefore = _exportFolderBefore.Replace("\\", "/");
            ExportFolder.Value = _exportFolderBefore;

            // Selects the current language, falling back to English and then to the first entry
            // when it is not found.
            int languageIndex = Languages.FindIndex(x => x == MapSettingsController.LanguageSetting.Value);

            if (languageIndex == -1)
                languageIndex = Languages.FindIndex(x => x == "English");

            if (languageIndex == -1)
                languageIndex = 0;

            Languages.SelectedIndex = languageIndex;
            AutosaveInterval.Value = _settingsService.MinutesBetweenAutoSaves;
            // Converts the scale factor to a whole percent, truncating, so 1.25 becomes 125.
            _uiScaleBefore = (int)(100f*(_settingsService.UIScaleOverride ?? DpiScaling.ScaleFactor));
            UIScale.Value = _uiScaleBefore;
            ShowPlaceableDebug.Value = _settingsService.ShowPlaceableDebugInfo;
            ShowVisibilityColliders.Value = _settingsService.ShowDebugVisibilityColliders;

            // This reverses the SaveChanges mapping. A combination that matches none of the four
            // modes is placed by the first flags alone; for example, sight on with auto-toggle off
            // gives 2 whatever auto-generate is.
            if (_settingsService.PlayerCharacterSight)
            {
                if (_settingsService.AutoToggleLowerAlternatives)
                {
                    PlayModeOptions.SelectedIndex =  _settingsService.AutoGenerateLowerAlternatives 
                                                         ? 0 
                                                         : 1;
                }
                else
                    PlayModeOptions.SelectedIndex = 2;
            }
            else
                PlayModeOptions.SelectedIndex = 3;

            _playModeOptionBefore = PlayModeOptions.SelectedIndex;
            TryPropagateBindings();
        }

        private void UpdateLabels()
        {
            LabelPreferences.Value = LanguageCatalog.Translate("Preferences");
            LabelLanguage.Value = LanguageCatalog.Translate("Language");
            LabelAutosaveInterval.Value = LanguageCatalog.Translate("AutosaveInterval");
            LabelMinutes.Value = LanguageCatalog.Translate("Minutes");
            LabelUIScale.Value = LanguageCatalog.Translate("UIScale");
            LabelSaveFolder.Value = LanguageCatalog.Translate("SaveFolder");
            LabelExportFolder.Value = LanguageCatalog.Translate("ExportFolder");
            LabelPlayMode.Value = LanguageCatalog.Translate("PlayMode");
            LabelPlayModeFull.Value = LanguageCatalog.Translate("PlayModeFull");
            LabelPlayModeManual.Value = LanguageCatalog.Translate("PlayModeManual");
            LabelPlayModeSightAndFog.Value = LanguageCatalog.Translate("PlayModeSightAndFog");
            LabelPlayModeSightOnly.Value = LanguageCatalog.Translate("PlayModeSightOnly");
            LabelClearCache.Value = LanguageCatalog.Translate("ClearCache");
            LabelDeleteCache.Value = LanguageCatalog.Translate("DeleteCacheFile");
            LabelModding.Value = LanguageCatalog.Translate("Modding");
            LabelShowPlaceableInfoOnMap.Value = LanguageCatalog.Translate("ShowPlaceableInfoOnMap");
            LabelShowVisibilityColliders.Value = LanguageCatalog.Translate("ShowVisibilityColliders");
            LabelChangesDisclaimer.Value = LanguageCatalog.Translate("ChangesDisclaimer");
            LabelSave.Value = LanguageCatalog.Translate("Save");
            LabelCancel.Value = LanguageCatalog.Translate("Cancel");
        }

        /// <summary>
        /// Rebuilt on each opening so the option texts follow the current language; their order
        /// fixes the indexes used by SaveChanges and ReadyPreferences.
        /// </summary>
        private void UpdateDropDowns()
        {
            PlayModeOptions.Clear();
            PlayModeOptions.Add(LanguageCatalog.Translate("PlayModeFull"));
            PlayModeOptions.Add(LanguageCatalog.Translate("PlayModeManual"));
            PlayModeOptions.Add(LanguageCatalog.Translate("PlayModeSightOnly"));
            PlayModeOptions.Add(LanguageCatalog.Translate("PlayModeMinimal"));
        }

        /// <summary>
        /// Clears the flag and unfreezes the canvas; the view hides on the next Update.
        /// </summary>
        private void CloseWindow()
        {
            _showPreferences = false;
            CanvasManager.UnFreeze(this);
        }
        #endregion
    }
}
