using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Model.Domain;
using UnityEngine;
using View.Views;
using View.Views.MapCanvas;
using Xunit;
using static Tests.TestApp;

namespace Tests
{
    /// <summary>
    /// Drives the map canvas as a person does through host/ (mouse, keys, handlers) on the scene
    /// host/ builds. Each test starts on an empty, unfrozen canvas and leaves it as found.
    /// </summary>
    public abstract class CanvasTestBase : IDisposable
    {
        // Cells of the isometric grid (map coordinates, y down): B, C and D are A's neighbours
        // down-right, up-right and right.
        protected static readonly Vector2 A = new Vector2(1737.5f, 1424.5f), B = A + new Vector2(139, 77), C = A + new Vector2(139, -77), D = A + new Vector2(278, 0);

        readonly CanvasFreeze freeze;
        protected readonly Camera camera;

        protected static PlacementController Canvas => ViewModelMaster.MapCanvasViewModel;
        protected static SelectionManager Adjust => ViewModelMaster.AdjustMenuViewModel;
        protected static AdjustMenu AdjustView => EngineLoop.Behaviours.OfType<AdjustMenu>().First();
        protected static List<Placeable> Named(string name) => Canvas.PlaceablesOnMap().Where(p => p.Name == name).ToList();

        protected CanvasTestBase()
        {
            TestApp.Start();
            freeze = new CanvasFreeze();
            freeze.Unfreeze();
            Run("frames 4");
            camera = Camera.allCameras.First(c => c.name == "CanvasCamera");
        }

        public virtual void Dispose()
        {
            foreach (var key in new[] { "LeftControl", "LeftAlt", "LeftShift" })
                Run("release " + key);
            Run("mouse 5 5");
            Run("call ToolBar.ToggleNormalSelectionClicked");
            Run("call ToolsMenu.BuildClicked");
            ViewModelMaster.BuildMenuViewModel.SelectedPlaceable = null;
            ViewModelMaster.DecorateMenuViewModel.SelectedPlaceable = null;
            Adjust.Selection = null;
            Canvas.DeleteAllPlaceablesSilently();
            MapCanvasScrollView.Instance.ZoomAllTheWayOut();
            freeze.Dispose();
            Run("frames 4");
        }


        protected static PlaceableTemplate Template(string name) => PlaceableTemplate.ExistingMasters.Values.First(t => t.Name == name);

        /// <summary>Chooses a placeable in the Build or Decorate menu, as a click on its row does.</summary>
        protected static void Choose(string tab, string name)
        {
            Run("mouse 5 5");
            Run($"call ToolsMenu.{tab}Clicked");
            var menu = tab == "Build" ? (PlaceableBrowserBase)ViewModelMaster.BuildMenuViewModel : ViewModelMaster.DecorateMenuViewModel;
            menu.SelectedPlaceable = Template(name);
        }

        protected void MouseAt(Vector2 map)
        {
            var screen = camera.WorldToScreenPoint(new Vector3(map.x, -map.y, 0));
            Run($"mouse {screen.x.ToString("R", CultureInfo.InvariantCulture)} {screen.y.ToString("R", CultureInfo.InvariantCulture)}");
        }

        protected void Click(Vector2 map)
        {
            MouseAt(map);
            Run("down 0");
            Run("up 0");
        }

        protected void Drag(Vector2 from, Vector2 to, int button = 0)
        {
            MouseAt(from);
            Run($"down {button}");
            MouseAt((from + to) / 2);
            MouseAt(to);
            Run($"up {button}");
        }

        /// <summary>Places with a click, then lets time pass so the next edit is its own undo step.</summary>
        protected void Place(string tab, string name, Vector2 at)
        {
            Choose(tab, name);
            Click(at);
            Run("wait 0.15");
        }

        protected static void Near(Vector2 expected, Vector3 actual)
        {
            Assert.Equal(expected.x, actual.x, 1);
            Assert.Equal(expected.y, actual.y, 1);
        }
    }
}
