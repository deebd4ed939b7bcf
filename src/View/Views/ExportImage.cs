/*
 * Drives the dialog that exports the current map as an image file. Other code opens it by setting
 * the static ShowExportView flag. Update then freezes the canvas, refreshes the map colour, lists
 * the existing PNG files in ExportDirectory, and mirrors the flag into visibility. The file name
 * and scale options feed UpdateExportAllowed, which gates exporting. ExportClicked starts an
 * autosave coroutine and then writes the image. Closing by Escape, by CloseWindow or by exporting
 * unfreezes the canvas.
 */
using MarkLight;
using MarkLight.Views.UI;
using Model.Domain;
using Model.Enums;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using View.Views.MapCanvas;
using static View.Views.ViewModelMaster;

namespace View.Views
{
    public class ExportImage : UIView
    {
        #region Fields

        public _Color MapColor = new _Color();
        public _string NewFileName = new _string();
        public _bool ExportAllowed = new _bool();
        public ObservableList<string> ExistingMapImages = new ObservableList<string>();
        public _bool ScaleExport = new _bool();
        public _bool AutoScale = new _bool();
        public _string ScaleText = new _string();

        public List FileList;

        /// <summary>
        /// Set by other code to open the dialog; Update turns it into visibility each frame.
        /// </summary>
        public static bool ShowExportView;
        /// <summary>
        /// Assigned in Initialize and read by other views that need ExportDirectory.
        /// </summary>
        public static ExportImage Instance;

        public _string LabelExportMapAsImage = new _string();
        public _string LabelNewFileName = new _string();
        public _string LabelOverwriteExistingFile = new _string();
        public _string LabelEnableScaling = new _string();
        public _string LabelAutomatic = new _string();
        public _string LabelExactly = new _string();
        public _string LabelCancel = new _string();
        public _string LabelExport = new _string();
        public _string LabelYouCanViewYourExportedFiles = new _string();
        public _string LabelRightHere = new _string();

        /// <summary>
        /// Last accepted scale text, restored when non-numeric text is typed; it is null until a
        /// valid number has been entered.
        /// </summary>
        private string _lastKnownHealthyScale;
        private MapSettingsController _settingsService;

        #endregion

        /// <summary>
        /// Each read runs the write test in CustomExportPathIsSafe, so every access can touch the
        /// disk.
        /// </summary>
        public string ExportDirectory => CustomExportPathIsSafe() ? _settingsService.ExportPath : _defaultExportPath;

        #region Init

        public override void Initialize()
        {
            Instance = this;
            // Must be set before ExportDirectory or CustomExportPathIsSafe is used, since both
            // read it.
            _settingsService = AppBootstrap.Session;

            MapColor.Value = _settingsService.MapColor;
            ScaleExport.ValueSet += ScalingChanged;
            AutoScale.ValueSet += AutoScaleChanged;
            ScaleText.ValueSet += ScaleTextChanged;

            _defaultExportPath = $"{StoragePaths.DungeonBuilderDataPath}/My Map Images";

            // Create the new directory if it doesn't exist
            if (!CustomExportPathIsSafe() && !Directory.Exists(_defaultExportPath))
            {
                Directory.CreateDirectory(_defaultExportPath);
            }

            //Translations
            UpdateLabels();

            // Labels are translated again whenever the language setting changes.
            MapSettingsController.LanguageSetting.ValueSet += CurrentLanguage_ValueSet;

            base.Initialize();
        }

        /// <summary>
        /// True only if ExportPath is set and a test file can be created there. A missing directory
        /// is created first; a folder that cannot be created counts as not safe.
        /// </summary>
        private bool CustomExportPathIsSafe()
        {
            bool retVal = false;

            if (!string.IsNullOrEmpty(_settingsService.ExportPath))
            {
                var testFilePath = $"{_settingsService.ExportPath}/test.txt";
                
                try
                {
                    if (!Directory.Exists(_settingsService.ExportPath))
                    {
                        Directory.CreateDirectory(_settingsService.ExportPath);
                    }

                    // Try to write to it
                    if (File.Exists(testFilePath))
                    {
                        File.Delete(testFilePath);
                    }

                    // Creating and disposing the writer is the actual write test; any exception on
                    // the way leaves retVal false.
                    using (File.CreateText(testFilePath)) ;

                    retVal = true;
                }
                catch (System.Exception e)
                {
                    //Log the error
                    DebugLogger.LogWarningFormattedBlock($"There was an error while testing the Custom Export Path ({_settingsService.ExportPath}):\n{e.Message}");
                }
                finally
                {
                    // Delete our test file
                    if (File.Exists(testFilePath))
                    {
                        File.Delete(testFilePath);
                    }
                }
            }

            return retVal;
        }


        private void CurrentLanguage_ValueSet(object sender, EventArgs e)
        {
            UpdateLabels();
        }

        private void UpdateLabels()
        {
            SetValue(() => LabelExportMapAsImage, LanguageCatalog.Translate("ExportMapAsImage"));
            SetValue(() => LabelNewFileName, LanguageCatalog.Translate("NewFileName"));
            SetValue(() => LabelOverwriteExistingFile, LanguageCatalog.Translate("OverwriteExistingFile"));
            SetValue(() => LabelEnableScaling, LanguageCatalog.Translate("EnableScaling"));
            SetValue(() => LabelAutomatic, LanguageCatalog.Translate("Automatic"));
            SetValue(() => LabelExactly, LanguageCatalog.Translate("Exactly"));
            SetValue(() => LabelCancel, LanguageCatalog.Translate("Cancel"));
            SetValue(() => LabelExport, LanguageCatalog.Translate("Export"));
            SetValue(() => LabelYouCanViewYourExportedFiles, LanguageCatalog.Translate("YouCanViewYourExportedFiles"));
            SetValue(() => LabelRightHere, LanguageCatalog.Translate("RightHere"));
        }

        #endregion

        #region UI Event Handling

        private void ScaleTextChanged(object sender, EventArgs e)
        {
            int newScale;
            // Typed numbers are clamped to the range 1 to 100, so "250" is rewritten as "100".
            if (int.TryParse(ScaleText, out newScale))
            {
                int clampedNewScale = Mathf.Clamp(newScale, 1, 100);
                if (clampedNewScale != newScale)
                {
                    ScaleText.Value = clampedNewScale.ToString();
                }
                _lastKnownHealthyScale = ScaleText.Value;
            }
            else
            {
                // ONLY allow numeric inputs. 
                if (!string.IsNullOrEmpty(ScaleText))
                {
                    ScaleText.Value = _lastKnownHealthyScale;
                }
            }
            UpdateExportAllowed();
        }

        private void ScalingChanged(object sender, EventArgs e)
        {
            // Toggling scaling resets it to automatic with no manual value.
            AutoScale.Value = true;
            ScaleText.Value = string.Empty;

            UpdateExportAllowed();
        }

        private void AutoScaleChanged(object sender, EventArgs e)
        {
            if (AutoScale)
            {
                ScaleText.Value = string.Empty;
            }
            else
            {
                // Manual scale starts at 100, which ExportClicked turns into a factor of 1.0.
                ScaleText.Value = "100";
            }

            UpdateExportAllowed();
        }

        private void CloseWindow()
        {
            ShowExportView = false;
            CanvasManager.UnFreeze(this);
        }

        private void DirectoryLinkClicked()
        {
            Process.Start(Path.GetFullPath(ExportDirectory));
        }

        private void ResetTooltip()
        {
            ToolTip.RemoveToolTip(this);
        }

        public void FilenameChanged()
        {
            // Syncing the list selection and the export flag happens only when sanitizing leaves
            // the name unchanged.
            var newFilename = FileNameSanitizer.MakeFileNameSafe(NewFileName.Value);
            if (newFilename != NewFileName.Value)
            {
                NewFileName.Value = newFilename;
            }
            else
            {
                var existingImageName = $"{NewFileName.Value}.png";
                // A name that matches an existing PNG selects that entry and scrolls to it.
                if (ExistingMapImages.Contains(existingImageName))
                {
                    ExistingMapImages.SelectedItem = existingImageName;
                    ExistingMapImages.ScrollTo(ExistingMapImages.SelectedItem);
                }
                else if (ExistingMapImages.SelectedIndex >= 0)
                {
                    this.FileList.SelectItem(ExistingMapImages.SelectedItem);
                }
                UpdateExportAllowed();
            }
        }

        private void UpdateExportAllowed()
        {
            // Requires a non-empty name. When scaling is on, it also requires automatic scale or
            // some manual scale text.
            ExportAllowed.Value = !string.IsNullOrEmpty(NewFileName.Value)
                                && (!ScaleExport || AutoScale || !string.IsNullOrEmpty(ScaleText));
        }

        public void ExportClicked()
        {
            // The map is autosaved under the chosen name plus a suffix before the image is
            // written.
            var name = $"{NewFileName.Value} (Export Autosave)";

            StartCoroutine(AppBootstrap.Loader.StartSaveRoutine(name, MapCanvasViewModel.GetPlaceablesListNoAutoSize(),
                PlaceableGroup.GetAll(), AppBootstrap.Session.BuildMapSettingsForExport(), false));
            
            // Close this window
            ShowExportView = false;

            // Parse the entered scale, if one has been chosen
            int intScale;
            // Empty scale text, as with automatic or no scaling, fails to parse and takes the
            // overload without a factor; "50" becomes a factor of 0.5.
            bool manualScale = int.TryParse(ScaleText, out intScale);
            try
            {
                // Export the map
                if (manualScale)
                {
                    ImageExportManager.ExportMapToFile(NewFileName.Value, ExportDirectory, ScaleExport.Value, AutoScale.Value, intScale / 100f);
                }
                else
                {
                    ImageExportManager.ExportMapToFile(NewFileName.Value, ExportDirectory, ScaleExport.Value, AutoScale.Value);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // The canvas is unfrozen whether the export succeeds or throws.
                CanvasManager.UnFreeze(this);
            }
        }

        private string _defaultExportPath;
        public void ExportItemSelected()
        {
            // Drops the last four characters, the ".png" extension, from the selected name; with
            // no selection the name is cleared.
            NewFileName.Value = (ExistingMapImages.SelectedItem != null) ? ExistingMapImages.SelectedItem.Substring(0, ExistingMapImages.SelectedItem.Length - 4) : string.Empty;
        }

        private void Update()
        {
            // Runs once per opening, on the first frame where ShowExportView is true while the
            // view is still hidden.
            if (!IsVisible && ShowExportView)
            {
                CanvasManager.Freeze(this);

                // Update the Import Color if we have one
                MapColor.Value = AppBootstrap.Session.MapColor;

                // Populate the list of existing maps
                ExistingMapImages.Clear();
                // Keeps only the text after the last forward slash or backslash, so
                // "C:\maps/a.png" gives "a.png". The pattern also matches extensions that only
                // begin with .png.
                ExistingMapImages.AddRange(Directory.GetFiles(ExportDirectory, "*.png*").Select(x => x.Substring(Math.Max(x.LastIndexOf("/") + 1, x.LastIndexOf("\\") + 1))));
                ExistingMapImages.ScrollTo(0);
            }

            IsVisible.Value = ShowExportView;
            // Escape closes the dialog only while it is visible.
            if (IsVisible && Input.GetKeyUp(KeyCode.Escape))
            {
                CloseWindow();
            }   
        }

        public void LinkMouseEnter()
        {
            CursorManager.SetCursor(CursorType.Link);
            ToolTip.ShowToolTip("Map Image Directory:", Path.GetFullPath(ExportDirectory), this);
        }

        public void LinkMouseExit()
        {
            CursorManager.SetCursor(CursorType.Normal);
            ResetTooltip();
        }

        #endregion
    }
}
