/*
 * Covers saving, loading, deleting and autosaving maps, plus the map settings and preferences
 * dialogs, on the live main scene. Maps are built with Place, which drives the canvas pointer the
 * way a drag does, and BuildMap; saves go either through the SaveLoad dialog and FramesUntil, or
 * straight through SaveManager.StartSaveRoutine, whose enumerator is run to the end so the file is
 * written before the next line. Because the scene, settings file, save folder and save list are
 * shared with the other tests, most tests put them back in finally, and ClearMap returns the map
 * to the A3 defaults that later assertions expect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Model.Domain;
using Model.Enums;
using UnityEngine;
using View.Views;
using Xunit;
using static Tests.TestApp;

namespace Tests
{
    /// <summary>
    /// Saving, loading, deleting and autosaving maps, the map settings and the preferences, through
    /// the views as the main scene has them. Maps are saved in the test folder (TestApp).
    /// </summary>
    public class MapsAndSettingsTests
    {
        static MapSettingsController Session => AppBootstrap.Session;
        static SaveManager Loader => AppBootstrap.Loader;
        static PlacementController Map => ViewModelMaster.MapCanvasViewModel;
        /// <summary>
        /// The first live behaviour of that type in the scene.
        /// </summary>
        static T View<T>() where T : MonoBehaviour => EngineLoop.Behaviours.OfType<T>().First();
        /// <summary>
        /// Save files are named after the save with an .xml extension, inside whatever folder the
        /// loader currently uses; that folder follows the session's save path.
        /// </summary>
        static string SavePath(string name) => Path.Combine(Loader.SaveDirectory, name + ".xml");

        /// <summary>
        /// xUnit builds a new instance for each test, so TestApp.Start runs before every test here.
        /// </summary>
        public MapsAndSettingsTests()
        {
            TestApp.Start();
        }

        // As the canvas does with the pointer over the map: the piece chosen in its menu, a press
        // at one point, a release at the other.
        static void Place(PlaceableBrowserBase menu, ToolsSubMenu tab, string name, float x, float y, float toX, float toY)
        {
            var tools = ViewModelMaster.ToolsMenuViewModel;
            // The open tab is restored at the end so a placement leaves the tools menu as it found
            // it.
            var openTab = tools.SelectedSubMenu;
            tools.SelectedSubMenu = tab;
            // First throws if the menu's filtered list has no piece of that name.
            menu.SelectedPlaceable = menu.FilteredPlaceables.First(t => t.Name == name);
            Map.IsPreviewBlocked = false;
            Map.SetPointerPosition(x, y);
            // Press at the start, move, then commit. Equal points place a single piece, while the
            // floor drag in BuildMap covers an area and lays four floors, as the count of Stone
            // Floor names in the save shows.
            Map.BeginDragIfAllowed();
            Map.SetPointerPosition(toX, toY);
            Map.CommitPendingIfAllowed();
            // The choice is cleared after the commit so later pointer moves cannot place another
            // piece.
            menu.SelectedPlaceable = null;
            tools.SelectedSubMenu = openTab;
        }

        /// <summary>A floor, a table, a character and a text, the table and character grouped.</summary>
        static PlaceableGroup BuildMap()
        {
            Place(ViewModelMaster.BuildMenuViewModel, ToolsSubMenu.BuildOrSummon, "Stone Floor", 1000, 1000, 1300, 1200);
            Place(ViewModelMaster.DecorateMenuViewModel, ToolsSubMenu.DecorateOrRoll, "Wooden Table", 1500, 1500, 1500, 1500);
            Place(ViewModelMaster.DecorateMenuViewModel, ToolsSubMenu.DecorateOrRoll, "Adventurer", 2000, 1800, 2000, 1800);
            Place(ViewModelMaster.DecorateMenuViewModel, ToolsSubMenu.DecorateOrRoll, "Text", 1900, 1500, 1900, 1500);
            var group = new PlaceableGroup();
            // The group holds the ids of everything but the floors and the text, which is the
            // table and the adventurer. Together with the four floors that makes seven placeables
            // on the map.
            group.SetItems(Map.PlaceablesOnMap().Where(p => p.Name != "Stone Floor" && p.Name != "Text").Select(p => p.Id).ToList());
            Host.Program.Frames(2);
            return group;
        }

        static void ClearMap()
        {
            // A3 (4960 × 3508), colour #F7F4ED and no texture are what the map settings test
            // expects to see restored after Cancel.
            Map.ClearAllPlaceables();
            MapFactory.CreateNewMap();
            Session.ApplyMapSettings(new MapSettingContainer { MapSizeX = 4960, MapSizeY = 3508, MapColor = "#F7F4ED", MapTexture = "None" });
            Host.Program.Frames(2);
        }

        /// <summary>
        /// The tree's first line is skipped and the rest trimmed and sorted, so two maps compare
        /// equal whatever order their pieces were made in.
        /// </summary>
        static List<string> MapTree() =>
            Run("tree Placeables").Split('\n').Skip(1).Select(l => l.Trim()).OrderBy(l => l).ToList();

        // Saves are written on a thread, so this waits on the clock as well as on frames.
        static void FramesUntil(Func<bool> done)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            // Frames are stepped for at most ten seconds; the final assert then fails instead of
            // the loop spinning forever.
            while (!done() && clock.Elapsed.TotalSeconds < 10)
                Host.Program.Frames(1);
            Assert.True(done());
        }

        static void SaveThroughDialog(string typedName)
        {
            Run("call MainMenu.SaveAsClick");
            Host.Program.Frames(1);
            View<SaveLoad>().NewSaveName.Value = typedName;
            View<SaveLoad>().SaveClicked();
            // The dialog's save runs past SaveClicked, so the helper returns only once Saving has
            // cleared.
            FramesUntil(() => !DungeonBuilderMainView.Saving);
        }

        /// <summary>
        /// The dialog entry is matched by name, not by object, with the save passed in.
        /// </summary>
        static void Select(MapSaveInfo save) => View<SaveLoad>().Saves.SelectedItem = View<SaveLoad>().Saves.First(s => s.SaveName == save.SaveName);

        [Fact]
        public void SaveAsWritesTheMapToItsFileAndCtrlSSavesItAgain()
        {
            try
            {
                BuildMap();
                var saveLoad = View<SaveLoad>();

                Run("call MainMenu.SaveAsClick");
                Host.Program.Frames(1);
                Assert.True(saveLoad.IsVisible.Value);
                Assert.True(saveLoad.SaveModeEnabled.Value);
                Assert.Equal("Save map", saveLoad.HeaderText.Value);
                saveLoad.NewSaveName.Value = "Keep/";
                // Setting the name trims the trailing invalid "/" at once.
                Assert.Equal("Keep", saveLoad.NewSaveName.Value);
                Assert.True(saveLoad.SaveAllowed.Value);
                saveLoad.SaveClicked();
                // Saving is already set when SaveClicked returns, and one frame later the spinner
                // has faded in.
                Assert.True(DungeonBuilderMainView.Saving);
                Host.Program.Frames(1);
                Assert.True(View<DungeonBuilderMainView>().SaveSpinner.Alpha.Value > 0f);
                FramesUntil(() => !DungeonBuilderMainView.Saving);

                var text = File.ReadAllText(SavePath("Keep"));
                Assert.Equal("Keep", Loader.SelectedSave.SaveName);
                Assert.Equal("Keep", saveLoad.Saves.First().SaveName);
                Assert.False(saveLoad.IsVisible.Value);
                // One save of BuildMap's map holds four Stone Floor names, one for each floor the
                // drag laid.
                Assert.Equal(4, CountOf(text, "<Name>Stone Floor</Name>"));
                Assert.Contains("xsi:type=\"PlaceableCharacter\"", text);
                Assert.Contains("<Text>Custom Text</Text>", text);
                Assert.Contains("<MapColor>#F7F4ED</MapColor>", text);
                // Saving under a new name adds exactly one entry for it.
                Assert.Single(Loader.Saves, s => s.SaveName == "Keep");

                // Ctrl+S saves the named map again without the dialog.
                Place(ViewModelMaster.DecorateMenuViewModel, ToolsSubMenu.DecorateOrRoll, "Wooden Table", 2500, 2500, 2500, 2500);
                // Control is held around S so the key counts as Ctrl+S; it saves under the
                // selected name without opening the dialog.
                Run("hold LeftControl");
                Run("key S");
                Run("release LeftControl");
                Assert.False(saveLoad.IsVisible.Value);
                FramesUntil(() => !DungeonBuilderMainView.Saving);
                // Two tables, the first and the one just placed, show that the same file was
                // rewritten; the entry count stays at one.
                Assert.Equal(2, CountOf(File.ReadAllText(SavePath("Keep")), "<Name>Wooden Table</Name>"));
                Assert.Single(Loader.Saves, s => s.SaveName == "Keep");
            }
            finally
            {
                ClearMap();
            }
        }

        /// <summary>
        /// Removing every occurrence and dividing the lost length by the part's length counts them:
        /// 100 characters holding two 10-character parts leave 80, and (100 − 80) / 10 = 2.
        /// </summary>
        static int CountOf(string text, string part) => (text.Length - text.Replace(part, "").Length) / part.Length;

        [Fact]
        public void LoadClearsTheMapAndPutsBackPlaceablesGroupsAndSettings()
        {
            try
            {
                var group = BuildMap();
                // The settings are changed before the snapshot and the save so that the load must
                // bring them back.
                Session.ApplyMapSettings(new MapSettingContainer { MapSizeX = 3000, MapSizeY = 2000, MapColor = "#336699", MapTexture = "Paper 2" });
                var before = MapTree();
                SaveThroughDialog("Load test");
                // Kept now because saving "Other" below moves the selection.
                var saved = Loader.SelectedSave;

                ClearMap();
                Place(ViewModelMaster.DecorateMenuViewModel, ToolsSubMenu.DecorateOrRoll, "Wooden Table", 100, 100, 100, 100);
                SaveThroughDialog("Other");
                // Play mode is switched on so the load can be shown to leave it (asserted below).
                Session.IsLocked.Value = true;
                Run("call MainMenu.LoadClick");
                Host.Program.Frames(1);
                Select(saved);
                Run("call SaveLoad.LoadClicked");
                // The save list changes before the load reads its save, as a finished autosave does.
                Loader.DeleteSaveInfo(Loader.SelectedSave);
                // Ten frames let the load clear the map and rebuild it.
                Host.Program.Frames(10);

                Assert.Equal(before, MapTree());
                Assert.Equal(7, Map.PlaceablesOnMap().Count());
                var loadedGroup = PlaceableGroup.GetAll().Single();
                // The loaded group keeps the saved group's id and items, not just its shape.
                Assert.Equal(group.Id, loadedGroup.Id);
                Assert.Equal(group.Items.OrderBy(i => i), loadedGroup.Items.OrderBy(i => i));
                Assert.Equal(3000, Session.MapSizeX.Value);
                // Colours are compared as hex strings.
                Assert.Equal("#336699", ColorHelper.ColorToRgbHex(Session.MapColor.Value));
                Assert.Equal("Paper 2", Session.MapTexture.Value);
                Assert.False(Session.IsLocked.Value);
                Assert.Equal("Load test", Loader.SelectedSave.SaveName);
            }
            finally
            {
                ClearMap();
            }
        }

        [Fact]
        public void DeleteAsksForConfirmationThenRemovesTheFileAndTheEntry()
        {
            SaveThroughDialog("Delete me");
            var saveLoad = View<SaveLoad>();
            Run("call MainMenu.LoadClick");
            Host.Program.Frames(1);
            // The save just written is the selected one and is picked in the load list.
            Select(Loader.SelectedSave);

            // Delete only asks first; the file must still exist until the second step confirms.
            saveLoad.DeleteClicked();
            Assert.True(saveLoad.AwaitingDeleteConfirmation.Value);
            Assert.True(File.Exists(SavePath("Delete me")));
            saveLoad.ConfirmDeleteClicked();

            Assert.False(saveLoad.AwaitingDeleteConfirmation.Value);
            Assert.False(File.Exists(SavePath("Delete me")));
            Assert.DoesNotContain(saveLoad.Saves, s => s.SaveName == "Delete me");
            // The selection is cleared because the selected save was the one deleted.
            Assert.Null(Loader.SelectedSave);
            Run("key Escape");
        }

        [Fact]
        public void AutosaveWaitsTheDefaultFiveMinutesWithoutASettingThenSavesAndRearms()
        {
            // The view's timer and its end time are private, so they are read through reflection;
            // moving the end time lets the test fire the autosave without waiting minutes.
            var timer = typeof(SaveLoad).GetField("_autoSaveTimer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(View<SaveLoad>());
            var endTime = typeof(CountdownTimer).GetField("timerEndTime", BindingFlags.Instance | BindingFlags.NonPublic);
            var current = Loader.SelectedSave;
            // An autosave left by an earlier test is removed so the file check starts false.
            File.Delete(SavePath("Autosave"));
            try
            {
                // The test settings have no MinutesBetweenAutoSaves: the view's five minutes apply.
                var due = (DateTime)endTime.GetValue(timer) - DateTime.Now;
                // The range is 4 to 5, not exactly 5, because some time has passed since the timer
                // was armed.
                Assert.InRange(due.TotalMinutes, 4, 5);
                Host.Program.Frames(10);
                Assert.False(File.Exists(SavePath("Autosave")));

                // An end time one second in the past makes the timer due on the next frames.
                endTime.SetValue(timer, DateTime.Now.AddSeconds(-1));
                FramesUntil(() => File.Exists(SavePath("Autosave")) && !DungeonBuilderMainView.Saving);

                Assert.Contains("<MapSettings>", File.ReadAllText(SavePath("Autosave")));
                // The autosave writes its own file but leaves the selected save as it was.
                Assert.Same(current, Loader.SelectedSave);
                Assert.Contains(View<SaveLoad>().Saves, s => s.SaveName == "Autosave");
                // After firing, the timer is armed again for the same interval.
                Assert.InRange(((DateTime)endTime.GetValue(timer) - DateTime.Now).TotalMinutes, 4, 5);
                // More frames with no save running show that the rearmed timer did not fire again
                // at once.
                Host.Program.Frames(10);
                Assert.False(DungeonBuilderMainView.Saving);
            }
            finally
            {
                // Removes the autosave entry from the loader's list as well, if one was made.
                var autosave = Loader.Saves.FirstOrDefault(s => s.SaveName == "Autosave");
                if (autosave != null)
                    Loader.DeleteSaveInfo(autosave);
            }
        }

        [Fact]
        public void MapSettingsChangeTheMapLiveCancelRestoresAndSaveIsUndoable()
        {
            var view = View<MapSettings>();
            // The background colour of this camera shows the map colour, checked after the colour
            // changes.
            var camera = Camera.allCameras.First(c => c.name == "CanvasCamera");
            try
            {
                Assert.True(view.IsInitialized);
                Run("call MainMenu.MapSettingsClick");
                Host.Program.Frames(1);
                Assert.True(view.IsVisible.Value);
                Assert.Equal("Map settings", view.HeaderText.Value);
                // The map starts as ClearMap left it, so the size list shows A3.
                Assert.Equal("A3", view.MapSizes.SelectedItem.Text);

                // Size entry 3 gives 7016 × 4960; orientation entry 1 swaps the two sides, giving
                // 4960 × 7016.
                Run("select MapSettings.MapSizes 3");
                Run("call MapSettings.MapSizeSelectionChanged");
                Assert.Equal(new[] { 7016, 4960 }, new[] { Session.MapSizeX.Value, Session.MapSizeY.Value });
                Run("select MapSettings.MapOrientations 1");
                Run("call MapSettings.MapSizeSelectionChanged");
                Assert.Equal(new[] { 4960, 7016 }, new[] { Session.MapSizeX.Value, Session.MapSizeY.Value });
                // Entry 11 lets the sizes be typed: a width of 60000 is held at 50000, while a
                // height of 1234 is kept as typed.
                Run("select MapSettings.MapSizes 11");
                Run("call MapSettings.MapSizeSelectionChanged");
                Run("set MapSettings.MapWidth 60000");
                Run("set MapSettings.MapHeight 1234");
                Assert.Equal(new[] { 50000, 1234 }, new[] { Session.MapSizeX.Value, Session.MapSizeY.Value });

                // #336699 fills R with 0x33 = 51; setting G to 0 then turns the hex into #330099,
                // so the two inputs follow each other both ways.
                Run("set MapSettings.ColorHex #336699");
                Run("call MapSettings.ColorHexValueChanged");
                Assert.Equal("51", view.ColorR.Value);
                Run("set MapSettings.ColorG 0");
                Run("call MapSettings.ColorRgbValueChanged");
                Assert.Equal("#330099", view.ColorHex.Value);
                // One step from no texture gives "Paper 1", and the map's texture sprite shows it
                // a frame later.
                Run("call MapSettings.NextTextureClicked");
                Assert.Equal("Paper 1", Session.MapTexture.Value);
                Host.Program.Frames(1);
                Assert.Equal("#330099", ColorHelper.ColorToRgbHex(camera.backgroundColor));
                Assert.Contains("MapTexture at (25100.00, -717.00, -1000.00) sprite Paper 1", Run("tree MapTexture"));

                // Escape cancels, so size, colour and texture go back to their values from before
                // the dialog opened.
                Run("key Escape");
                Host.Program.Frames(1);
                Assert.False(view.IsVisible.Value);
                Assert.Equal(new[] { 4960, 3508 }, new[] { Session.MapSizeX.Value, Session.MapSizeY.Value });
                Assert.Equal("#F7F4ED", ColorHelper.ColorToRgbHex(Session.MapColor.Value));
                Assert.Equal("None", Session.MapTexture.Value);

                // A map of no paper size opens as Custom and keeps its size.
                Session.ApplyMapSettings(new MapSettingContainer { MapSizeX = 3000, MapSizeY = 2000, MapColor = "#F7F4ED", MapTexture = "None" });
                Run("call MainMenu.MapSettingsClick");
                Host.Program.Frames(1);
                Assert.Equal("Custom", view.MapSizes.SelectedItem.Text);
                Assert.Equal((3000, 2000), (view.MapWidth.Value, view.MapHeight.Value));
                Assert.Equal(3000, Session.MapSizeX.Value);
                // Size entry 1 gives a width of 3508, and Save makes the change a single undoable
                // step back to 3000.
                Run("select MapSettings.MapSizes 1");
                Run("call MapSettings.MapSizeSelectionChanged");
                Run("call MapSettings.Save");
                Host.Program.Frames(1);
                Assert.False(view.IsVisible.Value);
                Assert.Equal(3508, Session.MapSizeX.Value);
                ViewModelMaster.UndoRedoViewModel.Undo();
                Assert.Equal(3000, Session.MapSizeX.Value);
            }
            finally
            {
                ClearMap();
            }
        }

        [Fact]
        public void ReopeningMapSettingsInDemoModeShowsTheMapSizeAndOkKeepsIt()
        {
            // HostRun starts a second app apart from the shared TestApp, on a free port, and is
            // disposed when the using block ends.
            using (var app = new HostRun(StandIn.FreePort()))
            {
                app.Send("call LogIn.LogInClicked");
                // Until waits for the log-in view to hide before the menu commands are sent.
                app.Until("LogIn.IsVisible", v => v == "False");
                app.Send("wait 3", "key Escape", "call MainMenu.MapSettingsClick", "frames 2", "key Escape", "frames 2");
                // After an Escape, a Save and a reopening, the dialog must still show the demo's
                // custom entry with the map's 3496 × 2480 size.
                app.Send("call MainMenu.MapSettingsClick", "frames 2", "call MapSettings.Save", "frames 2", "call MainMenu.MapSettingsClick", "frames 2");
                Assert.Equal("Custom (not in the demo)", app.Show("MapSettings.MapSizes.SelectedItem.Text"));
                Assert.Equal(("3496", "2480"), (app.Show("MapSettings.MapWidth"), app.Show("MapSettings.MapHeight")));
            }
        }

        [Fact]
        public void NewMapClearsTheCanvasForgetsTheSaveAndLeavesPlayMode()
        {
            try
            {
                BuildMap();
                SaveThroughDialog("Before new");
                // Play mode is switched on so the new map can be shown to leave it.
                Run("call MainMenu.TogglePlayModeClick");
                Assert.True(Session.IsLocked.Value);

                Run("call MainMenu.NewClick");
                Host.Program.Frames(1);
                // New opens the same MapSettings view under a different header; the map is only
                // replaced once Save is clicked.
                Assert.Equal("New map settings", View<MapSettings>().HeaderText.Value);
                Run("select MapSettings.MapSizes 1");
                Run("call MapSettings.MapSizeSelectionChanged");
                Run("call MapSettings.Save");
                Host.Program.Frames(2);

                // The new map has no placeables, tree entries, groups or selected save, and has
                // the size of entry 1 (3508 × 2480).
                Assert.Empty(Map.PlaceablesOnMap());
                Assert.Empty(MapTree());
                Assert.Empty(PlaceableGroup.GetAll());
                Assert.Null(Loader.SelectedSave);
                Assert.False(Session.IsLocked.Value);
                Assert.Equal(new[] { 3508, 2480 }, new[] { Session.MapSizeX.Value, Session.MapSizeY.Value });
            }
            finally
            {
                // Play mode is cleared here too in case an assert stopped the test before the new
                // map did so.
                Session.IsLocked.Value = false;
                ClearMap();
            }
        }

        [Fact]
        public void PreferencesSaveWritesTheSettingsRelabelsAndARestartReadsThemBack()
        {
            var config = Path.Combine(TestApp.Folder, "dungeonbuilder.cfg");
            // The config text and the current save folder are kept so finally can put both back.
            var savedConfig = File.ReadAllText(config);
            var saveFolder = Session.SavePath;
            var newSaves = Path.Combine(TestApp.Folder, "other saves");
            var exports = Path.Combine(TestApp.Folder, "exports");
            Directory.CreateDirectory(newSaves);
            Directory.CreateDirectory(exports);
            var view = View<Preferences>();
            try
            {
                // A stored language without a file: the views show the untranslated keys.
                MapSettingsController.LanguageSetting.Value = "Missing";
                Assert.Equal("ExportMapAsImage", View<ExportImage>().LabelExportMapAsImage.Value);

                Run("call MainMenu.PreferencesClick");
                Host.Program.Frames(1);
                Assert.True(view.IsVisible.Value);
                Assert.Equal(saveFolder, view.SaveFolder.Value);
                // The dialog opens on English, a scale of 100 and play mode option 3.
                Assert.Equal("English", view.Languages.SelectedItem);
                Assert.Equal(100, view.UIScale.Value);
                Assert.Equal(3, view.PlayModeOptions.SelectedIndex);
                // Each preference is changed to a value that differs from the default, so the file
                // check below can see every one.
                Run("set Preferences.AutosaveInterval 7");
                Run("set Preferences.UIScale 150");
                Run($"set Preferences.SaveFolder {newSaves}");
                Run($"set Preferences.ExportFolder {exports}");
                Run("select Preferences.PlayModeOptions 2");
                Run("set Preferences.ShowPlaceableDebug true");
                Run("call Preferences.Save");
                Host.Program.Frames(2);

                Assert.False(view.IsVisible.Value);
                // After Save, English replaces the missing language and the label is translated
                // again.
                Assert.Equal("Export map as image", View<ExportImage>().LabelExportMapAsImage.Value);
                // A scale of 150 in the dialog becomes a factor of 1.5, applied to the main view's
                // scaling region.
                Assert.Equal(1.5f, DpiScaling.ScaleFactor);
                Assert.Equal(new Vector3(1.5f, 1.5f, 1f), View<DungeonBuilderMainView>().ScalingRegion.Scale.Value);
                Assert.Equal(newSaves, Loader.SaveDirectory);
                // The settings file is written with lowercase keys, one "key: value" per line.
                var lines = File.ReadAllLines(config);
                Assert.Contains("selectedlanguage: English", lines);
                Assert.Contains("minutesbetweenautosaves: 7", lines);
                Assert.Contains("overrideuiscale: 1.5", lines);
                Assert.Contains($"customsavepath: {newSaves}", lines);
                Assert.Contains($"customexportpath: {exports}", lines);
                // Play mode option 2 turns character sight on, and the restarted read below shows
                // it leaves AutoToggleLowerAlternatives off.
                Assert.Contains("enableplayercharactersight: True", lines);
                Assert.Contains("showplaceabledebuginfo: True", lines);

                // A new controller over a new SettingsStore reads the file afresh, as a restart
                // would.
                var restarted = new MapSettingsController(new SettingsStore());
                Assert.Equal(7, restarted.MinutesBetweenAutoSaves);
                Assert.Equal(1.5f, restarted.UIScaleOverride);
                Assert.Equal(newSaves, restarted.SavePath);
                Assert.Equal(exports, restarted.ExportPath);
                Assert.True(restarted.PlayerCharacterSight);
                Assert.False(restarted.AutoToggleLowerAlternatives);
                Assert.True(restarted.ShowPlaceableDebugInfo);
            }
            finally
            {
                // The old preferences are saved back through the dialog so the live state resets,
                // and then the original file text is written over what that save produced.
                Run("call MainMenu.PreferencesClick");
                Host.Program.Frames(1);
                Run($"set Preferences.SaveFolder {saveFolder}");
                Run("set Preferences.ExportFolder");
                Run("set Preferences.UIScale 0");
                Run("select Preferences.PlayModeOptions 3");
                Run("set Preferences.ShowPlaceableDebug false");
                Run("call Preferences.Save");
                Host.Program.Frames(2);
                File.WriteAllText(config, savedConfig);
            }
        }

        [Fact]
        public void TypedSaveNamesAreTrimmedOfInvalidCharactersAndPickTheSaveOfThatName()
        {
            SaveThroughDialog("Existing");
            var saveLoad = View<SaveLoad>();
            Run("call MainMenu.SaveAsClick");
            Host.Program.Frames(1);

            // Both ends are trimmed, and the trimmed name selects the existing save of that name.
            saveLoad.NewSaveName.Value = "/Existing/";
            Assert.Equal("Existing", saveLoad.NewSaveName.Value);
            Assert.Equal("Existing", saveLoad.Saves.SelectedItem.SaveName);
            Assert.True(saveLoad.SaveAllowed.Value);

            // Only the ends are trimmed; a name that is all invalid characters cannot be saved.
            saveLoad.NewSaveName.Value = "a/b";
            Assert.Equal("a/b", saveLoad.NewSaveName.Value);
            saveLoad.NewSaveName.Value = "//";
            // "//" trims to the empty string, which cannot be saved.
            Assert.Equal("", saveLoad.NewSaveName.Value);
            Assert.False(saveLoad.SaveAllowed.Value);
            Run("key Escape");

            // The save routine trims as well, and a missing name saves as the autosave.
            var routine = Loader.StartSaveRoutine("/Trimmed/", new List<Placeable>(), new List<PlaceableGroup>(), Session.BuildMapSettings(), false);
            while (routine.MoveNext()) { }
            Assert.True(File.Exists(SavePath("Trimmed")));
            // A null name saves under "Autosave".
            routine = Loader.StartSaveRoutine(null, new List<Placeable>(), new List<PlaceableGroup>(), Session.BuildMapSettings(), false);
            while (routine.MoveNext()) { }
            Assert.True(File.Exists(SavePath("Autosave")));
            // Every save this test made is removed from the list.
            foreach (var name in new[] { "Trimmed", "Autosave", "Existing" })
                Loader.DeleteSaveInfo(Loader.Saves.First(s => s.SaveName == name));
        }

        [Fact]
        public void SavesGoToTheCustomFolderWhenWritableAndOtherwiseToTheDefaultFolder()
        {
            var custom = Session.SavePath;
            var blocker = Path.Combine(TestApp.Folder, "a file");
            File.WriteAllText(blocker, "");
            // The setter is not public, so it is fetched with GetSetMethod(true) and invoked
            // through reflection.
            var setSavePath = typeof(MapSettingsController).GetProperty("SavePath").GetSetMethod(true);
            try
            {
                Assert.Equal(custom, Loader.SaveDirectory);

                // A folder that cannot be made (its parent is a file) falls back to My Maps.
                setSavePath.Invoke(Session, new object[] { Path.Combine(blocker, "saves") });
                // A path under a file cannot be made a folder, so the loader falls back to "My
                // Maps" in the data path.
                Assert.Equal(StoragePaths.DungeonBuilderDataPath + "/My Maps", Loader.SaveDirectory);
                // The fallback folder is listed, so "Listed" does not appear in the dialog's
                // saves.
                Assert.DoesNotContain(View<SaveLoad>().Saves, s => s.SaveName == "Listed");

                // Switching away and back again rereads the folder, so the file written into the
                // custom folder now shows in the list.
                setSavePath.Invoke(Session, new object[] { custom });
                File.WriteAllText(Path.Combine(custom, "Listed.xml"), "");
                setSavePath.Invoke(Session, new object[] { Path.Combine(TestApp.Folder, "new saves") });
                // A save path that does not exist yet is created when it is set.
                Assert.True(Directory.Exists(Path.Combine(TestApp.Folder, "new saves")));
                setSavePath.Invoke(Session, new object[] { custom });
                Assert.Contains(View<SaveLoad>().Saves, s => s.SaveName == "Listed");
                Assert.False(File.Exists(Path.Combine(custom, "test.txt")));
            }
            finally
            {
                setSavePath.Invoke(Session, new object[] { custom });
                File.Delete(Path.Combine(custom, "Listed.xml"));
            }
        }

        [Fact]
        public void ASaveFileGivesBackEveryFieldCharactersTextsAndGroups()
        {
            var floor = PlaceableTemplate.ExistingMasters.Values.First(t => t.Name == "Stone Floor");
            var adventurer = PlaceableTemplate.ExistingMasters.Values.First(t => t.Name == "Adventurer");
            var text = PlaceableTemplate.ExistingMasters.Values.First(t => t.Name == "Text");
            // Every field gets a value other than its default, so a field lost in the file would
            // fail the comparison.
            var placeable = new Placeable(floor) { Position = new Vector3(10.5f, 20.25f, 3f), SnappedPosition = new Vector2(10.5f, 20f), Mirror = true, DeltaZ = 0.5f, ColourTint = "#112233", CustomScale = 1.5f, Notes = "note", Opacity = 0.75f, ManuallyHidden = true, BlocksLineOfSight = true };
            var character = new PlaceableCharacter(adventurer) { SightRadius = 7, PlayerCharacter = true, Position = new Vector3(1, 2, 3) };
            var label = new PlaceableText(text) { Text = "Hello", Color = "#AA0000", FontSize = 120, Width = 300, Height = 80, WrapText = false, TextAlignment = TextAlignment.Center };
            var group = new PlaceableGroup { Name = "Round trip", HideOnPlay = true };
            group.SetItems(new List<Guid> { placeable.Id, character.Id });
            var settings = new MapSettingContainer { MapSizeX = 1234, MapSizeY = 567, MapColor = "#0A0B0C", MapTexture = "Paper 1" };
            try
            {
                var routine = Loader.StartSaveRoutine("Round trip", new List<Placeable> { placeable, character, label }, new List<PlaceableGroup> { group }, settings, false);
                while (routine.MoveNext()) { }
                var text2 = File.ReadAllText(SavePath("Round trip"));
                Assert.Contains("xsi:type=\"PlaceableCharacter\"", text2);
                Assert.Contains("<TextPlaceables>", text2);

                // A registered group keeps its name to itself, so the saved one is let go first.
                group.Delete();
                // LoadSave reads the file back and also makes this save the selected one (asserted
                // below).
                var save = Loader.LoadSave(Loader.Saves.First(s => s.SaveName == "Round trip"));

                // Ids are kept, so each saved item is found again by its id.
                var p = save.Placeables.Single(x => x.Id == placeable.Id);
                Assert.Equal((placeable.Name, placeable.ImagePath, placeable.Position, placeable.SnappedPosition, true, 0.5f, "#112233", 1.5f, "note", 0.75f, true, true),
                    (p.Name, p.ImagePath, p.Position, p.SnappedPosition, p.Mirror, p.DeltaZ, p.ColourTint, p.CustomScale, p.Notes, p.Opacity, p.ManuallyHidden, p.BlocksLineOfSight));
                var c = Assert.IsType<PlaceableCharacter>(save.Placeables.Single(x => x.Id == character.Id));
                Assert.Equal((7, true, character.Position), (c.SightRadius, c.PlayerCharacter, c.Position));
                var t = save.TextPlaceables.Single();
                Assert.Equal((label.Id, "Hello", "#AA0000", 120f, 300, 80, false, TextAlignment.Center, label.ImagePath),
                    (t.Id, t.Text, t.Color, t.FontSize, t.Width, t.Height, t.WrapText, t.TextAlignment, t.ImagePath));
                var g = save.Groups.Single();
                Assert.Equal((group.Id, "Round trip", true), (g.Id, g.Name, g.HideOnPlay));
                Assert.Equal(group.Items, g.Items);
                Assert.Equal((1234, 567, "#0A0B0C", "Paper 1"), (save.MapSettings.MapSizeX, save.MapSettings.MapSizeY, save.MapSettings.MapColor, save.MapSettings.MapTexture));
                Assert.Equal("Round trip", Loader.SelectedSave.SaveName);
            }
            finally
            {
                // The group registry is emptied so the loaded group does not carry over into other
                // tests.
                PlaceableGroup.InitializeGroups(new List<PlaceableGroup>());
                Loader.DeleteSaveInfo(Loader.Saves.First(s => s.SaveName == "Round trip"));
            }
        }

        [Fact]
        public void SavedPathsUseTheInstallPlaceholderAndLoadingExpandsItAndTheOlderForms()
        {
            var template = PlaceableTemplate.ExistingMasters.Values.First(t => t.Name == "Stone Floor");
            var floors = new List<Placeable> { new Placeable(template), new Placeable(template) };
            // The template's image path is absolute, under the working folder.
            Assert.StartsWith(StoragePaths.CurrentWorkingPath + "/", template.ImagePath);
            var routine = Loader.StartSaveRoutine("Paths", floors, new List<PlaceableGroup>(), Session.BuildMapSettings(), false);
            while (routine.MoveNext()) { }
            var file = SavePath("Paths");
            var text = File.ReadAllText(file);
            // The working folder never appears in the file; both image paths use the
            // [InstallDirectory] placeholder instead.
            Assert.DoesNotContain(StoragePaths.CurrentWorkingPath, text);
            const string saved = "<ImagePath>[InstallDirectory]/custom/art/build/stone_floor.png";
            Assert.Equal(2, CountOf(text, saved));

            // Older saves name the folder "Custom" or use the user directory placeholder.
            var first = text.IndexOf(saved);
            // The first path is rewritten to the "Custom/" form and the second to the
            // [UserDirectory] form, and both must load as the template's own path.
            text = text.Substring(0, first) + "<ImagePath>Custom/art/build/stone_floor.png" + text.Substring(first + saved.Length);
            File.WriteAllText(file, text.Replace(saved, "<ImagePath>[UserDirectory]/custom/art/build/stone_floor.png"));
            var save = Loader.LoadSave(Loader.Saves.First(s => s.SaveName == "Paths"));
            Assert.All(save.Placeables, p => Assert.Equal(template.ImagePath, p.ImagePath));
            Loader.DeleteSaveInfo(Loader.Saves.First(s => s.SaveName == "Paths"));
        }

        [Fact]
        public void LoadingGivesTextsWithoutImageOrColourTheirDefaultsAZeroScaleOneAndAnEmptyMapColourGray()
        {
            var floor = new Placeable(PlaceableTemplate.ExistingMasters.Values.First(t => t.Name == "Stone Floor"));
            var label = new PlaceableText(PlaceableTemplate.ExistingMasters.Values.First(t => t.Name == "Text")) { Position = new Vector3(50, 60, 1) };
            var settings = Session.BuildMapSettings();
            // An empty map colour is saved so that loading must fill it in.
            settings.MapColor = "";
            var routine = Loader.StartSaveRoutine("Old map", new List<Placeable> { floor, label }, new List<PlaceableGroup>(), settings, false);
            while (routine.MoveNext()) { }
            var text = File.ReadAllText(SavePath("Old map"));
            // Only the text part loses its image path and its #404040 colour, and only the part
            // before it has its scale of 1 set to 0, so each edit reaches just the intended item.
            var textStart = text.IndexOf("<TextPlaceables>");
            var textPart = text.Substring(textStart);
            textPart = textPart.Remove(textPart.IndexOf("<ImagePath>"), textPart.IndexOf("</ImagePath>") + "</ImagePath>".Length - textPart.IndexOf("<ImagePath>"));
            textPart = textPart.Replace("<Color>#404040</Color>", "");
            File.WriteAllText(SavePath("Old map"), text.Substring(0, textStart).Replace("<CustomScale>1</CustomScale>", "<CustomScale>0</CustomScale>") + textPart);
            try
            {
                Run("call MainMenu.LoadClick");
                Host.Program.Frames(1);
                Select(Loader.Saves.First(s => s.SaveName == "Old map"));
                Run("call SaveLoad.LoadClicked");
                Host.Program.Frames(10);

                // The floor's scale of 0 loads as 1, the text gets its default image path and
                // colour #444444, and the empty map colour loads as #404040.
                Assert.Equal(1f, Map.PlaceablesOnMap().Single(p => p.Id == floor.Id).CustomScale);
                var loaded = (PlaceableText)Map.PlaceablesOnMap().Single(p => p.Id == label.Id);
                Assert.Equal(("Art/Decorate/Text", "#444444"), (loaded.ImagePath, loaded.Color));
                // The tree shows y and z negated: a position of (50, 60, 1) prints as (50.00,
                // -60.00, -1.00).
                Assert.Contains("Placeable: Text at (50.00, -60.00, -1.00) text \"Custom Text\"", Run("tree Placeables"));
                Assert.Equal("#404040", ColorHelper.ColorToRgbHex(Session.MapColor.Value));
            }
            finally
            {
                ClearMap();
                Loader.DeleteSaveInfo(Loader.Saves.First(s => s.SaveName == "Old map"));
            }
        }

        [Fact]
        public void TheSettingsFileKeepsWhatIsSetAndAStartReadsOnlyUsableValues()
        {
            var config = Path.Combine(TestApp.Folder, "dungeonbuilder.cfg");
            var savedConfig = File.ReadAllText(config);
            try
            {
                // Mixed-case keys with one save folder that does not exist and a real export
                // folder; the fog flag is set while sight is off.
                File.WriteAllText(config,
                    "MinutesBetweenAutoSaves: 12\nOverrideUIScale: 1.25\nCustomSavePath: /no/such/folder\n" +
                    "CustomExportPath: " + TestApp.Folder + "\nEnablePlayerCharacterSight: False\nUseDarkFogOfWar: True\n");
                var read = new MapSettingsController(new SettingsStore());
                Assert.Equal(12, read.MinutesBetweenAutoSaves);
                Assert.Equal(1.25f, read.UIScaleOverride);
                // A save folder that is gone is dropped; the fog flag counts only with sight on.
                Assert.Null(read.SavePath);
                Assert.Equal(TestApp.Folder, read.ExportPath);
                // With sight off the fog flag reads as false, and the next file, with sight on,
                // makes it read true.
                Assert.False(read.UseDarkFogOfWar);

                File.WriteAllText(config, "EnablePlayerCharacterSight: True\nUseDarkFogOfWar: True\n");
                Assert.True(new MapSettingsController(new SettingsStore()).UseDarkFogOfWar);
            }
            finally
            {
                // The original settings text is written back so later tests start from the same
                // file.
                File.WriteAllText(config, savedConfig);
            }
        }
    }
}
