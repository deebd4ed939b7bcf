/*
 * Decides at start-up whether to show a notice for missing install files, for a newer release, or
 * for both, and is active only in those cases. Initialize checks the working folder for a custom
 * directory and a config file, and compares the reported latest version with the running and
 * compatible versions. It only raises _valuesChanged; the next Update copies the version text, the
 * update flag and the panel height into bound fields. Dismissing the update notice leaves the view
 * open only while files are still missing.
 */
using MarkLight;
using MarkLight.Views.UI;
using System;
using System.Linq;
using UnityEngine;
using System.IO;
using System.Diagnostics;

namespace View.Views
{
    public class InstallationNotice : UIView
    {
        #region Fields

        public _string LabelWelcome = new _string();
        public _string LabelImportantFilesMissing = new _string();
        public _string LabelPleaseReInstall = new _string();
        public _string LabelOpenManual = new _string();
        public _string LabelFilesMissingEncouragement = new _string();
        public _string LabelQuit = new _string();
        public _string LabelUpdateAvailable = new _string();
        public _string LabelLatestVersion = new _string();
        public _string LabelOK = new _string();

        public _bool ImportantFilesMissing = new _bool();
        public _bool UpdateAvailable = new _bool();
        public _ElementSize AdaptiveHeight = new _ElementSize() { Value = 393 };

        private bool _updateAvailable = false;
        private string _latestVersion;
        private bool _valuesChanged = false;

        #endregion

        #region Init

        public override void Initialize()
        {
            LabelWelcome.Value = LanguageCatalog.Translate("WelcomeToDungeonBuilder");
            LabelImportantFilesMissing.Value = LanguageCatalog.Translate("ImportantFilesMissing");
            LabelPleaseReInstall.Value = LanguageCatalog.Translate("PleaseReInstall");
            LabelOpenManual.Value = LanguageCatalog.Translate("OpenManual");
            LabelFilesMissingEncouragement.Value = LanguageCatalog.Translate("FilesMissingEncouragement");
            LabelQuit.Value = LanguageCatalog.Translate("Quit");
            LabelUpdateAvailable.Value = LanguageCatalog.Translate("UpdateAvailable");
            LabelOK.Value = LanguageCatalog.Translate("OK");

            // Files count as missing when the working path is unknown or when either the custom
            // folder or the config file is absent.
            ImportantFilesMissing.Value = StoragePaths.CurrentWorkingPath == null
                || !Directory.Exists($"{StoragePaths.CurrentWorkingPath}/custom")
                || !File.Exists($"{StoragePaths.CurrentWorkingPath}/dungeonbuilder.cfg");

            if (ImportantFilesMissing)
            {
                // Logs which of the two checks failed.
                DebugLogger.LogInfoFormattedBlock($"custom exists: {Directory.Exists($"{StoragePaths.CurrentWorkingPath}/custom")}; config exists: {File.Exists($"{StoragePaths.CurrentWorkingPath}/dungeonbuilder.cfg")}");
            }

            _latestVersion = MapSettingsController.StatusMessage;
            // A release counts as newer only when a version is reported and it is neither the
            // running version nor in the compatible list. A reported version equal to a compatible
            // one shows no update notice.
            _updateAvailable = _latestVersion != null && _latestVersion != MapSettingsController.AppVersion && !MapSettingsController.CompatibleVersions.Any(n => n == _latestVersion);

            IsActive.Value = ImportantFilesMissing || _updateAvailable;
            // Defers the bound-field updates to the next Update call.
            _valuesChanged = true;
        }

        #endregion

        #region Update

        private void Update()
        {
            if (_valuesChanged)
            {
                _valuesChanged = false;

                // The translated text is a format string that takes the latest version as its
                // first argument.
                LabelLatestVersion.Value = String.Format(LanguageCatalog.Translate("GoodNewsNewVersion"), _latestVersion);
                UpdateAvailable.Value = _updateAvailable;
                AdaptiveHeight.Value = _updateAvailable ? 200 : 328;
            }
        }

        #endregion

        #region UI EventHandling

        public void QuitClicked()
        {
            Application.Quit();
        }

        public void DownloadOkClicked()
        {
            _updateAvailable = false;
            _valuesChanged = true;
            // After the update notice is dismissed, the view stays active only if important files
            // are still missing.
            IsActive.Value = ImportantFilesMissing.Value;
        }

        public void OnManualClicked()
        {
            // Opens the manual from the working folder with the system's default handler.
            Process.Start(Path.Combine(StoragePaths.CurrentWorkingPath, "Dungeon Builder Manual.pdf"));
        }

        public void OnDownloadsClicked()
        {
            Process.Start("https://vendor-downloads.example/downloads");
        }

        public void LinkMouseEnter()
        {
            CursorManager.SetCursor(Model.Enums.CursorType.Link);
        }

        public void LinkMouseExit()
        {
            CursorManager.SetCursor(Model.Enums.CursorType.Normal);
        }

        #endregion
    }
}
