using System;
using System.Linq;
using MarkLight;
using MarkLight.Views.UI;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using View.Views;
using Model.Utility;
using View.Views.MapCanvas;

namespace Host
{
    /// <summary>
    /// Builds the two scenes the code loads by name, as the engine's scene files would.
    /// </summary>
    public static class Scenes
    {
        public static void Register()
        {
            SceneManager.RegisterScene("SplashScreen", BuildSplashScreen);
            SceneManager.RegisterScene("DungeonBuilder", BuildMainScene);
        }

        static T Add<T>(string name, Transform parent = null) where T : Component
        {
            var gameObject = new GameObject(name);
            if (parent != null)
                gameObject.transform.SetParent(parent, false);
            return gameObject.AddComponent<T>();
        }

        static Transform Label(string name, Transform parent) => Add<TextMeshPro>(name, parent).transform;

        static void BuildSplashScreen()
        {
            var camera = Add<Camera>("SplashCamera");
            camera.orthographicSize = 5.4f;
            var splashObject = new GameObject("SplashScreen");
            var parent = splashObject.transform;
            var splash = splashObject.AddComponent<SplashScreen>();
            splash.SplashCamera = camera;
            splash.SplashScreenSprite = Add<SpriteRenderer>("SplashScreenSprite", parent);
            splash.DevelopedBy = Label("DevelopedBy", parent);
            splash.MadePossibleByYou = Label("MadePossibleByYou", parent);
            splash.Loading = Label("Loading", parent);
            splash.ComponentLoading = Label("ComponentLoading", parent);
            splash.Version = Label("Version", parent);
            splash.ServerVersion = Label("ServerVersion", parent);
        }

        static void BuildMainScene()
        {
            var camera = Add<Camera>("CanvasCamera");
            camera.orthographicSize = 5.4f;
            Add<UnityTimerMaster>("UnityTimerMaster");

            // The root view; the views below it that no other view holds as a field.
            var root = Add<DungeonBuilderMainView>("DungeonBuilderMainView").transform;
            AddView<LogIn>(root);
            AddView<ToolsMenu>(root);
            AddView<MenuBar>(root);
            AddView<ToolBar>(root);
            AddView<StatusBar>(root);
            AddView<MainMenu>(root);
            AddView<ToolTip>(root);
            EngineLoop.Behaviours.OfType<ToolTip>().First().Alpha.DirectValue = 0f; // hidden until shown, as its layout has it
            AddView<About>(root);
            AddView<InstallationNotice>(root);
            AddView<MapSettings>(root);
            AddView<Preferences>(root);
            AddView<SaveLoad>(root);
            AddView<ExportImage>(root);
            AddView<InstallImageMagickPrompt>(root);
            EngineLoop.Behaviours.OfType<InstallImageMagickPrompt>().First().Deactivate(); // hidden until shown, as its layout has it
            CanvasLayout(root);

            // The map canvas behaviours and the prefabs and parents they reference.
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            var p = prefabs.transform;
            var canvas = Add<CanvasManager>("CanvasManager");
            canvas.BlockerHorizontalPrefab = Sprite("BlockerHorizontal", p, 0);
            canvas.BlockerVerticalPrefab = Sprite("BlockerVertical", p, 0);
            canvas.TextBoxHighlightPrefab = Sprite("TextBoxHighlight", p, 8);
            canvas.SelectionPolygonMaterial = new Material((Shader)null);
            var objects = Add<MapCanvasGameObjectManager>("MapCanvasGameObjectManager");
            objects.SpritePlaceablePrefab = Sprite("SpritePlaceable", p, 8);
            objects.TextPlaceablePrefab = Label("TextPlaceable", p);
            objects.TextPlaceablePrefab.gameObject.AddComponent<BoxCollider2D>();
            objects.TextPlaceablePrefab.gameObject.layer = 8;
            objects.TemplatesParentTransform = new GameObject("Templates").transform;
            objects.PlaceablesParentTransform = new GameObject("Placeables").transform;
            var visibility = Add<MapCanvasVisibilityManager>("MapCanvasVisibilityManager");
            visibility.SightBlockerPrefab = Sprite("SightBlocker", p, 10);
            visibility.SightBlockerPrefabWhite = Sprite("SightBlockerWhite", p, 10);
            visibility.SightBlockerParent = new GameObject("SightBlockers").transform;
            // A fog tile is a diamond reaching TileWidth and TileHeight from its centre, so the
            // tiles GenerateSightBlockers lays out cover the map without gaps.
            float w = IsoPlacementMath.TileWidth, h = IsoPlacementMath.TileHeight;
            foreach (var fog in new[] { visibility.SightBlockerPrefab, visibility.SightBlockerPrefabWhite })
                fog.gameObject.AddComponent<PolygonCollider2D>().points = new[] { new Vector2(-w, 0), new Vector2(0, h), new Vector2(w, 0), new Vector2(0, -h) };
            Add<ImageExportManager>("ImageExportManager");
            var texture = new GameObject("MapTexture");
            texture.AddComponent<SpriteRenderer>();
            texture.AddComponent<BlendModes.BlendModeEffect>();
            texture.AddComponent<MapTextureHandler>();
            Add<MenuBindings>("MenuBindings");
            BindMapSizeInputs();
            Add<AdjustMenuLayout>("AdjustMenuLayout");
        }

        // The layout's width and height inputs show MapSettings.MapWidth/MapHeight and call
        // MapSizeCustomValueChanged when their text changes (typed or set by a preset).
        static void BindMapSizeInputs()
        {
            var view = EngineLoop.Behaviours.OfType<MapSettings>().Single();
            foreach (var field in new[] { view.MapWidth, view.MapHeight })
            {
                var shown = field.Value;
                field.ValueSet += (s, e) =>
                {
                    if (field.Value == shown) return;
                    shown = field.Value;
                    view.MapSizeCustomValueChanged();
                };
            }
        }

        /// <summary>
        /// Where the Adjust menu's layout puts the controls its code finds under the mouse, in the
        /// tools menu on the left: a row of colour swatches (the character's or the text's, shown
        /// while such an item is selected) and below it the five text orientation buttons.
        /// </summary>
        class AdjustMenuLayout : MonoBehaviour
        {
            void Awake()
            {
                var adjust = EngineLoop.Behaviours.OfType<AdjustMenu>().First();
                var character = new[] { adjust.ColorButton0, adjust.ColorButton1, adjust.ColorButton2, adjust.ColorButton3, adjust.ColorButton4, adjust.ColorButton5, adjust.ColorButton6 };
                var text = new[] { adjust.ColorButtonText0, adjust.ColorButtonText1, adjust.ColorButtonText2, adjust.ColorButtonText3, adjust.ColorButtonText4, adjust.ColorButtonText5, adjust.ColorButtonText6 };
                // Swatches centred at screen x 40, 80, ... and y 380; orientation buttons at x 60, 120, ... and y 440.
                Row(character, 40, 30, 700);
                Row(text, 40, 30, 700);
                Row(new[] { adjust.ButtonTextOrientationIsoDownWall, adjust.ButtonTextOrientationIsoDownFloor, adjust.ButtonTextOrientationNormal, adjust.ButtonTextOrientationIsoUpWall, adjust.ButtonTextOrientationIsoUpFloor }, 60, 50, 640);
                Show(character, adjust.CharacterSelected);
                Show(text, adjust.TextSelected);
                adjust.CharacterSelected.ValueSet += (s, e) => Show(character, adjust.CharacterSelected);
                adjust.TextSelected.ValueSet += (s, e) => Show(text, adjust.TextSelected);
            }

            static void Row(Button[] buttons, float step, float width, float fromTop)
            {
                for (var i = 0; i < buttons.Length; i++)
                {
                    buttons[i].Width.Value = new ElementSize(width);
                    buttons[i].Height.Value = new ElementSize(30);
                    buttons[i].Offset.Value = new ElementMargin(step * (i + 1) - Screen.width / 2f, fromTop - Screen.height / 2f, 0, 0);
                }
            }

            static void Show(Button[] buttons, _bool selected)
            {
                foreach (var button in buttons)
                    button.IsActive.Value = selected.Value;
            }
        }

        /// <summary>
        /// What the menus' layouts set, once the views are created: each placeable menu's
        /// category box and placeable list show its lists, and choosing a row calls its handler;
        /// the main menu's background is 215 px wide.
        /// </summary>
        class MenuBindings : MonoBehaviour
        {
            void Awake()
            {
                EngineLoop.Behaviours.OfType<MainMenu>().First().BackgroundTexture.Width.Value = new ElementSize(215);
                var tools = EngineLoop.Behaviours.OfType<ToolsMenu>().First();
                foreach (PlaceableMenu menu in new PlaceableMenu[] { tools.BuildTab, tools.DecorateTab, tools.SummonTab })
                {
                    menu.CategoriesComboBox.ComboBoxList.Items.Value = menu.Categories;
                    menu.PlaceableList.Items.Value = menu.FilteredPlaceables;
                    menu.CategoriesComboBox.SelectedItem.ValueSet += (s, e) => menu.CategorySelectionChanged();
                    menu.PlaceableList.SelectedItem.ValueSet += (s, e) => menu.PlaceableSelectionChanged();
                }
            }
        }

        /// <summary>
        /// The map canvas's place in the layout: right of the tools menu, under the menu and tool
        /// bars, above the status bar, with 20-pixel scrollbars on its right and bottom. The
        /// canvas camera's viewport follows the drawing area (MapCanvasScrollView.Update).
        /// </summary>
        static void CanvasLayout(Transform root)
        {
            var area = Add<Region>("MapCanvasArea", root);
            area.Margin.Value = new ElementMargin(360, 60, 0, 30);
            var scrollView = Add<MapCanvasScrollView>("MapCanvasScrollView", area.transform);
            var t = scrollView.transform;
            scrollView.DrawingArea = Add<Region>("DrawingArea", t);
            scrollView.DrawingArea.Margin.Value = new ElementMargin(0, 0, 20, 20);
            scrollView.BottomRegion = Add<Region>("BottomRegion", t);
            scrollView.BottomRegion.Height.Value = new ElementSize(20);
            scrollView.BottomRegion.Offset.Value = new ElementMargin(0, (990 - 20) / 2f, 0, 0);
            scrollView.HorizontalScrollbar = Add<Scrollbar>("HorizontalScrollbar", t);
            scrollView.HorizontalScrollbar.Height.Value = new ElementSize(20);
            scrollView.HorizontalScrollbar.Margin.Value = new ElementMargin(0, 0, 20, 0);
            scrollView.HorizontalScrollbar.Offset.Value = new ElementMargin(0, (990 - 20) / 2f, 0, 0);
            scrollView.VerticalScrollbar = Add<Scrollbar>("VerticalScrollbar", t);
            scrollView.VerticalScrollbar.Width.Value = new ElementSize(20);
            scrollView.VerticalScrollbar.Margin.Value = new ElementMargin(0, 0, 0, 20);
            scrollView.VerticalScrollbar.Offset.Value = new ElementMargin((1560 - 20) / 2f, 0, 0, 0);
        }

        static Transform Sprite(string name, Transform parent, int layer)
        {
            var renderer = Add<SpriteRenderer>(name, parent);
            renderer.gameObject.layer = layer;
            return renderer.transform;
        }

        static void AddView<T>(Transform root) where T : MarkLight.View
        {
            if (!EngineLoop.Behaviours.OfType<T>().Any())
                Add<T>(typeof(T).Name, root);
        }
    }
}
