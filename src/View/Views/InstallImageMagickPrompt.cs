/*
 * Shows a localized notice about split image exports, with links to the split-export folder and to
 * an external website. The static ShowInstallImageMagickPrompt activates the prompt from elsewhere
 * through the instance recorded in Initialize. If it is called before Initialize has run, there is
 * no instance to activate.
 */
using MarkLight;
using MarkLight.Views.UI;
using UnityEngine;
using System.IO;
using System.Diagnostics;

namespace View.Views
{
    public class InstallImageMagickPrompt : UIView
    {
        #region Fields

        public _string LabelImageMagickHeader = new _string();
        public _string LabelImageMagickBlurbIntro = new _string();
        public _string LabelImageMagickBlurbConclusion = new _string();
        public _string LabelViewSplitExports = new _string();
        public _string LabelOK = new _string();

        private static InstallImageMagickPrompt _Instance;

        private bool _updateAvailable = false;
        private string _latestVersion;
        private bool _valuesChanged = false;

        #endregion


        public static void ShowInstallImageMagickPrompt()
        {
            _Instance.IsActive.Value = true;
        }
        
        #region Init

        public override void Initialize()
        {
            LabelImageMagickHeader.Value = LanguageCatalog.Translate("ImageMagickHeader");
            LabelImageMagickBlurbIntro.Value = LanguageCatalog.Translate("ImageMagickBlurbIntro");
            LabelImageMagickBlurbConclusion.Value = LanguageCatalog.Translate("ImageMagickBlurbConclusion");
            LabelViewSplitExports.Value = LanguageCatalog.Translate("ViewSplitExports");

            LabelOK.Value = LanguageCatalog.Translate("OK");

            // ShowInstallImageMagickPrompt and OkClicked both reach the view through this static.
            _Instance = this;
        }
        
        #endregion

        #region UI EventHandling

        public void OkClicked()
        {
            _Instance.IsActive.Value = false;
        }

        public void OpenSplitExports()
        {
            // The folder is resolved through ExportImage.Instance, so that view must already be
            // initialized; split exports sit in a subfolder of its export directory.
            Process.Start(Path.GetFullPath($"{ExportImage.Instance.ExportDirectory}/split exports"));
        }

        public void OpenImageMagick()
        {
            // Handed to the operating system, which opens it with the default handler for web
            // addresses.
            Process.Start("https://imagemagick.org/");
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
