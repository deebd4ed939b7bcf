/*
 * Tests the placeable catalogue and the Build, Decorate and Summon menus by sending command lines
 * through a local Run wrapper, then reading view and view-model state directly. A second class
 * tests how definition XML becomes settings dictionaries, and how the template loader turns a
 * folder of files into registered templates. All menu tests share one started app. Each therefore
 * ends in a finally block that clears filters and selections, releases held keys and returns to
 * the build tab or edit mode. The loader test removes the master entries it added and deletes its
 * folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Model.Domain;
using Model.Enums;
using UnityEngine;
using View.Views;
using Xunit;

namespace Tests
{
    /// <summary>The catalogue and the Build, Decorate and Summon menus, driven through host/ commands.</summary>
    public class MenuTests
    {
        /// <summary>
        /// Any reply starting with "error" fails the test, with the command and reply in the
        /// message; a null reply passes because the null-conditional comparison is false.
        /// </summary>
        static string Run(string line)
        {
            var result = TestApp.Run(line);
            Assert.False(result?.StartsWith("error") == true, line + ": " + result);
            return result;
        }

        /// <summary>
        /// Single fails the test unless exactly one live behaviour of that type exists.
        /// </summary>
        static T View<T>() where T : MonoBehaviour => EngineLoop.Behaviours.OfType<T>().Single();

        /// <summary>
        /// Returns the names the menu currently lists, in display order, after its filter and
        /// category are applied.
        /// </summary>
        static string[] Listed(PlaceableMenu menu) => menu.FilteredPlaceables.Select(t => t.Name).ToArray();

        static string[] Texts(PlaceableMenu menu) => menu.Categories.Select(c => c.Text).ToArray();

        /// <summary>Puts a menu back as it starts: no filter, first category, nothing chosen.</summary>
        static void Reset(string menu)
        {
            Run($"call {menu}.ClearFilterClicked");
            // Index -1 leaves nothing chosen; the build test relies on this when it checks that
            // SelectedTemplate is null afterwards.
            Run($"select {menu}.FilteredPlaceables -1");
            Run($"select {menu}.Categories 0");
        }

        [Fact]
        public void CatalogueLoadsIntoThreeTreesWithEveryTemplateRegistered()
        {
            TestApp.Start();
            // The three roots are the build tree, the decorate tree and the play-mode decorate
            // tree.
            var roots = new[] { PlaceableTreeBuilder.BuildRoot, PlaceableTreeBuilder.DecorateRoot, PlaceableTreeBuilder.PlayModeDecorateRoot };

            // Children hold the top-level categories, sorted here alphabetically.
            Assert.Equal(new[] { "Floors", "Walls" }, roots[0].Children.Select(c => c.Text));
            Assert.Equal(new[] { "Characters", "Furniture", "Text", "Wall Decorations" }, roots[1].Children.Select(c => c.Text));
            Assert.Equal(new[] { "Adventurer" }, roots[2].Value.Select(t => t.Name));
            // The trees hold the very templates registered, the play-mode tree sharing the decorate ones.
            foreach (var template in roots.SelectMany(r => r.Value))
                Assert.Same(template, PlaceableTemplate.ExistingMasters[template.LookupKey]);
            // The play-mode tree's only entry is the very Adventurer object from the decorate
            // tree.
            Assert.Same(roots[1].Value.Single(t => t.Name == "Adventurer"), roots[2].Value[0]);

            var wall = roots[0].Value.Single(t => t.Name == "Stone Wall");
            Assert.Equal(PlacementType.Line, wall.PlacementType);
            Assert.Equal(SnapType.Edge, wall.SnapType);
            // The joint sits in no tree, so it is found among the masters. Distinct lets Single
            // succeed when one template is stored under more than one key.
            var joint = PlaceableTemplate.ExistingMasters.Values.Distinct().Single(t => t.Name == "Stone Wall Joint");
            Assert.Equal(PlaceableType.Joint, joint.Type);
            Assert.Equal(SnapType.Corner, joint.SnapType);
            // The joint's key is its lowercase name, a slash, then the wall's cross-joint value in
            // lowercase.
            Assert.Same(joint, PlaceableTemplate.ExistingMasters["stone wall joint/" + wall.WallJoints.CrossJoint.ToLowerInvariant()]);
        }

        [Fact]
        public void BuildMenuChoosingACategoryAndAPlaceableSelectsItForPlacementAndTheStatusBar()
        {
            TestApp.Start();
            var menu = View<BuildMenu>();
            try
            {
                // Index 0 is always the "All" category, so Floors is index 1 and the select reply
                // is the chosen item's text.
                Assert.Equal(new[] { "All", "Floors", "Walls" }, Texts(menu));
                Assert.Equal("Floors", Run("select BuildMenu.Categories 1"));
                Assert.Equal(new[] { "Stone Floor" }, Listed(menu));

                Run("select BuildMenu.FilteredPlaceables 0");
                var floor = PlaceableTreeBuilder.BuildRoot.Value.Single(t => t.Name == "Stone Floor");
                // Choosing a placeable hands the map canvas the same catalogue object, not a copy.
                Assert.Same(floor, ViewModelMaster.MapCanvasViewModel.SelectedTemplate);
                Assert.Equal("Stone Floor", Run("show StatusBar.PlaceableName"));
                // TrimEnd drops the trailing whitespace the credits text ends with.
                Assert.Equal("Art by: Placeholder.     Asset by: Placeholder.", Run("show StatusBar.PlaceableCredits").TrimEnd());
            }
            finally
            {
                Reset("BuildMenu");
            }
            // After Reset, both the map canvas choice and the status bar name are cleared.
            Assert.Null(ViewModelMaster.MapCanvasViewModel.SelectedTemplate);
            Assert.Equal("", Run("show StatusBar.PlaceableName"));
        }

        [Fact]
        public void BuildMenuFilterNarrowsAfterTheDebounceShowsEmptyResultsAndClears()
        {
            TestApp.Start();
            var menu = View<BuildMenu>();
            try
            {
                Run("set BuildMenu.Filter WALL");
                // Straight after setting the filter the list is unchanged; only the 0.7 second
                // wait lets the debounced filter apply. "WALL" matching "Stone Wall" shows
                // matching ignores case.
                Assert.Equal(new[] { "Stone Floor", "Stone Wall" }, Listed(menu));
                Run("wait 0.7");
                Assert.Equal(new[] { "Stone Wall" }, Listed(menu));
                Assert.True(menu.ClearFilterEnabled.Value);

                // A category name matches too; nothing matching gives an empty list.
                Run("set BuildMenu.Filter floors");
                // "floors" matches no placeable name but does match the Floors category.
                Run("wait 0.7");
                Assert.Equal(new[] { "Stone Floor" }, Listed(menu));
                Run("set BuildMenu.Filter nothing like it");
                Run("wait 0.7");
                Assert.Empty(Listed(menu));

                // Clearing takes effect at once, with no wait, and disables the clear button.
                Run("call BuildMenu.ClearFilterClicked");
                Assert.Equal(new[] { "Stone Floor", "Stone Wall" }, Listed(menu));
                Assert.False(menu.ClearFilterEnabled.Value);
            }
            finally
            {
                Reset("BuildMenu");
            }
        }

        [Fact]
        public void BuildMenuMirrorFlipsTheListedTemplatesByButtonAndByRAndMKeys()
        {
            TestApp.Start();
            var menu = View<BuildMenu>();
            // The freeze is unfrozen before any keys are sent and disposed in finally whatever the
            // outcome.
            var freeze = new CanvasFreeze();
            freeze.Unfreeze();
            try
            {
                // RotateClicked turns on MirrorPlaceables and mirrors every build template. M then
                // flips them back, and R flips them on again.
                Run("call BuildMenu.RotateClicked");
                Assert.Equal("True", Run("show BuildMenu.MirrorPlaceables"));
                Assert.All(PlaceableTreeBuilder.BuildRoot.Value, t => Assert.True(t.Mirror));
                Run("key M");
                Assert.All(PlaceableTreeBuilder.BuildRoot.Value, t => Assert.False(t.Mirror));
                Run("key R");
                Assert.Equal("True", Run("show BuildMenu.MirrorPlaceables"));
                // Only the active menu takes the key.
                Assert.All(PlaceableTreeBuilder.DecorateRoot.Value, t => Assert.False(t.Mirror));
            }
            finally
            {
                // Each RotateClicked toggles, so it is only called when the menu was left
                // mirrored.
                if (View<BuildMenu>().MirrorPlaceables.Value)
                    Run("call BuildMenu.RotateClicked");
                freeze.Dispose();
            }
            // Confirms cleanup left no build template mirrored.
            Assert.All(PlaceableTreeBuilder.BuildRoot.Value, t => Assert.False(t.Mirror));
        }

        [Fact]
        public void DecorateMenuBrowsesTheDecorateTreeAndItsChoiceDrivesPlacement()
        {
            TestApp.Start();
            var menu = View<DecorateMenu>();
            try
            {
                // The decorate menu is only checked after switching to its tab and running one
                // frame.
                Run("call ToolsMenu.DecorateClicked");
                Run("frames 1");
                Assert.Equal(new[] { "All", "Characters", "Furniture", "Text", "Wall Decorations" }, Texts(menu));
                // The All category lists every decorate template in this order.
                Assert.Equal(new[] { "Adventurer", "Wooden Table", "Text", "Banner" }, Listed(menu));
                // Index 2 is Furniture, after All and Characters.
                Assert.Equal("Furniture", Run("select DecorateMenu.Categories 2"));
                Run("select DecorateMenu.FilteredPlaceables 0");
                Assert.Same(PlaceableTreeBuilder.DecorateRoot.Value.Single(t => t.Name == "Wooden Table"), ViewModelMaster.MapCanvasViewModel.SelectedTemplate);
                Assert.Equal("Wooden Table", Run("show StatusBar.PlaceableName"));
            }
            finally
            {
                Reset("DecorateMenu");
                // Returning to the build tab leaves the shared app as other tests expect it.
                Run("call ToolsMenu.BuildClicked");
                Run("frames 1");
            }
        }

        [Fact]
        public void SummonMenuReplacesBuildInPlayModeAndItsChoiceDrivesPlacement()
        {
            TestApp.Start();
            var tools = View<ToolsMenu>();
            // The session must start unlocked so that the toggle below enters play mode rather
            // than leaving it.
            Assert.False(AppBootstrap.Session.IsLocked.Value);
            try
            {
                Run("call MainMenu.TogglePlayModeClick");
                // Two frames let the tab switch settle before the tabs and view models are
                // checked.
                Run("frames 2");
                Assert.False(tools.BuildTab.IsActive.Value);
                Assert.True(tools.SummonTab.IsActive.Value);
                Assert.True(ViewModelMaster.SummonMenuViewModel.IsActive);
                Assert.False(ViewModelMaster.BuildMenuViewModel.IsActive);
                // The summon menu has only the Characters category, taken from the play-mode tree.
                Assert.Equal(new[] { "All", "Characters" }, Texts(tools.SummonTab));

                Run("select SummonMenu.FilteredPlaceables 0");
                Assert.Same(PlaceableTreeBuilder.PlayModeDecorateRoot.Value[0], ViewModelMaster.MapCanvasViewModel.SelectedTemplate);
                Assert.Equal("Adventurer", Run("show StatusBar.PlaceableName"));
            }
            finally
            {
                Reset("SummonMenu");
                // Toggles back only if the session is still locked, so a failure before the first
                // toggle does not enter play mode.
                if (AppBootstrap.Session.IsLocked.Value)
                    Run("call MainMenu.TogglePlayModeClick");
                Run("frames 2");
            }
            Assert.True(tools.BuildTab.IsActive.Value);
            Assert.False(tools.SummonTab.IsActive.Value);
        }

        [Fact]
        public void TabsSwitchByButtonsFunctionKeysAndCtrlTabWithOneMenuActive()
        {
            TestApp.Start();
            var tools = View<ToolsMenu>();
            // After one frame, checks that the view model's sub-menu matches and that exactly one
            // tab, one tab button and one menu model are active. The enum's integer value indexes
            // all three arrays, so Adjust (2) must pick AdjustTab, AdjustTabButton and the adjust
            // model.
            void AssertTab(ToolsSubMenu expected)
            {
                Run("frames 1");
                Assert.Equal(expected, ViewModelMaster.ToolsMenuViewModel.SelectedSubMenu);
                var tabs = new MarkLight.View[] { tools.BuildTab, tools.DecorateTab, tools.AdjustTab, tools.SummonTab, tools.RollTab };
                // The summon and roll tabs sit at indices 3 and 4, which no expected value
                // reaches, so they must stay inactive here.
                Assert.Equal(new[] { tabs[(int)expected] }, tabs.Where(t => t.IsActive.Value));
                var buttons = new[] { tools.BuildTabButton, tools.DecorateTabButton, tools.AdjustTabButton };
                Assert.Equal(new[] { buttons[(int)expected] }, buttons.Where(b => b.ToggleValue.Value));
                var models = new[] { ViewModelMaster.BuildMenuViewModel.IsActive, ViewModelMaster.DecorateMenuViewModel.IsActive, ViewModelMaster.AdjustMenuViewModel.IsActive };
                Assert.Equal(new[] { (int)expected }, Enumerable.Range(0, 3).Where(i => models[i]));
            }
            try
            {
                Run("call ToolsMenu.AdjustClicked");
                AssertTab(ToolsSubMenu.Adjust);
                Run("call ToolsMenu.DecorateClicked");
                AssertTab(ToolsSubMenu.DecorateOrRoll);
                Run("call ToolsMenu.BuildClicked");
                AssertTab(ToolsSubMenu.BuildOrSummon);
                // F1, F2 and F3 select the build, decorate and adjust sub-menus.
                Run("key F3");
                AssertTab(ToolsSubMenu.Adjust);
                Run("key F2");
                AssertTab(ToolsSubMenu.DecorateOrRoll);
                Run("key F1");
                AssertTab(ToolsSubMenu.BuildOrSummon);

                // With Ctrl held, each Tab moves forward from build to decorate to adjust,
                // wrapping back to build; adding Shift moves backward.
                Run("hold LeftControl");
                Run("key Tab");
                AssertTab(ToolsSubMenu.DecorateOrRoll);
                Run("key Tab");
                AssertTab(ToolsSubMenu.Adjust);
                Run("key Tab");
                AssertTab(ToolsSubMenu.BuildOrSummon);
                Run("hold LeftShift");
                Run("key Tab");
                AssertTab(ToolsSubMenu.Adjust);
                Run("key Tab");
                AssertTab(ToolsSubMenu.DecorateOrRoll);
            }
            finally
            {
                // Held keys are released in finally so they cannot leak into later tests.
                Run("release LeftShift");
                Run("release LeftControl");
                Run("call ToolsMenu.BuildClicked");
                Run("frames 1");
            }
        }
    }

    /// <summary>How definition files become templates: DefinitionReader and PlaceableTemplateLoader.</summary>
    public class DefinitionRulesTests
    {
        [Fact]
        public void ReaderAppliesSharedSettingsUnderEachEntryAndKeepsEntriesBeforeAnError()
        {
            var reader = new DefinitionReader();
            var read = reader.ReadPlaceableSettings(
                "<Placeables><SharedSettings><Setting Key=\"Artist\" Value=\"Ann\" /><Setting Key=\"Category\" Value=\"Shared\" /></SharedSettings>" +
                "<Placeable Name=\"A\"><Setting Key=\"Category\" Value=\"Own\" /></Placeable>" +
                "<Placeable Name=\"B\" />" +
                "<Placeable Name=\"C\"><Setting Value=\"no key\" /></Placeable>" +
                "<Placeable Name=\"D\" /></Placeables>", false);

            // C's setting has no Key, so reading stops there: A and B are kept and D after it is
            // dropped. An entry's own setting overrides the shared one, and Name is stored as a
            // setting too.
            Assert.Equal(new[] { "A", "B" }, read.Keys);
            Assert.Equal("Own", read["A"]["Category"]);
            Assert.Equal("Shared", read["B"]["Category"]);
            Assert.Equal("Ann", read["A"]["Artist"]);
            Assert.Equal("B", read["B"]["Name"]);

            // Shared settings of one read never carry into the next; broken XML reads as nothing.
            Assert.False(reader.ReadPlaceableSettings("<Placeables><Placeable Name=\"E\" /></Placeables>", false)["E"].ContainsKey("Artist"));
            // Truncated XML yields an empty result rather than throwing.
            Assert.Empty(reader.ReadPlaceableSettings("<Placeables><Placeable", false));
            // xUnit's Throws matches the exact type, so a missing file must raise IOException
            // itself.
            Assert.Throws<IOException>(() => reader.LoadPlaceableSettingsFile(Path.Combine(TestApp.Folder, "none.xml")));
        }

        [Fact]
        public void LoaderReadsFoldersRecursivelyParsesFlagsAndNumbersAndSkipsInvalidFiles()
        {
            TestApp.Start();
            // The loader is given "[CustomDir]/test definitions/", which must resolve to this
            // folder under the test folder's custom directory.
            var folder = Path.Combine(TestApp.Folder, "custom", "test definitions");
            Directory.CreateDirectory(Path.Combine(folder, "nested"));
            // Builds one placeable entry with an image path under Art/Test, followed by any extra
            // settings.
            string Entry(string name, string settings) =>
                $"<Placeable Name=\"{name}\"><Setting Key=\"ImagePath\" Value=\"Art/Test/{name}.png\" />{settings}</Placeable>";
            File.WriteAllText(Path.Combine(folder, "good.xml"), "<Placeables><SharedSettings><Setting Key=\"Category\" Value=\"Tests/Good\" /></SharedSettings>" +
                Entry("Test Flags", "<Setting Key=\"BlocksSight\" Value=\"true\" /><Setting Key=\"PlayModeAsset\" Value=\"True\" /><Setting Key=\"Type\" Value=\"Text\" />") +
                Entry("Test Numbers", "<Setting Key=\"ImageScaleX\" Value=\"oops\" /><Setting Key=\"ImageScale\" Value=\"2.5\" /><Setting Key=\"ColliderOffsetX\" Value=\"3\" /><Setting Key=\"ColliderOffsetY\" Value=\"4\" /><Setting Key=\"PlacementType\" Value=\"Rectangle\" /><Setting Key=\"SnapType\" Value=\"Corner\" />") +
                "</Placeables>");
            File.WriteAllText(Path.Combine(folder, "nested", "deeper.xml"), "<Placeables>" + Entry("Test Nested", "<Setting Key=\"Category\" Value=\"Tests\" />") + "</Placeables>");
            // This file and the three after it must all be skipped. They hold broken XML, an entry
            // with no category, an unknown snap type "center", and an upper-case .XML extension.
            File.WriteAllText(Path.Combine(folder, "broken.xml"), "<Placeables><Placeable Name=");
            File.WriteAllText(Path.Combine(folder, "nocategory.xml"), "<Placeables>" + Entry("Test No Category", "") + "</Placeables>");
            File.WriteAllText(Path.Combine(folder, "badtype.xml"), "<Placeables>" + Entry("Test Bad Snap", "<Setting Key=\"Category\" Value=\"Tests\" /><Setting Key=\"SnapType\" Value=\"center\" />") + "</Placeables>");
            File.WriteAllText(Path.Combine(folder, "notes.XML"), "<Placeables>" + Entry("Test Upper Case", "<Setting Key=\"Category\" Value=\"Tests\" />") + "</Placeables>");
            // Snapshots the registered keys so that finally can remove exactly those the load
            // adds.
            var registered = new HashSet<string>(PlaceableTemplate.ExistingMasters.Keys);
            try
            {
                var templates = AppBootstrap.TemplateLoader.LoadTemplatesFromCustomDirectory("[CustomDir]/test definitions/")
                    .ToDictionary(t => t.Name);

                // Only the good file's two entries and the nested file's entry load, which shows
                // subfolders are read.
                Assert.Equal(new[] { "Test Flags", "Test Nested", "Test Numbers" }, templates.Keys.OrderBy(n => n));
                var flags = templates["Test Flags"];
                Assert.False(flags.BlocksLineOfSight);
                // "True" with a capital letter still parses as a flag.
                Assert.True(flags.PlayModeAsset);
                Assert.Equal(PlaceableType.Text, flags.Type);
                // A Text type does not allow mirroring, and unset placement and snap types default
                // to Single and None.
                Assert.False(flags.AllowsMirror);
                Assert.Equal(PlacementType.Single, flags.PlacementType);
                Assert.Equal(SnapType.None, flags.SnapType);
                Assert.Equal("Tests/Good", flags.Category);
                // The image path ends up lowercased under the custom art folder.
                Assert.EndsWith("/custom/art/test/test flags.png", flags.ImagePath);

                var numbers = templates["Test Numbers"];
                // An unreadable scale counts as 1, and with both axes at 1 the uniform scale applies.
                Assert.Equal(new Vector2(2.5f, 2.5f), numbers.ImageScale);
                // The Y offset is negated on load, so 4 becomes -4 while X stays 3.
                Assert.Equal(new Vector2(3, -4), numbers.VisibilityColliderOffset);
                Assert.Equal(PlacementType.Rectangle, numbers.PlacementType);
                Assert.Equal(SnapType.Corner, numbers.SnapType);
                Assert.True(numbers.AllowsMirror);
                Assert.Same(numbers, PlaceableTemplate.ExistingMasters[numbers.LookupKey]);
            }
            finally
            {
                // Removes every master key added during the load, then deletes the folder and its
                // nested files.
                foreach (var key in PlaceableTemplate.ExistingMasters.Keys.Where(k => !registered.Contains(k)).ToList())
                    PlaceableTemplate.ExistingMasters.Remove(key);
                Directory.Delete(folder, true);
            }
        }
    }
}
