/*
 * Runs one dialog that both saves and loads maps; the public static flags ShowSaveLoad and
 * SaveMode drive it, and Update polls them every frame to show the window, freeze the canvas and
 * translate its labels. The Saves list mirrors the loader's list and is rebuilt on each
 * SaveListChanged event, which also restarts the autosave countdown and clears
 * DungeonBuilderMainView.Saving. Manual saves and timed autosaves both pass a filtered placeable
 * list, the groups and the map settings to the loader's save coroutine. Loading is a coroutine
 * that clears the canvas, applies the saved settings and adds placeables in per-frame chunks
 * before it restores groups and closes.
 */
using MarkLight;
using MarkLight.Views.UI;
using Model.Domain;
using Model.Enums;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Debug = UnityEngine.Debug;

// ReSharper disable once CheckNamespace
namespace View.Views
{    
    public class SaveLoad : UIView
    {
        /// <summary>
        /// Public and static, so they can be set without a reference to this view; Update copies
        /// them into IsVisible and SaveModeEnabled every frame.
        /// </summary>
        public static bool ShowSaveLoad;
        public static bool SaveMode;

        public _Color MapColor = new _Color();
        public _string NewSaveName = new _string();
        public _bool SaveModeEnabled = new _bool();
        public _bool SaveAllowed = new _bool();
        public _bool LoadOrDeleteAllowed = new _bool();
        public _bool AwaitingDeleteConfirmation = new _bool();

        public _string HeaderText = new _string();
        public _string LabelNewSaveName = new _string();
        public _string LabelOrOverride = new _string();
        public _string LabelDelete = new _string();
        public _string LabelConfirm = new _string();
        public _string LabelCancel = new _string();
        public _string LabelLoad = new _string();
        public _string LabelSave = new _string();
        public _string LabelYouCanViewFiles = new _string();
        public _string LabelRightHere = new _string();

        /// <summary>
        /// Autosave countdown, restarted for the full interval in Initialize, LoadClicked and
        /// SavesChanged; AutoSave itself does not restart it.
        /// </summary>
        private CountdownTimer _autoSaveTimer = CountdownTimer.CreateLinked();
        /// <summary>
        /// This default is replaced in Initialize by a positive session autosave interval, in minutes.
        /// </summary>
        private int _autoSaveTimeBetweenSaves = 5;

        public MarkLight.Views.UI.List SaveList;
        /// <summary>
        /// Local copy of AppBootstrap.Loader.Saves, cleared and refilled in SavesChanged; its
        /// SelectedItem feeds the name box, loading and deleting.
        /// </summary>
        public ObservableList<MapSaveInfo> Saves = new ObservableList<MapSaveInfo>();
        
        public override void Initialize()
        {
            MapColor.Value = AppBootstrap.Session.MapColor;

            HeaderText.Value = SaveMode ? "Save Map" : "Load Map";

            // Only a positive session value replaces the 5-minute default, so the timer is never
            // started with a zero or negative span.
            if (AppBootstrap.Session.MinutesBetweenAutoSaves > 0)
                _autoSaveTimeBetweenSaves = AppBootstrap.Session.MinutesBetweenAutoSaves;

            // Subscribing and then calling the handler once by hand fills the list before any
            // loader event arrives.
            AppBootstrap.Loader.SaveListChanged += SavesChanged;
            SavesChanged(null, null);

            _autoSaveTimer.Elapsed += AutoSave;
            _autoSaveTimer.StartIn(TimeSpan.FromMinutes(_autoSaveTimeBetweenSaves));

            base.Initialize();
        }

        private void CloseWindow()
        {
            ShowSaveLoad = false;
            CanvasManager.UnFreeze(this);
        }

        /// <summary>
        /// Runs when the name box changes: it sanitizes the text, syncs the list selection with a
        /// save of the same name and updates SaveAllowed.
        /// </summary>
        public void NewSaveNameChanged()
        {
            var validText = FileNameSanitizer.MakeFileNameSafe(NewSaveName.Value);

            // When sanitizing alters the text, the cleaned text is written back and this call
            // stops, so SaveAllowed keeps its old value on this pass.
            if (validText != NewSaveName.Value)
            {
                NewSaveName.Value = validText;
                return;
            }

            // An exact, case-sensitive name match selects that save and scrolls the list to it.
            var matchingItem = Saves.Where(x => x.SaveName == NewSaveName.Value).FirstOrDefault();
            if (matchingItem != null)
            {
                Saves.SelectedItem = matchingItem;
                Saves.ScrollTo(Saves.SelectedItem);
            }
            else if(Saves.SelectedIndex >= 0)
            {
                SaveList.SelectItem(Saves.SelectedItem);
            }

            // Any non-empty name enables saving; a name of only spaces passes this check unless
            // the sanitizer removed them.
            SaveAllowed.Value = !string.IsNullOrEmpty(NewSaveName.Value);
        }

        public void SaveClicked()
        {
            DungeonBuilderMainView.Saving = true;
            // Templates in the Debug category and the marker placeables named [Debug Position],
            // [Snap Position] and [Corner Position] are left out of what is saved.
            StartCoroutine(
                AppBootstrap.Loader.StartSaveRoutine(
                    NewSaveName.Value, 
                    ViewModelMaster.MapCanvasViewModel.GetPlaceablesListNoAutoSize().Where(
                        x => x.Template.Category != "Debug" && x.Name != "[Debug Position]" && x.Name != "[Snap Position]" && x.Name != "[Corner Position]").ToList(),
                    PlaceableGroup.GetAll(),
                    AppBootstrap.Session.BuildMapSettings(),
                    true));
            // The window closes at once while the save coroutine keeps running on this view.
            CloseWindow();
        }

        /// <summary>
        /// Timer handler that mirrors SaveClicked, but it passes a null name and false as the last
        /// argument, and it leaves the window open or closed as it was.
        /// </summary>
        private void AutoSave(object sender, EventArgs e)
        {
            DungeonBuilderMainView.Saving = true;
            StartCoroutine(
                AppBootstrap.Loader.StartSaveRoutine(
                    null, 
                    ViewModelMaster.MapCanvasViewModel.GetPlaceablesListNoAutoSize().Where(
                        x => x.Template.Category != "Debug" && x.Name != "[Debug Position]" && x.Name != "[Snap Position]" && x.Name != "[Corner Position]").ToList(),
                    PlaceableGroup.GetAll(),
                    AppBootstrap.Session.BuildMapSettings(),
                    false));
        }

        public void LoadClicked()
        {
            // Restarts the countdown so the interval is measured from this load.
            _autoSaveTimer.StartIn(TimeSpan.FromMinutes(_autoSaveTimeBetweenSaves));
            StartCoroutine(LoadSlowly(Saves.SelectedItem));
        }

        /// <summary>
        /// Spreads the load over frames: each yield return null resumes on the next frame, which
        /// lets the wait cursor show before the blocking LoadSave call and splits the placeable
        /// adds into chunks.
        /// </summary>
        public IEnumerator LoadSlowly(MapSaveInfo saveToLoad)
        {
            ShowSaveLoad = false;
            AppBootstrap.Session.IsLocked.Value = false;
            CursorManager.SetCursor(CursorType.Wait);
            yield return null;

            var mapSave = AppBootstrap.Loader.LoadSave(saveToLoad);
            ViewModelMaster.MapCanvasViewModel.DeleteAllPlaceables();
            AppBootstrap.Session.ApplyMapSettings(mapSave.MapSettings);
            yield return null;
            MapCanvasScrollView.Instance.ZoomAllTheWayOut();
            yield return null;
            
            // A save without placeables yields an empty list; a CustomScale of 0 is treated as
            // unset and becomes 1.
            var placeables = mapSave.Placeables ?? new List<Placeable>();
            foreach (var placeable in placeables.Where(p => p.CustomScale == 0))
                placeable.CustomScale = 1;

            // Text placeables get a default image path and color when these are missing, then join
            // the same list as the other placeables.
            if (mapSave.TextPlaceables != null)
            {
                foreach (var textPlaceable in mapSave.TextPlaceables)
                {
                    if (textPlaceable.ImagePath == null) textPlaceable.ImagePath = "Art/Decorate/Text";
                    if (textPlaceable.Color == null) textPlaceable.Color = "#444444";
                    placeables.Add(textPlaceable);
                }
            }

            yield return null;

            // The first placeable of each distinct Name goes first, five per frame, and is taken
            // out of the main list; for example, 12 distinct names give chunks of 5 and 5 inside
            // the loop and a final 2 after it.
            var allUniquePlaceables = placeables.GroupBy(p => p.Name).Select(grp => grp.First()).ToList();
            var uniqueChunk = new List<Placeable>();
            const int chunkSize = 5;
            var chunkCount = 0;
            for (var i = 0; i < allUniquePlaceables.Count; i++)
            {
                placeables.Remove(allUniquePlaceables[i]);
                uniqueChunk.Add(allUniquePlaceables[i]);

                if (++chunkCount == chunkSize)
                {
                    ViewModelMaster.MapCanvasViewModel.SetPlaceables(uniqueChunk, false, true);
                    uniqueChunk.Clear();
                    chunkCount = 0;
                    yield return null;
                }
            }
            if (chunkCount > 0)
            {
                ViewModelMaster.MapCanvasViewModel.SetPlaceables(uniqueChunk, false, true);
            }

            // The rest go 100 per frame: 250 left gives 100, 100 and then 50 in the else branch;
            // exactly 200 gives 100 and then 100 via else; none left gives one call with an empty
            // list.
            var moreToAdd = true;
            while (moreToAdd)
            {
                if (placeables.Count > 100)
                {
                    var chunk = placeables.GetRange(0, 100);
                    ViewModelMaster.MapCanvasViewModel.SetPlaceables(chunk, false, true);
                    placeables.RemoveRange(0,100);
                }
                else
                {
                    ViewModelMaster.MapCanvasViewModel.SetPlaceables(placeables, false, true);
                    moreToAdd = false;
                }
                yield return null;
            }
            // Groups are restored only after every placeable is on the canvas.
            if (mapSave.Groups != null) PlaceableGroup.InitializeGroups(mapSave.Groups);
            CursorManager.SetCursor(CursorType.Normal);

            CloseWindow();
        }

        public void DeleteClicked()
        {
            AwaitingDeleteConfirmation.Value = true;
        }

        /// <summary>
        /// Deleting takes two steps: DeleteClicked only sets the confirmation state, and the loader
        /// deletes here; SaveItemSelected also clears the state whenever the selection changes.
        /// </summary>
        public void ConfirmDeleteClicked()
        {
            if(Saves.SelectedItem != null)
                AppBootstrap.Loader.DeleteSaveInfo(Saves.SelectedItem);
            AwaitingDeleteConfirmation.Value = false;
        }

        public void SaveItemSelected()
        {
            // A null selection empties the name box; Load and Delete are allowed only while
            // SelectedIndex is zero or more.
            NewSaveName.Value = (Saves.SelectedItem != null) ? Saves.SelectedItem.SaveName : string.Empty;
            LoadOrDeleteAllowed.Value = Saves.SelectedIndex >= 0;
            AwaitingDeleteConfirmation.Value = false;
        }

        private void DirectoryLinkClicked()
        {
            // Opens the full path of the save directory with the operating system's default
            // handler for it.
            System.Diagnostics.Process.Start(Path.GetFullPath(AppBootstrap.Loader.SaveDirectory));
        }

        public void LinkMouseEnter()
        {
            CursorManager.SetCursor(CursorType.Link);

            ToolTip.ShowToolTip("Map Image Directory:", 
                Path.GetFullPath(AppBootstrap.Loader.SaveDirectory),
                this);
        }

        public void LinkMouseExit()
        {
            CursorManager.SetCursor(CursorType.Normal);

            ResetTooltip();
        }

        private void ResetTooltip()
        {
            ToolTip.RemoveToolTip(this);
        }

        /// <summary>
        /// On the first frame that ShowSaveLoad is on while the view is still hidden, this
        /// translates the labels, freezes the canvas and refreshes the color once; after that,
        /// visibility simply follows the flag.
        /// </summary>
        private void Update()
        {
            if (!IsVisible.Value && ShowSaveLoad)
            {
                UpdateLabels();
                CanvasManager.Freeze(this);
                MapColor.Value = AppBootstrap.Session.MapColor;
            }

            SaveModeEnabled.Value = SaveMode;
            IsVisible.Value = ShowSaveLoad;

            // Escape closes the window only while it is visible.
            if (IsVisible && Input.GetKeyUp(KeyCode.Escape))
            {
                CloseWindow();
            }
        }

        private void UpdateLabels()
        {
            // This replaces the fixed English header set in Initialize with translated text each
            // time the window opens.
            HeaderText.Value = SaveMode ? "SaveMap".Translate() : "LoadMap".Translate();
            LabelNewSaveName.Value = "NewSaveName".Translate();
            LabelOrOverride.Value = "OverwriteExistingSave".Translate();
            LabelDelete.Value = "Delete".Translate();
            LabelConfirm.Value = "Confirm".Translate();
            LabelCancel.Value = "Cancel".Translate();
            LabelLoad.Value = "Load".Translate();
            LabelSave.Value = "Save".Translate();
            LabelYouCanViewFiles.Value = "YouCanViewYourSaves".Translate();
            LabelRightHere.Value = "RightHere".Translate();
        }
        
        /// <summary>
        /// Handles loader list changes and is also called once from Initialize; after the refill,
        /// SaveItemSelected re-evaluates the selection.
        /// </summary>
        private void SavesChanged(object sender, EventArgs e)
        {
            Saves.Clear();
            Saves.AddRange(AppBootstrap.Loader.Saves);
            SaveItemSelected();
            _autoSaveTimer.StartIn(TimeSpan.FromMinutes(_autoSaveTimeBetweenSaves));
            // Clears the flag that SaveClicked and AutoSave set before they start saving.
            DungeonBuilderMainView.Saving = false;
        }
    }
}
