/*
 * Runs the map settings dialog. The static ShowMapSettings raises a flag that Update polls each
 * frame. On the first visible frame Update snapshots Session into _oldSettings, then seeds the
 * colour, texture and both dropdowns from that snapshot and freezes the canvas. Size, colour and
 * texture edits are written to Session as they happen. CancelChanges hands the snapshot back to
 * Session. Save records an undo action pairing the current settings with the snapshot and, for a
 * new map, clears the placeables and builds the map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static AppBootstrap;
using MarkLight;
using MarkLight.Views.UI;
using Model.Domain;
using Model.UI;
using UnityEngine;
using View.Converters;

namespace View.Views
{
    /// <summary>
    /// Settings dialog for the map. Edits are written to Session as they happen so the map
    /// previews them; the snapshot taken on opening is what Cancel restores and what Save records
    /// as the undo step's previous state.
    /// </summary>
    public class MapSettings : UIView
    {
        /// <summary>
        /// The 24 preset colour swatches, whose background colours are the palette. Initialize
        /// gathers them into _colorButtons, which the mouse handling in Update and the toggle loop
        /// in SetColor walk through.
        /// </summary>
        public MarkLight.Views.UI.Button ColorButton0;
        public MarkLight.Views.UI.Button ColorButton1;
        public MarkLight.Views.UI.Button ColorButton2;
        public MarkLight.Views.UI.Button ColorButton3;
        public MarkLight.Views.UI.Button ColorButton4;
        public MarkLight.Views.UI.Button ColorButton5;
        public MarkLight.Views.UI.Button ColorButton6;
        public MarkLight.Views.UI.Button ColorButton7;
        public MarkLight.Views.UI.Button ColorButton8;
        public MarkLight.Views.UI.Button ColorButton9;
        public MarkLight.Views.UI.Button ColorButton10;
        public MarkLight.Views.UI.Button ColorButton11;
        public MarkLight.Views.UI.Button ColorButton12;
        public MarkLight.Views.UI.Button ColorButton13;
        public MarkLight.Views.UI.Button ColorButton14;
        public MarkLight.Views.UI.Button ColorButton15;
        public MarkLight.Views.UI.Button ColorButton16;
        public MarkLight.Views.UI.Button ColorButton17;
        public MarkLight.Views.UI.Button ColorButton18;
        public MarkLight.Views.UI.Button ColorButton19;
        public MarkLight.Views.UI.Button ColorButton20;
        public MarkLight.Views.UI.Button ColorButton21;
        public MarkLight.Views.UI.Button ColorButton22;
        public MarkLight.Views.UI.Button ColorButton23;
        /// <summary>
        /// The colour SetColor last applied. SetColor compares against it so a repeated call with
        /// the same colour does not rewrite the text fields and toggles.
        /// </summary>
        public _Color MapColor = new _Color();

        public _int MapWidth = new _int();

        public _int MapHeight = new _int();

        /// <summary>
        /// True unless Custom is selected, so the width and height fields are editable only for a
        /// custom size.
        /// </summary>
        public _bool CustomSizesLocked = new _bool();

        public _bool LimitSizesForDemo = new _bool();

        /// <summary>
        /// Opacity of the size fields: 1 when Custom is selected, 0.7 when a preset is selected.
        /// </summary>
        public _float CustomSizesAlpha = new _float();

        /// <summary>
        /// Item values are paper codes read by UpdateCustomValuesFromPaperSelection, not list
        /// positions. A-sizes run 5 down to 0, US sizes run 6 to 10, and Custom is -1.
        /// </summary>
        public ObservableList<ListItem<int>> MapSizes = new ObservableList<ListItem<int>>();

        /// <summary>
        /// true means landscape, which puts the long side in MapWidth. false means portrait.
        /// </summary>
        public ObservableList<ListItem<bool>> MapOrientations = new ObservableList<ListItem<bool>>();

        /// <summary>
        /// The preset button whose colour equalled Session's colour when the dialog opened, or null
        /// if no swatch matched.
        /// </summary>
        public MarkLight.Views.UI.Button _oldMapColorButton;

        /// <summary>
        /// Snapshot taken on the opening frame, before any edit reaches Session.
        /// </summary>
        public MapSettingContainer _oldSettings;

        public _string HeaderText = new _string();

        public _string TextureName = new _string();

        public MarkLight.Views.UI.Image TextureImage;

        /// <summary>
        /// Index order follows ColorButton0 to ColorButton23, as listed in Initialize.
        /// </summary>
        private List<MarkLight.Views.UI.Button> _colorButtons;

        /// <summary>
        /// ColorHex, ColorR, ColorG and ColorB mirror the current colour as text. SetColor writes
        /// them, and ColorHexValueChanged and ColorRgbValueChanged parse them back.
        /// </summary>
        public _string ColorHex = new _string();

        public _string ColorR = new _string();

        public _string ColorG = new _string();

        public _string ColorB = new _string();

        /// <summary>
        /// Static so that the static ShowMapSettings can request the dialog without an instance.
        /// Update reads the flag each frame.
        /// </summary>
        static bool _showMapSettings;

        static bool _creatingNewMap;
    
        /// <summary>
        /// Key is the name stored in Session.MapTexture and used for the preview path. Value is the
        /// translated display name. UpdateTexture rebuilds the list so the names follow the current
        /// language.
        /// </summary>
        List<KeyValuePair<string, string>> _textures = new List<KeyValuePair<string, string>>
        { 
            new KeyValuePair<string, string>("None", LanguageCatalog.Translate("TextureNone")),
            new KeyValuePair<string, string>("Paper 1", LanguageCatalog.Translate("TexturePaper1")),
            new KeyValuePair<string, string>("Paper 2", LanguageCatalog.Translate("TexturePaper2"))
        };

        /// <summary>
        /// The index can drift out of range through Next and Previous. UpdateTexture wraps it, so
        /// -1 becomes the last texture.
        /// </summary>
        int _currentTextureIndex = -1;
    
        public _string LabelSize = new _string();

        public _string LabelOrientation = new _string();

        public _string LabelWidth = new _string();

        public _string LabelHeight = new _string();

        public _string LabelColourRGB = new _string();

        public _string LabelColourHex = new _string();

        public _string LabelPredefinedColours = new _string();

        public _string LabelTexture = new _string();

        public _string LabelOK = new _string();

        public _string LabelCancel = new _string();
    
        public override void Initialize()
        {
            // First throws if Session.MapTexture is not one of the keys in _textures, so the
            // stored texture must be "None", "Paper 1" or "Paper 2".
            _currentTextureIndex = _textures.IndexOf(_textures.First(x => x.Key == Session.MapTexture.Value));
            // The colour buttons are gathered only after the texture lookup.
            _colorButtons = new List<MarkLight.Views.UI.Button>
            {
                ColorButton0,
                ColorButton1,
                ColorButton2,
                ColorButton3,
                ColorButton4,
                ColorButton5,
                ColorButton6,
                ColorButton7,
                ColorButton8,
                ColorButton9,
                ColorButton10,
                ColorButton11,
                ColorButton12,
                ColorButton13,
                ColorButton14,
                ColorButton15,
                ColorButton16,
                ColorButton17,
                ColorButton18,
                ColorButton19,
                ColorButton20,
                ColorButton21,
                ColorButton22,
                ColorButton23,
            };

            // These three calls run again on every opening in Update. The header depends on
            // _creatingNewMap, and the texture depends on the Session value at that moment.
            UpdateLabels();
            UpdateDropDowns();
            UpdateTexture();

            base.Initialize();
        }
    
        /// <summary>
        /// Only raises the flags. The dialog appears on the next Update. newMap selects the "new
        /// map" header and makes Save build a fresh map.
        /// </summary>
        internal static void ShowMapSettings(bool newMap)
        {
            _showMapSettings = true;
            _creatingNewMap = newMap;
        }

        /// <summary>
        /// SelectedItem is null when the list has no selection, and then nothing is updated. For
        /// example, picking A4 (value 4) locks the fields, dims them to 0.7 and fills them with
        /// 3508 by 2480 in landscape.
        /// </summary>
        public void MapSizeSelectionChanged()
        {
            if (MapSizes.SelectedItem == null)
                return;
            var custom = MapSizes.SelectedItem.Value == -1;
            CustomSizesLocked.Value = !custom;
            CustomSizesAlpha.Value = custom ? 1 : 0.7f;
            UpdateCustomValuesFromPaperSelection();
        }
    
        /// <summary>
        /// Caps each side at 50000 with no lower bound in this method. For example, a typed width
        /// of 60000 becomes 50000 before it reaches Session.MapSizeX.
        /// </summary>
        public void MapSizeCustomValueChanged()
        {
            MapWidth.Value = Math.Min(50000, MapWidth.Value);
            MapHeight.Value = Math.Min(50000, MapHeight.Value);
            // Writes to Session only when the value differs, so an unchanged size is not set
            // again.
            if (Session.MapSizeX.Value != MapWidth.Value)
                Session.MapSizeX.Value = MapWidth.Value;
            if (Session.MapSizeY.Value != MapHeight.Value)
                Session.MapSizeY.Value = MapHeight.Value;
        }
    
        /// <summary>
        /// The index is not bounded here. For example, with 3 textures, Next from index 2 gives 3,
        /// which UpdateTexture wraps to 0.
        /// </summary>
        public void NextTextureClicked()
        {
            _currentTextureIndex++;
            UpdateTexture();
        }
    
        /// <summary>
        /// From index 0 this gives -1, which UpdateTexture wraps to the last texture.
        /// </summary>
        public void PreviousTextureClicked()
        {
            _currentTextureIndex--;
            UpdateTexture();
        }
    
        /// <summary>
        /// Live edits are already in Session, so the snapshot is passed to Session.ApplyMapSettings
        /// to roll the preview back before the dialog closes.
        /// </summary>
        public void CancelChanges()
        {
            Session.ApplyMapSettings(_oldSettings);
            CloseWindow();
        }
    
        /// <summary>
        /// Session already holds the edited settings, so nothing is applied here. The undo action
        /// gets the current settings as the new state and _oldSettings as the previous state.
        /// </summary>
        public void Save()
        {
            CloseWindow();
            ViewModelMaster.UndoRedoViewModel.AddAction(new MapSettingsChangeAction(Session.BuildMapSettings(), _oldSettings));
            if (_creatingNewMap)
            {
                // A new map starts with the placeables cleared, the map built by
                // MapFactory.CreateNewMap, and Session.IsLocked switched off.
                ViewModelMaster.MapCanvasViewModel.ClearAllPlaceables();
                MapFactory.CreateNewMap();
                Session.IsLocked.Value = false;
            }
        }
    
        void Update()
        {
            // Runs once, on the frame the dialog turns visible. _oldSettings must be captured
            // before SetColor and UpdateTexture, because both write straight into Session and
            // would overwrite the state being saved.
            if (!IsVisible.Value && _showMapSettings)
            {
                _oldMapColorButton = _colorButtons.FirstOrDefault(x => x.BackgroundColor.Value == Session.MapColor.Value);
                _oldSettings = Session.BuildMapSettings();
                _currentTextureIndex = _textures.IndexOf(_textures.First(x => x.Key == _oldSettings.MapTexture));
                SetColor(_oldSettings.MapColor);
                CanvasManager.Freeze(this);
                UpdateLabels();
                UpdateDropDowns();
                SetDropdownsBasedOnMapSize();
                UpdateTexture();
            }
            // Visibility follows the flag every frame, so CloseWindow hides the dialog on the next
            // Update rather than immediately.
            IsVisible.Value = _showMapSettings;
            
            if (IsVisible)
            {
                if (Input.GetMouseButtonUp(0))
                {
                    // A release of the left button over a swatch applies that swatch's colour.
                    // Releases elsewhere are ignored.
                    var colorButton = _colorButtons.FirstOrDefault(x => x.ContainsMouse(Input.mousePosition, false, false));
                    if (colorButton != null)
                        SetColor(colorButton.BackgroundColor.Value);
                }
                // Escape behaves the same as Cancel and restores the snapshot.
                if (Input.GetKeyUp(KeyCode.Escape))
                    CancelChanges();
            }
        }
    
        void UpdateLabels()
        {
            // The header is the only label that depends on the mode.
            HeaderText.Value = _creatingNewMap ? LanguageCatalog.Translate("NewMapSettings") : LanguageCatalog.Translate("MapSettings");
            LabelSize.Value = LanguageCatalog.Translate("Size");
            LabelOrientation.Value = LanguageCatalog.Translate("Orientation");
            LabelWidth.Value = LanguageCatalog.Translate("MapWidth");
            LabelHeight.Value = LanguageCatalog.Translate("MapHeight");
            LabelColourRGB.Value = LanguageCatalog.Translate("ColourRGB");
            LabelColourHex.Value = LanguageCatalog.Translate("ColourHex");
            LabelPredefinedColours.Value = LanguageCatalog.Translate("PredefinedColours");
            LabelTexture.Value = LanguageCatalog.Translate("Texture");
            LabelOK.Value = LanguageCatalog.Translate("OK");
            LabelCancel.Value = LanguageCatalog.Translate("Cancel");
        }
    
        /// <summary>
        /// Rebuilds both lists with the current translations. For the size list it keeps the
        /// previous selection index, because clearing the list would otherwise lose the selection.
        /// </summary>
        void UpdateDropDowns()
        {
            MapOrientations.Clear();
            MapOrientations.AddRange(new ObservableList<ListItem<bool>>
            {
                new ListItem<bool> { Value = true, Text = LanguageCatalog.Translate("OrientationLandscape") },
                new ListItem<bool> { Value = false, Text = LanguageCatalog.Translate("OrientationPortrait") }
            });
            // Landscape is the default only when nothing is selected. SetDropdownsBasedOnMapSize
            // later picks the orientation from the actual map size.
            if (MapOrientations.SelectedItem == null)
                MapOrientations.SelectedItem = MapOrientations.First();

            
            // In demo mode only A5 and A4 are real choices. Every other entry, Custom included, is
            // labelled as not in the demo and carries value 5, so choosing it fills in A5
            // dimensions.
            if (Session.IsDemoMode)
            {
                var selectedIndex = MapSizes.SelectedIndex;
                MapSizes.Clear();
                MapSizes.AddRange(new List<ListItem<int>>
                {
                    new ListItem<int> { Value = 5, Text = LanguageCatalog.Translate("PaperSizeA5") },
                    new ListItem<int> { Value = 4, Text = LanguageCatalog.Translate("PaperSizeA4") },
                    new ListItem<int> { Value = 5, Text = $"{LanguageCatalog.Translate("PaperSizeA3")} {LanguageCatalog.Translate("PaperSizeNotInDemo")}" },
                    new ListItem<int> { Value = 5, Text = $"{LanguageCatalog.Translate("PaperSizeA2")} {LanguageCatalog.Translate("PaperSizeNotInDemo")}" },
                    new ListItem<int> { Value = 5, Text = $"{LanguageCatalog.Translate("PaperSizeA1")} {LanguageCatalog.Translate("PaperSizeNotInDemo")}" },
                    new ListItem<int> { Value = 5, Text = $"{LanguageCatalog.Translate("PaperSizeA0")} {LanguageCatalog.Translate("PaperSizeNotInDemo")}" },
                    new ListItem<int> { Value = 5, Text = $"{LanguageCatalog.Translate("PaperSizeUSLetter")} {LanguageCatalog.Translate("PaperSizeNotInDemo")}" },
                    new ListItem<int> { Value = 5, Text = $"{LanguageCatalog.Translate("PaperSizeUSLegal")} {LanguageCatalog.Translate("PaperSizeNotInDemo")}" },
                    new ListItem<int> { Value = 5, Text = $"{LanguageCatalog.Translate("PaperSizeUSTabloid")} {LanguageCatalog.Translate("PaperSizeNotInDemo")}" },
                    new ListItem<int> { Value = 5, Text = $"{LanguageCatalog.Translate("PaperSizeUSCrown")} {LanguageCatalog.Translate("PaperSizeNotInDemo")}" },
                    new ListItem<int> { Value = 5, Text = $"{LanguageCatalog.Translate("PaperSizeUSRoyal")} {LanguageCatalog.Translate("PaperSizeNotInDemo")}" },
                    new ListItem<int> { Value = 5, Text = $"{LanguageCatalog.Translate("PaperSizeCustom")} {LanguageCatalog.Translate("PaperSizeNotInDemo")}" },
                });
                // Clamps the previous index to 0..1, so an earlier index of 5 lands on A4, and -1
                // (no selection) lands on A5.
                MapSizes.SelectedItem = MapSizes[Math.Max(0, Math.Min(1, selectedIndex))];
            }
            else
            {
                var selectedIndex = MapSizes.SelectedIndex;
                MapSizes.Clear();
                MapSizes.AddRange(new ObservableList<ListItem<int>>
                {
                    new ListItem<int> { Value = 5, Text = LanguageCatalog.Translate("PaperSizeA5") },
                    new ListItem<int> { Value = 4, Text = LanguageCatalog.Translate("PaperSizeA4") },
                    new ListItem<int> { Value = 3, Text = LanguageCatalog.Translate("PaperSizeA3") },
                    new ListItem<int> { Value = 2, Text = LanguageCatalog.Translate("PaperSizeA2") },
                    new ListItem<int> { Value = 1, Text = LanguageCatalog.Translate("PaperSizeA1") },
                    new ListItem<int> { Value = 0, Text = LanguageCatalog.Translate("PaperSizeA0") },
                    new ListItem<int> { Value = 6, Text = LanguageCatalog.Translate("PaperSizeUSLetter") },
                    new ListItem<int> { Value = 7, Text = LanguageCatalog.Translate("PaperSizeUSLegal") },
                    new ListItem<int> { Value = 8, Text = LanguageCatalog.Translate("PaperSizeUSTabloid") },
                    new ListItem<int> { Value = 9, Text = LanguageCatalog.Translate("PaperSizeUSCrown") },
                    new ListItem<int> { Value = 10, Text = LanguageCatalog.Translate("PaperSizeUSRoyal") },
                    new ListItem<int> { Value = -1, Text = LanguageCatalog.Translate("PaperSizeCustom") },
                });
                // Only the lower bound is clamped, so -1 (no selection) selects A5.
                MapSizes.SelectedItem = MapSizes[Math.Max(0, selectedIndex)];
            }
        }
    
        void UpdateTexture()
        {
            _textures = new List<KeyValuePair<string, string>>
            { 
                new KeyValuePair<string, string>("None", LanguageCatalog.Translate("TextureNone")),
                new KeyValuePair<string, string>("Paper 1", LanguageCatalog.Translate("TexturePaper1")),
                new KeyValuePair<string, string>("Paper 2", LanguageCatalog.Translate("TexturePaper2"))
            };
            // Wraps in both directions so the texture carousel cycles. For example, 3 becomes 0
            // and -1 becomes 2.
            if (_currentTextureIndex < 0)
                _currentTextureIndex = _textures.Count - 1;
            if (_currentTextureIndex >= _textures.Count)
                _currentTextureIndex = 0;
            TextureName.Value = _textures[_currentTextureIndex].Value;
            // The preview sprite is loaded from MapTexturePreviews/ followed by the texture key.
            TextureImage.ImageComponent.sprite = FilePathToSpriteConverter.ToSprite($"MapTexturePreviews/{_textures[_currentTextureIndex].Key}", true);
            // Writing the key to Session lets the map preview the texture immediately.
            // CancelChanges undoes this through the snapshot.
            Session.MapTexture.Value = _textures[_currentTextureIndex].Key;
        }
    
        /// <summary>
        /// Closing does not restore anything. Callers that need to undo edits must apply the
        /// snapshot first, as CancelChanges does.
        /// </summary>
        void CloseWindow()
        {
            _showMapSettings = false;
            CanvasManager.UnFreeze(this);
        }
    
        /// <summary>
        /// Chooses the orientation and paper preset that match Session's current size. Orientation
        /// index 0 (landscape) requires width strictly greater than height, so a square map counts
        /// as portrait. For example, 2480 by 3508 gives long 3508 and short 2480, which selects
        /// portrait and A4 (index 1).
        /// </summary>
        void SetDropdownsBasedOnMapSize()
        {
            int longDimension, shortDimension;
            // The size is read into locals before MapSizeSelectionChanged can overwrite the
            // fields, and it is written back to them afterwards.
            int mapWidth = Session.MapSizeX, mapHeight = Session.MapSizeY;
            if (Session.MapSizeX > Session.MapSizeY)
            {
                longDimension = Session.MapSizeX;
                shortDimension = Session.MapSizeY;
                MapOrientations.SelectedIndex = 0;
            }
            else
            {
                longDimension = Session.MapSizeY;
                shortDimension = Session.MapSizeX;
                MapOrientations.SelectedIndex = 1;
            }
            // These pairs must match the ones in UpdateCustomValuesFromPaperSelection; otherwise a
            // map created from a preset will not be recognised when the dialog reopens. A size
            // with no match selects Custom.
            if (longDimension == 2480 && shortDimension == 1748)
                MapSizes.SelectedIndex = 0;
            else if (longDimension == 3508 && shortDimension == 2480) 
                MapSizes.SelectedIndex = 1;
            else if (longDimension == 4960 && shortDimension == 3508) 
                MapSizes.SelectedIndex = 2;
            else if (longDimension == 7016 && shortDimension == 4960)
                MapSizes.SelectedIndex = 3;
            else if (longDimension == 9933 && shortDimension == 7016) 
                MapSizes.SelectedIndex = 4;
            else if (longDimension == 14043 && shortDimension == 9933) 
                MapSizes.SelectedIndex = 5;
            else if (longDimension == 3300 && shortDimension == 2550)
                MapSizes.SelectedIndex = 6;
            else if (longDimension == 4200 && shortDimension == 2550)
                MapSizes.SelectedIndex = 7;
            else if (longDimension == 5100 && shortDimension == 3300)
                MapSizes.SelectedIndex = 8;
            else if (longDimension == 6000 && shortDimension == 4500)
                MapSizes.SelectedIndex = 9;
            else if (longDimension == 7500 && shortDimension == 6000)
                MapSizes.SelectedIndex = 10;
            else
                MapSizes.SelectedIndex = 11;
            // Re-applies the lock state, and for a matched preset writes the same width and height
            // back. The fields then show the map's own size, which the demo list's custom entry
            // (an A5 value) must not change.
            MapSizeSelectionChanged();
            // With Custom selected, UpdateCustomValuesFromPaperSelection changes nothing, and
            // these two lines show the map's real size.
            MapWidth.Value = mapWidth;
            MapHeight.Value = mapHeight;
        }
    
        /// <summary>
        /// Turns the selected paper code and orientation into a size in pixels. Custom (-1), or any
        /// other code, hits default and leaves the fields as they are. For example, US Letter (6)
        /// in portrait gives width 2550 and height 3300.
        /// </summary>
        void UpdateCustomValuesFromPaperSelection()
        {
            int longDimension, shortDimension;
            switch (MapSizes.SelectedItem.Value)
            {
                case 5: // A5
                    longDimension = 2480;
                    shortDimension = 1748;
                    break;
                case 4: // A4
                    longDimension = 3508;
                    shortDimension = 2480;
                    break;
                case 3: // A3
                    longDimension = 4960;
                    shortDimension = 3508;
                    break;
                case 2: // A2
                    longDimension = 7016;
                    shortDimension = 4960;
                    break;
                case 1: // A1
                    longDimension = 9933;
                    shortDimension = 7016;
                    break;
                case 0: // A0
                    longDimension = 14043;
                    shortDimension = 9933;
                    break;
                case 6: // US Letter
                    longDimension = 3300;
                    shortDimension = 2550;
                    break;
                case 7: // US Legal
                    longDimension = 4200;
                    shortDimension = 2550;
                    break;
                case 8: // US Tabloid
                    longDimension = 5100;
                    shortDimension = 3300;
                    break;
                case 9: // US Crown
                    longDimension = 6000;
                    shortDimension = 4500;
                    break;
                case 10: // US Royal
                    longDimension = 7500;
                    shortDimension = 6000;
                    break;
                default:
                    return;
            }
            // true is landscape, which puts the long side across the width.
            if (MapOrientations.SelectedItem.Value)
            {
                MapWidth.Value = longDimension;
                MapHeight.Value = shortDimension;
            }
            else
            {
                MapWidth.Value = shortDimension;
                MapHeight.Value = longDimension;
            }
        }
    
        /// <summary>
        /// A string that does not resolve to a colour leaves the colour unchanged. The catch
        /// swallows any exception, so half-typed input does nothing.
        /// </summary>
        void ColorHexValueChanged()
        {
            try
            {
                var color = ColorHelper.TryGetCachedHexColorOrNull(ColorHex.Value);
                if (color != null)
                    SetColor(color.Value);
            }
            catch {}
        }
    
        /// <summary>
        /// Each channel is parsed and capped at 255. Non-numeric or negative text makes uint.Parse
        /// throw, which the catch swallows, so the colour stays unchanged. For example, 300, 128, 0
        /// becomes 255, 128, 0, which is roughly 1.0, 0.502, 0.0.
        /// </summary>
        void ColorRgbValueChanged()
        {
            try
            {
                var r = Math.Min(uint.Parse(ColorR), 255u);
                var g = Math.Min(uint.Parse(ColorG), 255u);
                var b = Math.Min(uint.Parse(ColorB), 255u);
                var color = new Color(r / 255f, g / 255f, b / 255f, 1);
                SetColor(color);
            }
            catch {}
        }

        /// <summary>
        /// Used by Update to apply the snapshot's stored colour string through
        /// ColorHelper.GetCachedColorOrGray.
        /// </summary>
        void SetColor(string mapColor)
        {
            SetColor(ColorHelper.GetCachedColorOrGray(mapColor));
        }

        /// <summary>
        /// Skips everything when the colour equals MapColor. Otherwise it refreshes all mirrors
        /// before storing the colour in MapColor and Session.
        /// </summary>
        void SetColor(Color mapColor)
        {
            if (mapColor != MapColor.Value)
            {
                // Removes the opaque alpha prefix, so "#FF3366AA" is shown as "#3366AA".
                ColorHex.Value = ColorHelper.ColorToArgbHex(mapColor).Replace("#FF", "#");
                // Channels are truncated, not rounded, so 0.5 shows as 127.
                ColorR.Value = ((int) (mapColor.r * 255)).ToString();
                ColorG.Value = ((int) (mapColor.g * 255)).ToString();
                ColorB.Value = ((int) (mapColor.b * 255)).ToString();
                // Only a swatch whose colour exactly equals the new colour stays toggled on. A
                // custom colour turns every swatch off.
                foreach (var button in _colorButtons)
                    button.ToggleValue.Value = button.BackgroundColor.Value == mapColor;
                MapColor.Value = mapColor;
                Session.MapColor.Value = mapColor;
            }
        }
    }
}
