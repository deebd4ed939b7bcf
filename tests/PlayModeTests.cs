using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Model.Domain;
using UnityEngine;
using View.Views;
using View.Views.MapCanvas;
using Xunit;
using static Tests.TestApp;

namespace Tests
{
    /// <summary>
    /// Play mode through host/ on the scene it builds: F5, the tabs and tints, HideOnPlay groups,
    /// fog and character sight, triggers. Each test starts in edit mode on an empty canvas with
    /// the play-mode option "Sight only" and puts back what it changed.
    /// </summary>
    public sealed class PlayModeTests : CanvasTestBase
    {
        static readonly FieldInfo[] CloneCaches = new[] { "_cloneableGameObjects", "_cloneablePlaceableTemplates" }
            .Select(n => typeof(MapCanvasGameObjectManager).GetField(n, BindingFlags.NonPublic | BindingFlags.Instance)).ToArray();
        // A's neighbour up-left (B, C and D are in CanvasTestBase).
        static readonly Vector2 E = A + new Vector2(-139, -77);

        readonly List<PlaceableGroup> oldGroups = PlaceableGroup.GetAll();
        readonly int oldPlayModeOption;

        static ToolsMenu Tools => EngineLoop.Behaviours.OfType<ToolsMenu>().First();

        public PlayModeTests()
        {
            oldPlayModeOption = ChoosePlayModeOption(2);
            ForgetClones();
            Run("frames 4");
        }

        public override void Dispose()
        {
            LeavePlayMode();
            // Preferences freezes and unfreezes the canvas: done before the base puts the freeze back.
            ChoosePlayModeOption(oldPlayModeOption);
            base.Dispose();
            PlaceableGroup.InitializeGroups(oldGroups);
            ForgetClones();
            Run("frames 4");
        }

        /// <summary>Back to edit mode if a test stopped in play mode, letting the fades finish
        /// before anything is deleted.</summary>
        static void LeavePlayMode()
        {
            if (!AppBootstrap.Session.IsLocked.Value)
                return;
            AppBootstrap.Session.IsLocked.Value = false;
            Run("frames 10");
        }

        /// <summary>Picks a play-mode option in Preferences and saves; returns the one it replaced.</summary>
        static int ChoosePlayModeOption(int index)
        {
            Run("call MainMenu.PreferencesClick");
            Run("frames 2");
            var old = EngineLoop.Behaviours.OfType<Preferences>().First().PlayModeOptions.SelectedIndex;
            Run($"select Preferences.PlayModeOptions {index}");
            Run("call Preferences.Save");
            return old;
        }

        /// <summary>
        /// The play-mode option takes effect after a restart (Preferences says so): placeables are
        /// cloned from the first one made of their kind, with or without sight colliders as the
        /// option was then. A restart starts with no clones; so do the tests.
        /// </summary>
        internal static void ForgetClones()
        {
            foreach (var cache in CloneCaches.Select(f => (System.Collections.IDictionary)f.GetValue(MapCanvasGameObjectManager.Instance)))
            {
                foreach (var clone in cache.Values.OfType<GameObject>())
                    UnityEngine.Object.Destroy(clone);
                cache.Clear();
            }
        }

        void Add(string tab, string name, Vector2 at)
        {
            Choose(tab, name);
            Click(at);
            Run("frames 2");
        }

        void Build(string name, Vector2 at) => Add("Build", name, at);
        void Decorate(string name, Vector2 at) => Add("Decorate", name, at);

        /// <summary>Selects with a click on the Adjust tab.</summary>
        void Select(Vector2 at)
        {
            Run("call ToolsMenu.AdjustClicked");
            Click(at);
            Run("frames 2");
        }

        /// <summary>Places the adventurer and gives it a sight range in the Adjust menu's box.</summary>
        PlaceableCharacter PlaceAdventurer(Vector2 at, int sight)
        {
            Decorate("Adventurer", at);
            Select(at);
            Run($"set AdjustMenu.SightRange {sight}");
            return (PlaceableCharacter)Named("Adventurer").Single();
        }

        /// <summary>
        /// Loads placeables from the user's own catalogue folder (images copied from the table's);
        /// the call returned leaves play mode, clears the map and takes them away again.
        /// </summary>
        static Action Define(string[] images, string entries)
        {
            var folder = Path.Combine(TestApp.Folder, "custom", "play definitions");
            var art = Path.Combine(TestApp.Folder, "custom", "art", "play");
            Directory.CreateDirectory(folder);
            Directory.CreateDirectory(art);
            foreach (var image in images)
                File.Copy(Path.Combine(TestApp.Folder, "custom", "art", "decorate", "wooden_table.png"), Path.Combine(art, image), true);
            File.WriteAllText(Path.Combine(folder, "own.xml"), "<Placeables><SharedSettings><Setting Key=\"Category\" Value=\"Own\" /></SharedSettings>" + entries + "</Placeables>");
            var registered = new HashSet<string>(PlaceableTemplate.ExistingMasters.Keys);
            AppBootstrap.TemplateLoader.LoadTemplatesFromCustomDirectory("[CustomDir]/play definitions/");
            return () =>
            {
                LeavePlayMode();
                Canvas.DeleteAllPlaceablesSilently();
                foreach (var key in PlaceableTemplate.ExistingMasters.Keys.Where(k => !registered.Contains(k)).ToList())
                    PlaceableTemplate.ExistingMasters.Remove(key);
                Directory.Delete(folder, true);
                Directory.Delete(art, true);
            };
        }

        static float Alpha(Placeable placeable) => MapCanvasGameObjectManager.GetPlaceableGameObject(placeable).GetComponent<SpriteRenderer>().color.a;

        static List<Transform> Fog()
        {
            var parent = MapCanvasVisibilityManager.Instance.SightBlockerParent;
            return Enumerable.Range(0, parent.childCount).Select(parent.GetChild).Where(t => t.gameObject.activeSelf).ToList();
        }

        static bool FogAt(Vector2 map) => Fog().Any(t => Mathf.Abs(t.position.x - map.x) < 1 && Mathf.Abs(t.position.y + map.y) < 1);

        [Fact]
        public void F5PlaysWithSummonAndRollTintsHidesHideOnPlayGroupsAndLaysFogThatSightClearsAndBack()
        {
            var adventurer = PlaceAdventurer(A, 2);
            Assert.Equal(2, adventurer.SightRadius);
            Decorate("Wooden Table", B);
            var table = Named("Wooden Table").Single();
            Select(B);
            Run("call AdjustMenu.GroupCheckBoxClicked");
            Run("set AdjustMenu.CurrentGroup.HideOnPlay True");
            Build("Stone Floor", E);
            // Four half-tiles right: out of sight from A, in sight from D.
            Build("Stone Floor", A + new Vector2(556, 0));
            var near = Named("Stone Floor").Single(p => (Vector2)p.Position == E);
            var far = Named("Stone Floor").Single(p => (Vector2)p.Position != E);
            Run("call ToolsMenu.AdjustClicked");
            Run("mouse 5 5");
            Run("frames 2");

            Run("key F5");
            Assert.True(AppBootstrap.Session.IsLocked.Value);
            Assert.Equal("Summon", Run("show ToolsMenu.LabelBuild"));
            Assert.Equal("Roll", Run("show ToolsMenu.LabelDecorate"));
            var tint = AppBootstrap.Session.MapTint;
            Assert.NotEqual(Color.white, tint);
            Assert.Equal(tint, EngineLoop.Behaviours.OfType<MenuBar>().First().TextureTint.Value);
            Assert.Equal(tint, EngineLoop.Behaviours.OfType<StatusBar>().First().TextureTint.Value);
            Run("call ToolsMenu.BuildClicked");
            Run("frames 3");
            Assert.True(Tools.SummonTab.IsActive.Value);
            Assert.False(Tools.BuildTab.IsActive.Value);
            Run("call ToolsMenu.DecorateClicked");
            Run("frames 3");
            Assert.True(Tools.RollTab.IsActive.Value);
            Assert.False(Tools.DecorateTab.IsActive.Value);
            Run("call ToolsMenu.AdjustClicked");
            Run("frames 10");

            // Fog covers the map except where the adventurer looked; it sees the near floor, not
            // the far one, and never the table whose group hides on play.
            Assert.True(FogAt(far.Position));
            Assert.False(FogAt(A));
            Assert.False(FogAt(E));
            Assert.Equal(1f, Alpha(adventurer));
            Assert.Equal(1f, Alpha(near));
            Assert.Equal(0f, Alpha(far));
            Assert.Equal(0f, Alpha(table));
            Assert.True(table.ManuallyHidden);

            // Dragged one tile right, it sees the far floor, which fades in.
            MouseAt(A + new Vector2(0, -20));
            Run("down 0");
            Run("frames 3");
            MouseAt(A + new Vector2(10, -20));
            MouseAt(D + new Vector2(0, -20));
            Run("up 0");
            Assert.Equal(D, (Vector2)adventurer.Position);
            Run("frames 2");
            Assert.InRange(Alpha(far), 0.01f, 0.99f);
            Run("frames 10");
            Assert.Equal(1f, Alpha(far));
            Assert.False(FogAt(far.Position));
            Assert.Equal(0f, Alpha(table));

            Run("key F5");
            Run("frames 10");
            Assert.False(AppBootstrap.Session.IsLocked.Value);
            Assert.Equal("Build", Run("show ToolsMenu.LabelBuild"));
            Assert.Equal(Color.white, EngineLoop.Behaviours.OfType<StatusBar>().First().TextureTint.Value);
            Assert.Empty(Fog());
            Assert.False(table.ManuallyHidden);
            Assert.All(Canvas.PlaceablesOnMap(), p => Assert.Equal(1f, Alpha(p)));
        }

        [Fact]
        public void SightStopsAtAWallThatBlocksIt()
        {
            PlaceAdventurer(A, 2);
            // One wall piece on A's up-right edge; C lies behind it, E as near on the open side.
            Build("Stone Wall", A + new Vector2(69.5f, -38.5f));
            var wall = Named("Stone Wall").Single();
            Build("Stone Floor", C);
            Build("Stone Floor", E);
            var behind = Named("Stone Floor").Single(p => (Vector2)p.Position == C);
            var open = Named("Stone Floor").Single(p => (Vector2)p.Position == E);
            Run("call ToolsMenu.AdjustClicked");
            Run("mouse 5 5");

            Run("key F5");
            Run("frames 10");
            Assert.Equal(1f, Alpha(wall));
            Assert.Equal(1f, Alpha(open));
            Assert.Equal(0f, Alpha(behind));
            Assert.Contains(behind, MapCanvasVisibilityManager.Instance.HiddenPlaceables);
            // C's fog tile reaches round the wall's end; the next one on stays.
            Assert.True(FogAt(C + new Vector2(139, -77)));
            Assert.False(FogAt(E));
        }

        [Fact]
        public void ClickingATriggerRevealsAndHidesItsGroupsAndSwapsToItsToggledTemplateUntilEditMode()
        {
            // A door that opens in play mode and a half-transparent pane, from the user's own
            // catalogue folder.
            var removeDefinitions = Define(new[] { "door.png", "open door.png", "glass.png" },
                "<Placeable Name=\"Test Door\"><Setting Key=\"ImagePath\" Value=\"Art/Play/Door.png\" /><Setting Key=\"TogglesTo\" Value=\"Test Open Door\" /></Placeable>" +
                "<Placeable Name=\"Test Open Door\"><Setting Key=\"ImagePath\" Value=\"Art/Play/Open Door.png\" /></Placeable>" +
                "<Placeable Name=\"Test Glass\"><Setting Key=\"ImagePath\" Value=\"Art/Play/Glass.png\" /><Setting Key=\"Opacity\" Value=\"0.5\" /></Placeable>");
            try
            {
                Build("Test Glass", B);
                Build("Stone Floor", D);
                Build("Test Door", A);
                var glass = Named("Test Glass").Single();
                var floor = Named("Stone Floor").Single();
                var door = Named("Test Door").Single();

                // In the Adjust menu: the pane's group hides on play, the floor's is another, and
                // the door's trigger reveals the first and hides the second.
                Select(B);
                Run("call AdjustMenu.GroupCheckBoxClicked");
                Run("set AdjustMenu.CurrentGroup.HideOnPlay True");
                var glassGroup = PlaceableGroup.GetAll(glass).Single();
                Select(D);
                Run("call AdjustMenu.GroupCheckBoxClicked");
                var floorGroup = PlaceableGroup.GetAll(floor).Single();
                Select(A);
                Run("set AdjustMenu.TriggerCheckBoxChecked True");
                Run("frames 3");
                Run($"set AdjustMenu.TriggerGroupsToReveal.{AdjustView.TriggerGroupsToReveal.ToList().FindIndex(i => i.Group == glassGroup)}.Checked True");
                Run($"set AdjustMenu.TriggerGroupsToHide.{AdjustView.TriggerGroupsToHide.ToList().FindIndex(i => i.Group == floorGroup)}.Checked True");
                Assert.Equal(new[] { floorGroup.Id }, door.TriggerSettings.GroupsToHideWhenTriggered);
                Run("mouse 5 5");
                Run("frames 2");

                Run("key F5");
                Run("frames 10");
                Assert.Equal(0f, Alpha(glass));
                Assert.Equal(1f, Alpha(floor));

                Click(A);
                var open = Named("Test Open Door").Single();
                Assert.Equal(door.Position, open.Position);
                Assert.Same(door.TriggerSettings, open.TriggerSettings);
                Assert.True(door.ManuallyHidden);
                Assert.True(floor.ManuallyHidden);
                Assert.False(glass.ManuallyHidden);
                Run("frames 2");
                Assert.InRange(Alpha(glass), 0.01f, 0.49f);
                Run("frames 10");
                Assert.Equal(0.5f, Alpha(glass), 3);
                Assert.Equal(0f, Alpha(floor));
                Assert.Equal(0f, Alpha(door));

                Run("key F5");
                Run("frames 10");
                Assert.Empty(Named("Test Open Door"));
                Assert.All(new[] { floor, door }, p => Assert.Equal(1f, Alpha(p)));
                Assert.Equal(0.5f, Alpha(glass), 3);
                Assert.False(door.ManuallyHidden || floor.ManuallyHidden);
            }
            finally
            {
                removeDefinitions();
            }
        }

        [Fact]
        public void AUserCharacterThatBlocksSightHidesWhatIsBehindIt()
        {
            var removeDefinitions = Define(new[] { "golem.png" },
                "<Placeable Name=\"Test Golem\"><Setting Key=\"ImagePath\" Value=\"Art/Play/Golem.png\" /><Setting Key=\"Type\" Value=\"Character\" /><Setting Key=\"BlocksSight\" Value=\"True\" /></Placeable>");
            try
            {
                PlaceAdventurer(A, 3);
                Decorate("Test Golem", D);
                Decorate("Wooden Table", D + new Vector2(278, 0));
                Run("call ToolsMenu.AdjustClicked");
                Run("mouse 5 5");

                Run("key F5");
                Run("frames 10");
                Assert.Equal(1f, Alpha(Named("Test Golem").Single()));
                Assert.Equal(0f, Alpha(Named("Wooden Table").Single()));
            }
            finally
            {
                removeDefinitions();
            }
        }

        [Fact]
        public void WithFullPlayModeAPieceGetsItsLowerAlternativeNamedInCapitals()
        {
            var removeDefinitions = Define(new[] { "tall.png", "low.png" },
                "<Placeable Name=\"Test Tall Crate\"><Setting Key=\"ImagePath\" Value=\"Art/Play/Tall.png\" /><Setting Key=\"LowerAlternativeName\" Value=\"Test Low Crate\" /></Placeable>" +
                "<Placeable Name=\"Test Low Crate\"><Setting Key=\"ImagePath\" Value=\"Art/Play/Low.png\" /></Placeable>");
            try
            {
                ChoosePlayModeOption(0);
                ForgetClones();
                Decorate("Test Tall Crate", A);

                var alternative = MapCanvasGameObjectManager.GetGameObjectAlt(MapCanvasGameObjectManager.GetPlaceableGameObject(Named("Test Tall Crate").Single()));
                Assert.Equal(Template("Test Low Crate").ImagePath, alternative.GetComponent<SpriteRenderer>().sprite.name);
            }
            finally
            {
                removeDefinitions();
            }
        }
    }
}
