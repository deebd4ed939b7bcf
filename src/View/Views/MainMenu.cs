using System;
using System.Diagnostics;
using System.IO;
using MarkLight;
using MarkLight.Views.UI;
using Model;
using Model.Domain;
using UnityEngine;

namespace View.Views
{
    public class MainMenu : UIView
    {
        public _int ManualTextSize = new _int();
        public Button ManualButton;
        public _bool LimitMenuOptionsForDemo = new _bool();
        public _bool DisableSave = new _bool();

        public _Color TextureTint = new _Color();
        public Image BackgroundTexture;

        public _string LabelPlayOrEdit = new _string();
        public _string LabelNew = new _string();
        public _string LabelSave = new _string();
        public _string LabelSaveAs = new _string();
        public _string LabelLoad = new _string();
        public _string LabelMapSettings = new _string();
        public _string LabelExport = new _string();
        public _string LabelManual = new _string();
        public _string LabelPreferences = new _string();
        public _string LabelCredits = new _string();
        public _string LabelExit = new _string();

        public static bool ShowMainMenu = false;
        private bool _lastShowMenu;
        private bool _hidingMainMenu;

        /// <summary>
        /// Built once, from the working path at the time this view is created.
        /// </summary>
        private string _manualPath = Path.Combine(StoragePaths.CurrentWorkingPath, @"Dungeon Builder Manual.pdf");
        public static bool MouseOverMainMenu = false;
        public static float PositionX = 0;

        public override void Initialize()
        {
            // Keeps the background tint in step with play mode for as long as this view exists.
            AppBootstrap.Session.IsLocked.ValueSet += PlayModeChanged;

            SetValue("TextureTint", AppBootstrap.Session.MapTint);

            base.Initialize();

            // Expects the button's first child to be a Label. Otherwise label is null and the next
            // line throws.
            Label label = ManualButton.GetChild(0) as Label;
            label.HorizontalOverflow.Value = HorizontalWrapMode.Wrap;
            label.VerticalOverflow.Value = VerticalWrapMode.Truncate;
            label.AdjustToText.Value = AdjustToText.None;
            // Keeps the text 8 px narrower than the button. Best fit then shrinks it, down to 4
            // and up to the button's font size, so long translations fit without overflowing.
            label.Width.Value = ManualButton.ActualWidth - 8;
            label.ResizeTextMaxSize.Value = (int) ManualButton.FontSize;
            label.ResizeTextMinSize.Value = 4;
            label.ResizeTextForBestFit.Value = true;
        }

        private void Update()
        {
            // Acts only on the frame ShowMainMenu changes, compared with _lastShowMenu, so margins
            // and labels are set once per transition. ShowMainMenu is static and may be flipped
            // from outside this view.
            if(ShowMainMenu && !_lastShowMenu) 
            {
                UpdateLabels();

                Offset.Value = new ElementMargin(0);

                // Leave room on the right of the map canvas scroll view so it does not go underneath the menu.
                MapCanvasScrollView.RightMargin = 215;

                // Recalculate the upper right corner position.
                if(BackgroundTexture != null)
                {
                    // Screen x of the menu's left edge. For example, a 1920 px wide screen with a
                    // 215 px background gives 1705. It is left unchanged when the background is
                    // missing.
                    PositionX = Screen.width - BackgroundTexture.ActualWidth;
                }
                LimitMenuOptionsForDemo.Value = AppBootstrap.Session.IsDemoMode;
                // Save is greyed out while in play mode.
                DisableSave.Value = AppBootstrap.Session.IsLocked;
            }
            else if(!ShowMainMenu && _lastShowMenu) 
            {
                UpdateLabels();

                // Pushes the menu 215 px to the right, off screen. This matches the 215 px map
                // margin set when the menu is shown.
                Offset.Value = new ElementMargin(215, 0, 0, 0);
                // When hidden, the left edge sits at the screen's right border.
                PositionX = Screen.width;
                // Revert the right margin of the map canvas scroll view.
                MapCanvasScrollView.RightMargin = 0;
            }

            // GetKeyUp fires once on release, so holding the keys saves only once. Holding either
            // Shift key makes the shortcut Save As. The keys are skipped while HideMainMenu runs
            // this Update again, so a shortcut that hides the menu acts once.
            if(!_hidingMainMenu && Input.GetKeyUp(KeyCode.S) && ModifierKeyInput.IsCtrlOrCommandHeld())
            {
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    SaveAsClick();
                }
                else
                {
                    SaveClick();
                }
            }
            
            // F5 and F10 work whether or not the menu is shown.
            if(!_hidingMainMenu && Input.GetKeyUp(KeyCode.F5))
            {
                TogglePlayModeClick();
            }
            if(Input.GetKeyUp(KeyCode.F10))
            {
                ManualClick();
            }
            
            // Must run last so the next frame compares against this frame's state, including
            // changes made by the handlers above.
            _lastShowMenu = ShowMainMenu; 
        }

        private void UpdateLabels()
        {
            LabelPlayOrEdit.Value = AppBootstrap.Session.IsLocked ? LanguageCatalog.Translate("EditMap") : LanguageCatalog.Translate("Play");
            LabelNew.Value = LanguageCatalog.Translate("New");
            LabelSave.Value = LanguageCatalog.Translate("Save");
            LabelSaveAs.Value = LanguageCatalog.Translate("SaveAs");
            var loadText = LanguageCatalog.Translate("Load");
            // In the demo, the Load label carries an extra note.
            if (AppBootstrap.Session.IsDemoMode)
                loadText += " " + LanguageCatalog.Translate("PaperSizeNotInDemo");
            LabelLoad.Value = loadText;
            LabelMapSettings.Value = LanguageCatalog.Translate("MapSettings");
            LabelExport.Value = LanguageCatalog.Translate("ExportAsImage");
            // On macOS the manual entry opens a folder instead of the PDF, so it uses its own
            // text.
            LabelManual.Value = Application.platform == RuntimePlatform.OSXPlayer ? LanguageCatalog.Translate("ViewManualOSX") : LanguageCatalog.Translate("ViewManual");
            LabelPreferences.Value = LanguageCatalog.Translate("Preferences");
            LabelCredits.Value = LanguageCatalog.Translate("CreditsAndInfo");
            LabelExit.Value = LanguageCatalog.Translate("Exit");
        }

        public void TogglePlayModeClick()
        {
            if(ShowMainMenu) 
            {
                HideMainMenu();
            }
            // Flipping the setting raises ValueSet, which retints the background through
            // PlayModeChanged.
            AppBootstrap.Session.IsLocked.Value = !AppBootstrap.Session.IsLocked.Value;
        }
        
        // Create a new map.  
        public void NewClick()
        {
            // First hide this menu.
            if(ShowMainMenu)
            {
                HideMainMenu();
            }

            // Show the map settings for a new map.
            MapSettings.ShowMapSettings(true);
        }
            
        // Save the current map. If the map has not yet been saved, shows the save dialogue which we can use to save the map. 
        public void SaveClick()
        {
            // First hide this menu.
            if(ShowMainMenu)
            {
                HideMainMenu();
            }

            // A non-null SelectedSave means the map already has a save name, so it is saved again
            // silently under that name.
            if(AppBootstrap.Loader.SelectedSave != null)
            {
                // Map already saved, save this new map by the same name. 
                DungeonBuilderMainView.Saving = true;
                // The save runs as a coroutine and may finish after this method returns.
                StartCoroutine(AppBootstrap.Loader.StartSaveRoutine(AppBootstrap.Loader.SelectedSave.SaveName, ViewModelMaster.MapCanvasViewModel.GetPlaceablesListNoAutoSize(), PlaceableGroup.GetAll(), AppBootstrap.Session.BuildMapSettings(), true));
                CanvasManager.UnFreeze(this);
              
            }
            else
            {
                // First save, show save menu. 
                SaveLoad.SaveMode = true;
                SaveLoad.ShowSaveLoad = true;
            }
        }
        
        // Save the current map with a different name. Shows the save dialog.  
        public void SaveAsClick()
        {
            // First hide this menu.
            if(ShowMainMenu)
            {
                HideMainMenu();
            }
            SaveLoad.SaveMode = true;
            SaveLoad.ShowSaveLoad = true;
        }
        
        // Load an existing map, shows the load dialog.  
        public void LoadClick()
        {
            // First hide this menu.
            if(ShowMainMenu)
            {
                HideMainMenu();
            }
            SaveLoad.SaveMode = false;
            SaveLoad.ShowSaveLoad = true;
        }
            
        // Show the info description as we mouse over the menu option.  
        public void TogglePlayModeMouseEnter()
        {
            if (AppBootstrap.Session.IsLocked)
            {
                ToolTip.ShowToolTip(LanguageCatalog.Translate("EditMap"), LanguageCatalog.Translate("EditMapTip"), this);
            }
            else
            {
                ToolTip.ShowToolTip(LanguageCatalog.Translate("Play"), LanguageCatalog.Translate("PlayTip"), this);
            }
        }
        
        public void NewMouseEnter()
        {
            ToolTip.ShowToolTip(LanguageCatalog.Translate("New"), LanguageCatalog.Translate("NewTip"), this);
        }
        public void SaveMouseEnter()
        {
            // The translated tip has a format placeholder that is filled with the platform's
            // shortcut modifier name.
            ToolTip.ShowToolTip(LanguageCatalog.Translate("Save"), string.Format(LanguageCatalog.Translate("SaveTip"), PlatformLabels.ShortcutModifierLabel),  this);
        }
        
        public void SaveAsMouseEnter()
        {
            ToolTip.ShowToolTip(LanguageCatalog.Translate("SaveAs"), string.Format(LanguageCatalog.Translate("SaveAsTip"), PlatformLabels.ShortcutModifierLabel), this);
        }
        
        public void LoadMouseEnter()
        {
            ToolTip.ShowToolTip(LanguageCatalog.Translate("Load"), LanguageCatalog.Translate("LoadTip"), this);
        }
        
        // Shows the map settings view. 
        public void MapSettingsClick()
        {
            // First hide this menu.
            HideMainMenu();
            // false opens the settings for the current map. NewClick passes true to start a new
            // one.
            MapSettings.ShowMapSettings(false);
        }
        
        // Show the info description as we mouse over the menu option.  
        public void MapSettingsMouseEnter( )
        {
            ToolTip.ShowToolTip(LanguageCatalog.Translate("MapSettings"), LanguageCatalog.Translate("MapSettingsTip"), this);
        }
        
        public void ExportImageClick()
        {
            //First hide this menu.
            HideMainMenu();
            ExportImage.ShowExportView = true;
        }
        public void ExportImageMouseEnter( )
        {
            ToolTip.ShowToolTip(LanguageCatalog.Translate("ExportAsImage"), LanguageCatalog.Translate("ExportAsImageTip") , this);
        }
        
        // Shows the preferences view. 
        void PreferencesClick()
        {
            Preferences.ShowPreferences();
        }
        
        // Show the info description as we mouse over the menu option.  
        void PreferencesMouseEnter( )
        {
            ToolTip.ShowToolTip(LanguageCatalog.Translate("Preferences"), LanguageCatalog.Translate("PreferencesTip") , this);
        }

        // View the user manual. 
        void ManualClick()
        {
            if (Application.platform == RuntimePlatform.OSXPlayer)
            {
                // On macOS this opens the working folder, not the manual file.
                Process.Start(StoragePaths.CurrentWorkingPath);
                return;
            }
            Process.Start(_manualPath);
        }

        // Show the info description as we mouse over the menu option.  
        void ManualMouseEnter( )
        {
            if (Application.platform == RuntimePlatform.OSXPlayer)
            {
                ToolTip.ShowToolTip(LanguageCatalog.Translate("ViewManualOSX"), LanguageCatalog.Translate("ViewManualOSXTip"), this);
            }
            else
            {
                ToolTip.ShowToolTip(LanguageCatalog.Translate("ViewManual"), LanguageCatalog.Translate("ViewManualTip"), this);
            }
        }

        public void AboutClick()
        {
            //First hide this menu.
            HideMainMenu();
            About.ShowAbout = true;
        }
        
        public void AboutMouseEnter( )
        {
            ToolTip.ShowToolTip(LanguageCatalog.Translate("CreditsAndInfo"), LanguageCatalog.Translate("CreditsAndInfoTip") , this);
        }

        public void ExitClick()
        {
            Application.Quit();
        }
        public void ExitMouseEnter( )
        {
            ToolTip.ShowToolTip(LanguageCatalog.Translate("Exit"), LanguageCatalog.Translate("ExitTip") , this);
        }
        
        // Clear the description for the info window as we mouse out of the main menu panel. 
        public void ResetMouseOver()
        {
            ToolTip.RemoveToolTip(this);
        }
        
        private void HideMainMenu ()
        {
            ShowMainMenu = false;
            // Runs the show/hide transition right away instead of waiting for the next frame, so
            // the menu is already slid out when the caller opens the next view.
            _hidingMainMenu = true;
            Update();
            _hidingMainMenu = false;
        }

        private void PlayModeChanged(object sender, EventArgs e)
        {
            SetValue("TextureTint", AppBootstrap.Session.MapTint);
        }
    }
}
