/*
 * Drives the main menu through commands sent with Run, as a user would: the toolbar button and F1
 * slide it in and out, F5 plays, each item opens its view and Escape closes it, a click left of
 * the menu closes it, About shows credits and version, and hovering an item shows a delayed
 * tooltip. State that these tests change and that outlives a test (MainMenu.ShowMainMenu, the quit
 * flag, the play lock, the selected tools tab) is put back in finally blocks, followed by frames
 * so the next test starts from a closed, idle menu.
 */
using System.Linq;
using UnityEngine;
using View.Views;
using Xunit;
using static Tests.TestApp;

namespace Tests
{
    public class MainMenuTests
    {

        [Fact]
        public void MenuButtonAndF1SlideTheMenuItsItemsOpenTheirViewsAndExitQuits()
        {
            TestApp.Start();
            // The selected tools tab is saved here and restored in finally, since the menu run
            // below may change it.
            var tab = ViewModelMaster.ToolsMenuViewModel.SelectedSubMenu;
            try
            {
                Run("call ToolBar.MenuClicked");
                Run("frames 1");
                Assert.True(MainMenu.ShowMainMenu);
                // Open, the menu's offset is 0 while the canvas keeps a 215 right margin; closed
                // (below), the offset is 215 and the margin 0, so menu and canvas trade the same
                // width.
                Assert.Equal("0", Run("show MainMenu.Offset.Value.Left.Value"));
                Assert.Equal(215, MapCanvasScrollView.RightMargin);
                Assert.Equal("Map settings", Run("show MainMenu.LabelMapSettings"));
                Run("key F1");
                Assert.False(MainMenu.ShowMainMenu);
                Assert.Equal("215", Run("show MainMenu.Offset.Value.Left.Value"));
                Assert.Equal(0, MapCanvasScrollView.RightMargin);
                Run("key F1");
                Assert.True(MainMenu.ShowMainMenu);
                // F5 slides the menu out and plays, once: not again as the menu slides out.
                Run("key F5");
                Assert.False(MainMenu.ShowMainMenu);
                // IsLocked true is play mode; finally clears it whatever the test reached.
                Assert.True(AppBootstrap.Session.IsLocked.Value);
                Run("key F5");
                Run("key F1");

                // Each pair is a menu command and the view it must open. New and Map settings
                // share MapSettings, while Save as and Load share SaveLoad and are told apart by
                // SaveMode.
                foreach (var (item, view) in new[] { ("NewClick", "MapSettings"), ("MapSettingsClick", "MapSettings"), ("SaveAsClick", "SaveLoad"),
                    ("LoadClick", "SaveLoad"), ("ExportImageClick", "ExportImage"), ("PreferencesClick", "Preferences"), ("AboutClick", "About") })
                {
                    Run("call MainMenu." + item);
                    // Two frames are run before the view's visibility is read, and again after
                    // Escape.
                    Run("frames 2");
                    Assert.Equal("True", Run($"show {view}.IsVisible"));
                    if (item == "SaveAsClick" || item == "LoadClick")
                        Assert.Equal(item == "SaveAsClick", SaveLoad.SaveMode);
                    Run("key Escape");
                    Run("frames 2");
                    Assert.Equal("False", Run($"show {view}.IsVisible"));
                }
                // Opening items and closing them with Escape leaves the menu shut.
                Assert.False(MainMenu.ShowMainMenu);

                Run("call MainMenu.ExitClick");
                // ExitClick only sets EngineLoop.QuitRequested here; finally clears it.
                Assert.True(EngineLoop.QuitRequested);
            }
            finally
            {
                typeof(EngineLoop).GetProperty("QuitRequested").SetValue(null, false);
                AppBootstrap.Session.IsLocked.Value = false;
                MainMenu.ShowMainMenu = false;
                ViewModelMaster.ToolsMenuViewModel.SelectedSubMenu = tab;
                Run("frames 2");
            }
        }

        [Fact]
        public void AClickLeftOfTheOpenMainMenuClosesItAndOneOnItDoesNot()
        {
            TestApp.Start();
            try
            {
                Run("call ToolBar.MenuClicked");
                Run("call ToolBar.ResetMouseOver");
                Run("frames 1");
                // At y 500, x 1800 lies on the open menu and must keep it open, and x 800 lies
                // left of it and must close it. The on-menu click comes first because the second
                // check needs the menu still open.
                foreach (var (x, open) in new[] { (1800, true), (800, false) })
                {
                    Run($"mouse {x} 500");
                    Run("down 0");
                    Run("up 0");
                    Assert.Equal(open, MainMenu.ShowMainMenu);
                }
            }
            finally
            {
                MainMenu.ShowMainMenu = false;
                Run("frames 2");
            }
        }

        [Fact]
        public void AboutShowsTheCreditsAndVersionAndEscapeClosesIt()
        {
            TestApp.Start();
            var about = EngineLoop.Behaviours.OfType<About>().Single();
            Run("call MainMenu.AboutClick");
            // Ten frames give the credits time to load before DoneLoading is checked.
            Run("frames 10");

            Assert.True(about.IsVisible.Value);
            // The version label gains the demo suffix only when the session shows the preview
            // overlay.
            Assert.Equal("Version 1.4.4" + (AppBootstrap.Session.ShowPreviewOverlay ? " - Limited demo" : ""), about.Version.Value);
            Assert.True(about.DoneLoading.Value);
            Assert.StartsWith("<size=20>\n<b>Credits\n", about.ApplicationCredits.First());
            Assert.Contains("Last but not least", about.ApplicationCredits.Last());

            Run("key Escape");
            Run("frames 1");
            // Escape clears both the static ShowAbout flag and the view's visibility.
            Assert.False(About.ShowAbout);
            Assert.False(about.IsVisible.Value);
        }

        [Fact]
        public void HoveringAMenuItemShowsItsTranslatedTooltipAfterTheDelayUntilItsOwnerLeaves()
        {
            TestApp.Start();
            // Entering and at once leaving keeps the tooltip at alpha 0, so a leave before the
            // delay cancels it.
            Run("call MainMenu.NewMouseEnter");
            Run("call MainMenu.ResetMouseOver");
            Assert.Equal("0", Run("show ToolTip.Alpha"));

            Run("call MainMenu.NewMouseEnter");
            // Still hidden after 0.2 s but shown by 0.7 s in all, so the hover delay lies between
            // the two.
            Run("wait 0.2");
            Assert.Equal("0", Run("show ToolTip.Alpha"));
            Run("wait 0.5");
            Assert.Equal("1", Run("show ToolTip.Alpha"));
            // Header and text come from the item's translated strings, not from the command name.
            Assert.Equal("New", Run("show ToolTip.Header"));
            Assert.Equal("Start a new map.", Run("show ToolTip.Text"));

            // Leaving a control that does not own the tooltip leaves it up.
            Run("call ToolBar.ResetMouseOver");
            Assert.Equal("1", Run("show ToolTip.Alpha"));
            // Only a reset on the control that owns the tooltip hides it again.
            Run("call MainMenu.ResetMouseOver");
            Assert.Equal("0", Run("show ToolTip.Alpha"));
        }
    }
}
