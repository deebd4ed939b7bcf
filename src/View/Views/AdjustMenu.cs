/*
 * Drives a side panel that edits whatever the selection manager reports as selected. It copies the
 * selection into bindable _bool, _string, _Color and list fields, and writes the user's edits back
 * to the placeable, its trigger settings, its group or its position. Selection and group events
 * only raise a flag, and LateUpdate then rebuilds the panel once through
 * HandleViewModelSelectionChange. Held stepper buttons store a name and a start time, which Update
 * turns into a growing per-frame step until a Clicked handler or ButtonMouseExit clears them.
 * Colour edits from buttons, hex or RGB boxes all pass through SetColor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using MarkLight;
using MarkLight.Views.UI;
using Model;
using Model.Domain;
using Model.Enums;
using Model.UI;
using UnityEngine;
using View.Views.MapCanvas;
using Font = Model.Enums.Font;
using TextAlignment = Model.Enums.TextAlignment;

namespace View.Views {
    /// <summary>
    /// Side panel for adjusting the selected placeables.
    /// </summary>
    public class AdjustMenu : UIView {
        /// <summary>
        /// Name of the stepper button being held, matched by the switch in
        /// HandleAcceleratingButtonsMouseDown; null when no button is held, and ButtonMouseExit
        /// resets it.
        /// </summary>
        string _mouseDownOnButton;
        /// <summary>
        /// Time the held button went down. Update runs the accelerating step only while this has a
        /// value, so clearing it stops the repeats.
        /// </summary>
        DateTime? _mouseDownOnButtonTime;
        /// <summary>
        /// Half-second ticks already counted during the current hold. It only advances when the
        /// selection contains a snapping item, and every Clicked stepper skips its single step once
        /// it is non-zero.
        /// </summary>
        int _mouseDownHalfSecondsExpired;

        /// <summary>
        /// Source of the selection, the sole selected placeable, and the group, move, rotate and
        /// delete operations used by the panel.
        /// </summary>
        SelectionManager _adjustMenuViewModel;
        /// <summary>
        /// Session object that gives the map colour, the saving state and the change-source
        /// fallback hook used while text is edited.
        /// </summary>
        MapSettingsController _settingsViewModel;
        /// <summary>
        /// Both colour palettes in one list, filled in Initialize. Update hit-tests them on
        /// mouse-up, and SetColor toggles each by comparing its background with the new colour.
        /// </summary>
        List<Button> _colorButtons;

		// Adjustment properties

		public Placeable SelectedPlaceable;
		/// <summary>
		/// The same object as SelectedPlaceable when that object is a PlaceableText, otherwise
		/// null; the text steppers and text handlers test it for null first.
		/// </summary>
		public PlaceableText SelectedPlaceableText;
		/// <summary>
		/// The same object as SelectedPlaceable when that object is a PlaceableCharacter, otherwise
		/// null; the sight range code tests it for null first.
		/// </summary>
		public PlaceableCharacter SelectedCharacter;
		/// <summary>
		/// Set once in Initialize from the 260-pixel panel size.
		/// </summary>
		public int MaxImageWidth;
		public int MaxImageHeight;
		public float RotateDisabledAlpha;
		public float RotateEnabledAlpha;
		public float One;
		public ComboBox SelectionModeComboBox;
		public ListItem<string> SelectionMode;
		public PlaceableGroup CurrentGroup;

		/// <summary>
		/// Recomputed by HandleViewModelSelectionChange. UpdateColours, UpdateLabels and SetColor
		/// branch on TextSelected and CharacterSelected, so those two must be set before the others
		/// run.
		/// </summary>
		public _bool SomethingSelected = new _bool();
		public _bool MultipleItemsSelected = new _bool();
		public _bool TextSelected = new _bool();
		public _bool CharacterSelected = new _bool();
		public _bool ImageSelected = new _bool();
		public _bool NonPlayableImageSelected = new _bool();
		/// <summary>
		/// True with no sole selection, and also when the sole placeable snaps to edges or corners
		/// or its template does not allow mirroring. RotateClicked depends on it being true
		/// whenever SelectedPlaceable is null.
		/// </summary>
		public _bool RotateDisabled = new _bool();
		/// <summary>
		/// True exactly when TextSelected or CharacterSelected is true. It gates colour-button
		/// clicks in Update and all of SetColor.
		/// </summary>
		public _bool ColourableSelected = new _bool();
		public ObservableList<ListItem<string>> SelectionModes = new ObservableList<ListItem<string>> {
            new ListItem<string> { Text = "Single" }, new ListItem<string> { Text = "Rectangle" },
            new ListItem<string> { Text = "Line" }, new ListItem<string> { Text = "Line (Mirrored)" }
        };
		/// <summary>
		/// Reflects whether the current selection has a group; only UpdateGroup writes it.
		/// </summary>
		public _bool GroupCheckBoxChecked = new _bool();
		/// <summary>
		/// Each ValueSet on this flag creates or drops the sole placeable's TriggerSettings through
		/// TriggerCheckBoxCheckedChanged.
		/// </summary>
		public _bool TriggerCheckBoxChecked = new _bool();
		public _bool TriggerAllowHighlight = new _bool();
		public _bool TriggerHideWhenTriggered = new _bool();
		/// <summary>
		/// The second size is 434 without a group and 584 with one, as set in Initialize and
		/// UpdateGroup.
		/// </summary>
		public _ElementMargin TriggerFrameMargin = new _ElementMargin();
		public _ElementMargin TriggerSettingsMargin = new _ElementMargin();
		/// <summary>
		/// Both lists hold one item per group and are rebuilt together by SetTriggerGroupSettings.
		/// A group checked in one list is disabled in the other.
		/// </summary>
		public ObservableList<ListItemGroup> TriggerGroupsToHide = new ObservableList<ListItemGroup> { };
		public ObservableList<ListItemGroup> TriggerGroupsToReveal = new ObservableList<ListItemGroup> { };
		/// <summary>
		/// Filled by UpdateLabels with translated names, so it is rebuilt on every language change.
		/// </summary>
		public ObservableList<ListItem<TextAlignment>> TextAlignments = new ObservableList<ListItem<TextAlignment>>();
		/// <summary>
		/// Display names paired with Font enum values. FontChanged stores the selected item's
		/// Value, and HandleViewModelSelectionChange selects the item whose Value matches the
		/// text's font.
		/// </summary>
		public ObservableList<ListItem<Font>> Fonts = new ObservableList<ListItem<Font>> {
            new ListItem<Font> { Text = "Alex Brush", Value = Font.AlexBrush }, new ListItem<Font> { Text = "Architect's Daughter", Value = Font.ArchitectsDaughter },
            new ListItem<Font> { Text = "Avería", Value = Font.Averia }, new ListItem<Font> { Text = "Avería Bold", Value = Font.AveriaBold },
            new ListItem<Font> { Text = "Bilbo", Value = Font.Bilbo }, new ListItem<Font> { Text = "Bilbo Swash Caps", Value = Font.BilboSwashCaps },
            new ListItem<Font> { Text = "BrushRunes", Value = Font.BrushRunes }, new ListItem<Font> { Text = "Calligraphy Dragon Runes", Value = Font.CalligraphyDragonRunes },
            new ListItem<Font> { Text = "C Coker Hand 1", Value = Font.CCokerHand }, new ListItem<Font> { Text = "Dashley", Value = Font.Dashley },
            new ListItem<Font> { Text = "Eadui", Value = Font.Eadui }, new ListItem<Font> { Text = "Engineer Hand", Value = Font.EngineerHand },
            new ListItem<Font> { Text = "Feltpen", Value = Font.Feltpen }, new ListItem<Font> { Text = "Graziano", Value = Font.Graziano },
            new ListItem<Font> { Text = "Great Vibes", Value = Font.GreatVibes }, new ListItem<Font> { Text = "Libertinus Sans", Value = Font.LibertinusSans },
            new ListItem<Font> { Text = "Neythal", Value = Font.Neythal }, new ListItem<Font> { Text = "Neythal Bold", Value = Font.NeythalBold },
            new ListItem<Font> { Text = "Ron's Font", Value = Font.RonsFont }, new ListItem<Font> { Text = "Yahfie Normal", Value = Font.Yahfie },
            new ListItem<Font> { Text = "Yahfie Heavy", Value = Font.YahfieBold }, new ListItem<Font> { Text = "Yeahfie Light", Value = Font.YahfieLight },
		};
		/// <summary>
		/// Copy of the session map colour, refreshed in UpdateColours. SetColor stores a colour
		/// equal to it as null on the placeable.
		/// </summary>
		public _Color MapColor = new _Color();
		/// <summary>
		/// Tint shown for the selected image. UpdateColours takes it from
		/// MapCanvasGameObjectManager; SetColor sets it to a 0.5-weighted blend of map colour and
		/// tint, or to the plain map colour.
		/// </summary>
		public _Color SelectedImageTint = new _Color();
		/// <summary>
		/// Selection count followed by the translated "SelectedItems" text, or null when there is
		/// no selection.
		/// </summary>
		public _string MultipleItemsHeader = new _string();
		/// <summary>
		/// SetColor fills the hex box and the three RGB boxes together. ColorHexValueChanged and
		/// ColorRgbValueChanged parse them back into a colour.
		/// </summary>
		public _string ColorHex = new _string();
		public _string ColorR = new _string();
		public _string ColorG = new _string();
		public _string ColorB = new _string();
		public _bool PlayerCharacter = new _bool();
		/// <summary>
		/// Text of the sight range box; SightRangeValueSet parses it and clamps it to 0..60.
		/// </summary>
		public _string SightRange = new _string();
		/// <summary>
		/// Custom scale as whole-number percent text, for example "150" for 1.5; AssetScaleValueSet
		/// parses it back.
		/// </summary>
		public _string AssetScale = new _string();
		/// <summary>
		/// True when the sole placeable's template uses single placement.
		/// </summary>
		public _bool CanScale = new _bool();

		// Labels

		public _string LabelSelectToAdjust = new _string();
		/// <summary>
		/// Translated label texts, filled by UpdateLabels at start-up and on each language change.
		/// </summary>
		public _string LabelGroupVerb = new _string();
		public _string LabelGroupName = new _string();
		public _string LabelHideOnPlay = new _string();
		public _string LabelHideNow = new _string();
		public _string LabelBlocksSight = new _string();
		public _string LabelClickable = new _string();
		public _string LabelAllowHighlight = new _string();
		public _string LabelHideOnClick = new _string();
		public _string LabelHideTheseGroups = new _string();
		public _string LabelRevealTheseGroups = new _string();
		public _string LabelTextSettings = new _string();
		public _string LabelOtherSettings = new _string();
		public _string LabelTextContent = new _string();
		public _string LabelFont = new _string();
		public _string LabelAlignmentAndWrap = new _string();
		public _string LabelWrapText = new _string();
		public _string LabelTextBoxWidth = new _string();
		public _string LabelTextBoxHeight = new _string();
		public _string LabelFontSize = new _string();
		public _string LabelFitToBox = new _string();
		public _string LabelOrientation = new _string();
		public _string LabelColourRGB = new _string();
		public _string LabelColourHex = new _string();
		public _string LabelPredefinedColours = new _string();
		public _string LabelPlayerCharacter = new _string();
		public _string LabelSightRangeTiles = new _string();
		public _string LabelScale = new _string();
		public _string LabelCannotScale = new _string();
		public _string LabelNotes = new _string();

		/// <summary>
		/// Text colour palette, coloured from the _colorButton*ColorText constants in the same
		/// order, but only while text is selected.
		/// </summary>
		public Button ColorButtonText0, ColorButtonText1, ColorButtonText2, ColorButtonText3, ColorButtonText4, ColorButtonText5, ColorButtonText6;
		/// <summary>
		/// UpdateTextOrientationUI toggles exactly one of these buttons and gives its icon alpha 1,
		/// with 0.8 for the other icons.
		/// </summary>
		public Button ButtonTextOrientationIsoDownWall, ButtonTextOrientationIsoDownFloor, ButtonTextOrientationNormal, ButtonTextOrientationIsoUpWall, ButtonTextOrientationIsoUpFloor;
		public Image IconTextOrientationIsoDownWall, IconTextOrientationIsoDownFloor, IconTextOrientationNormal, IconTextOrientationIsoUpWall, IconTextOrientationIsoUpFloor;

		/// <summary>
		/// Hex strings resolved with ColorHelper.GetCachedColorOrGray for ColorButtonText0 to
		/// ColorButtonText6, one each.
		/// </summary>
		const string _colorButton0ColorText = "#242424";
		const string _colorButton1ColorText = "#424242";
		const string _colorButton2ColorText = "#565656";
		const string _colorButton3ColorText = "#7C7C7C";
		const string _colorButton4ColorText = "#B5B5B5";
		const string _colorButton5ColorText = "#222282";
		const string _colorButton6ColorText = "#A00000";

		// ColorButton0: the map colour.
		public Button ColorButton0;
		/// <summary>
		/// Character tint buttons, coloured from the _colorButton*ColorCharacter constants;
		/// ColorButton0 takes the live map colour instead.
		/// </summary>
		public Button ColorButton1, ColorButton2, ColorButton3, ColorButton4, ColorButton5, ColorButton6;

		const string _colorButton1ColorCharacter = "#565656"; // Grey, same as in `_colorButton2ColorText`.
		const string _colorButton2ColorCharacter = "#664700"; // Gold
		const string _colorButton3ColorCharacter = "#00661B"; // Green
		const string _colorButton4ColorCharacter = "#A90600"; // Red
		const string _colorButton5ColorCharacter = "#9400A8"; // Purple
		const string _colorButton6ColorCharacter = "#005CAD"; // Blue

		/// <summary>
		/// Wires the panel to the selection manager, the session, the trigger and value fields,
		/// group events and language changes. It then sets sizes, colours, the button list and the
		/// labels before handing over to base.Initialize.
		/// </summary>
		public override void Initialize() {
            _adjustMenuViewModel = ViewModelMaster.AdjustMenuViewModel;
            // The handler only sets a flag; the actual rebuild waits for LateUpdate.
            _adjustMenuViewModel.SelectionChanged += ViewModelSelectionChanged;

            // With 260, the image limits become 240 wide and 220 high.
            int maxImageSize = 260;
            // Width of the side panel minus margins.
            MaxImageWidth = maxImageSize - 20;
            // Width of the side panel minus margins minus height of the selection indicator.
            MaxImageHeight = maxImageSize - 40;

            _settingsViewModel = AppBootstrap.Session;

            // No selection exists yet, so both palette branches and the tint step are skipped and
            // only MapColor is copied.
            UpdateColours(null, null);

            // Each MapSizeChanged event re-runs UpdateColours, which refreshes the map colour, the
            // visible palette and the tint.
            _settingsViewModel.MapSizeChanged += UpdateColours;

            // Triggers
            TriggerCheckBoxChecked.ValueSet += TriggerCheckBoxCheckedChanged;
            TriggerAllowHighlight.ValueSet += TriggerAllowHighlightSet;
            TriggerHideWhenTriggered.ValueSet += TriggerHideSet;

            // This starting margin matches the no-group margin that UpdateGroup applies.
            TriggerFrameMargin.Value = new ElementMargin(new ElementSize(20), new ElementSize(434), new ElementSize(10), new ElementSize(20));

            // Set Player Character sight range
            SightRange.ValueSet += SightRangeValueSet;
            // Set scale of placeables
            AssetScale.ValueSet += AssetScaleValueSet;

            // Selection
            RotateDisabledAlpha = 0.3f;
            RotateEnabledAlpha = 0.8f;
            One = 1f;

            // Static event, so group edits made anywhere mark this panel for a rebuild.
            PlaceableGroup.GroupsUpdated += GroupsUpdated;

            // Colours
            _colorButtons = new List<Button> { ColorButton0, ColorButton1, ColorButton2, ColorButton3, ColorButton4, ColorButton5, ColorButton6, ColorButtonText0, ColorButtonText1, ColorButtonText2, ColorButtonText3, ColorButtonText4, ColorButtonText5, ColorButtonText6 };

			// A language change re-runs UpdateLabels, which translates all labels again and
			// rebuilds the alignment list.
			MapSettingsController.LanguageSetting.ValueSet += LanguageSet;
			UpdateLabels();

            // Runs last, after every field and handler above is in place.
            base.Initialize();
        }

		private void LanguageSet(object sender, EventArgs e) {
			UpdateLabels();
		}

		/// <summary>
		/// Pushes a translated string into each label through SetValue, rebuilds the alignment
		/// items, and picks the colour labels by the selected type.
		/// </summary>
		private void UpdateLabels() {

			SetValue(() => LabelSelectToAdjust, LanguageCatalog.Translate("SelectToAdjust"));
			SetValue(() => LabelGroupVerb, LanguageCatalog.Translate("GroupVerb"));
			SetValue(() => LabelGroupName, LanguageCatalog.Translate("GroupName"));
			SetValue(() => LabelHideOnPlay, LanguageCatalog.Translate("HideOnPlay"));
			SetValue(() => LabelHideNow, LanguageCatalog.Translate("HideNow"));
			SetValue(() => LabelBlocksSight, LanguageCatalog.Translate("BlocksSight"));
			SetValue(() => LabelClickable, LanguageCatalog.Translate("Clickable"));
			SetValue(() => LabelAllowHighlight, LanguageCatalog.Translate("AllowHighlight"));
			SetValue(() => LabelHideOnClick, LanguageCatalog.Translate("HideOnClick"));
			SetValue(() => LabelHideTheseGroups, LanguageCatalog.Translate("HideTheseGroups"));
			SetValue(() => LabelRevealTheseGroups, LanguageCatalog.Translate("RevealTheseGroups"));
			SetValue(() => LabelTextSettings, LanguageCatalog.Translate("TextSettings"));
			SetValue(() => LabelOtherSettings, LanguageCatalog.Translate("OtherSettings"));
			SetValue(() => LabelTextContent, LanguageCatalog.Translate("TextContent"));
			SetValue(() => LabelFont, LanguageCatalog.Translate("Font"));
			SetValue(() => LabelAlignmentAndWrap, LanguageCatalog.Translate("AlignmentAndWrap"));
			SetValue(() => LabelWrapText, LanguageCatalog.Translate("WrapText"));
			SetValue(() => LabelTextBoxWidth, LanguageCatalog.Translate("TextBoxWidth"));
			SetValue(() => LabelTextBoxHeight, LanguageCatalog.Translate("TextBoxHeight"));
			SetValue(() => LabelFontSize, LanguageCatalog.Translate("FontSize"));
			SetValue(() => LabelFitToBox, LanguageCatalog.Translate("FitToBox"));
			SetValue(() => LabelOrientation, LanguageCatalog.Translate("Orientation"));
			SetValue(() => LabelPredefinedColours, LanguageCatalog.Translate("PredefinedColours"));
			SetValue(() => LabelPlayerCharacter, LanguageCatalog.Translate("PlayerCharacter"));
			SetValue(() => LabelSightRangeTiles, LanguageCatalog.Translate("SightRangeTiles"));
			SetValue(() => LabelScale, LanguageCatalog.Translate("Scale"));
			SetValue(() => LabelCannotScale, LanguageCatalog.Translate("CannotScale"));
			SetValue(() => LabelNotes, LanguageCatalog.Translate("Notes"));


			// Text alignments
			TextAlignments.Clear();
			// Order of the items is Left, Right, Center, Justify. HandleViewModelSelectionChange
			// selects by Value, so that lookup does not depend on this order.
			TextAlignments.Add(new ListItem<TextAlignment> { Text = LanguageCatalog.Translate("AlignmentLeft"), Value = TextAlignment.Left });
			TextAlignments.Add(new ListItem<TextAlignment> { Text = LanguageCatalog.Translate("AlignmentRight"), Value = TextAlignment.Right });
			TextAlignments.Add(new ListItem<TextAlignment> { Text = LanguageCatalog.Translate("AlignmentCenter"), Value = TextAlignment.Center });
			TextAlignments.Add(new ListItem<TextAlignment> { Text = LanguageCatalog.Translate("AlignmentJustify"), Value = TextAlignment.Justify });

			// Colour settings
			if (TextSelected) {
				// With neither text nor a character selected, the two colour labels keep their
				// previous text.
				SetValue(() => LabelColourRGB, LanguageCatalog.Translate("TextColourRGB"));
				SetValue(() => LabelColourHex, LanguageCatalog.Translate("TextColourHex"));
			} else if (CharacterSelected) {
				SetValue(() => LabelColourRGB, LanguageCatalog.Translate("ColourTintRGB"));
				SetValue(() => LabelColourHex, LanguageCatalog.Translate("ColourTintHex"));
			}

		}

		/// <summary>
		/// Refreshes the colour buttons when the mouse enters one.
		/// </summary>
		void ColorButtonMouseEnter() {
			// UpdateColours ignores the sender and args, so passing this and null only triggers a
			// refresh.
			UpdateColours(this, null);
		}

		// Colours

		void UpdateColours(object sender, EventArgs e) {

			// Recolours only the palette that matches the current type, so the type flags must
			// already be set. The tint is recomputed when a sole placeable exists.
			MapColor.Value = _settingsViewModel.MapColor.Value;

			if (TextSelected) {
				ColorButtonText0.BackgroundColor.Value = ColorHelper.GetCachedColorOrGray(_colorButton0ColorText);
				ColorButtonText1.BackgroundColor.Value = ColorHelper.GetCachedColorOrGray(_colorButton1ColorText);
				ColorButtonText2.BackgroundColor.Value = ColorHelper.GetCachedColorOrGray(_colorButton2ColorText);
				ColorButtonText3.BackgroundColor.Value = ColorHelper.GetCachedColorOrGray(_colorButton3ColorText);
				ColorButtonText4.BackgroundColor.Value = ColorHelper.GetCachedColorOrGray(_colorButton4ColorText);
				ColorButtonText5.BackgroundColor.Value = ColorHelper.GetCachedColorOrGray(_colorButton5ColorText);
				ColorButtonText6.BackgroundColor.Value = ColorHelper.GetCachedColorOrGray(_colorButton6ColorText);
			} else if (CharacterSelected) {
				// ColorButton0 shows the current map colour, which is the value that SetColor
				// stores on a character as null.
				ColorButton0.BackgroundColor.Value = _settingsViewModel.MapColor.Value;
				ColorButton1.BackgroundColor.Value = ColorHelper.GetCachedColorOrGray(_colorButton1ColorCharacter);
				ColorButton2.BackgroundColor.Value = ColorHelper.GetCachedColorOrGray(_colorButton2ColorCharacter);
				ColorButton3.BackgroundColor.Value = ColorHelper.GetCachedColorOrGray(_colorButton3ColorCharacter);
				ColorButton4.BackgroundColor.Value = ColorHelper.GetCachedColorOrGray(_colorButton4ColorCharacter);
				ColorButton5.BackgroundColor.Value = ColorHelper.GetCachedColorOrGray(_colorButton5ColorCharacter);
				ColorButton6.BackgroundColor.Value = ColorHelper.GetCachedColorOrGray(_colorButton6ColorCharacter);
				ColorButton6.PropagateBindings();
			}

			if (SelectedPlaceable != null) {
				// Tint comes from MapCanvasGameObjectManager.GetTintedBackroundColour for the sole
				// selected placeable.
				SetValue(() => SelectedImageTint, MapCanvasGameObjectManager.GetTintedBackroundColour(SelectedPlaceable));
			}
		}

		void GroupsUpdated(object sender, EventArgs e) {

			// Group changes are refreshed whenever something is selected, a single grouped item
			// included.
			if (SomethingSelected) {
                // Nothing is marked when the selection is empty, since the panel then shows no
                // group.
                _viewModelSelectionChanged = true;
            }
			
        }

		/// <summary>
		/// Per-frame work: keyboard shortcuts, colour-button clicks, repeats of a held stepper, and
		/// a binding push while text is selected.
		/// </summary>
		void Update() {

			// Shortcuts need a non-null, non-empty selection and stay off while the session is
			// saving.
			if (_adjustMenuViewModel.Selection != null && _adjustMenuViewModel.Selection.Any() && !_settingsViewModel.IsSaving) {
                HandleKeyboardShortcuts();
            }

            if (ColourableSelected && Input.GetMouseButtonUp(0)) {
                // A mouse-up within 100 ms of the last FontChanged call is not taken as a colour
                // click, even when the pointer lies over a colour button.
                if (DateTime.Now - _fontChangedTime > TimeSpan.FromMilliseconds(100)) {
                    // Inactive buttons are skipped, so only the palette currently shown can match.
                    // The first hit in _colorButtons order wins.
                    var clickedColorButton = _colorButtons.FirstOrDefault(x => x.ContainsMouse(Input.mousePosition) && x.IsActive == true);
                    if (clickedColorButton != null) {
                        SetColor(clickedColorButton.BackgroundColor);
                    }
                }

            }

            // Only true between a MouseDownForButton call and the next ButtonMouseExit.
            if (_mouseDownOnButtonTime.HasValue) {
                HandleAcceleratingButtonsMouseDown();
            }

            // A selected text placeable gets its bindings pushed on every frame.
            if (SelectedPlaceable != null && SelectedPlaceable.Template.Type == PlaceableType.Text) {
                PropagateBindings();
            }
        }

        /// <summary>
        /// The counter is decremented before the selection rebuild. A rebuild that calls
        /// SetTriggerGroupSettings in this frame therefore keeps its full value of 2.
        /// </summary>
        public override void LateUpdate() {
            if (_framesToIgnoreGroupListItemCheckedEvents > 0) {
                _framesToIgnoreGroupListItemCheckedEvents--;
            }

            // Any number of selection and group events in one frame lead to a single rebuild here,
            // after which the flag is cleared.
            if (_viewModelSelectionChanged) {
                HandleViewModelSelectionChange();
                _viewModelSelectionChanged = false;
            }
        }

        /// <summary>
        /// Passes true and this panel to the session's change-source fallback; TextEditOver passes
        /// false for the same panel.
        /// </summary>
        void TextEditStarted() {
            _settingsViewModel.ApplyChangeSourceFallback(true, this);
        }

        void TextEditOver() {
            if (SelectedPlaceableText != null) {
                // The text is rewritten through CharSampler.TakeEverySecondCharFromSecond before
                // the fallback is released.
                SelectedPlaceableText.Text = CharSampler.TakeEverySecondCharFromSecond(SelectedPlaceableText.Text);
            }
            _settingsViewModel.ApplyChangeSourceFallback(false, this);
        }

        void HandleKeyboardShortcuts()
        {

            // Shortcuts act on key release and do nothing while CanvasManager.Frozen is set.
            // Several keys can fire in the same frame.
            if (!CanvasManager.Frozen)
            {
                if (Input.GetKeyUp(KeyCode.Delete) || Input.GetKeyUp(KeyCode.Backspace))
                {
                    DeleteClicked();
                }
                if (Input.GetKeyUp(KeyCode.PageUp))
                {
                    BringForwardClicked();
                }
                if (Input.GetKeyUp(KeyCode.PageDown))
                {
                    BringBackClicked();
                }
                if (Input.GetKeyUp(KeyCode.Home))
                {
                    BringToFrontClicked();
                }
                if (Input.GetKeyUp(KeyCode.End))
                {
                    BringToBackClicked();
                }
                // R and M both run RotateClicked, which applies its own checks.
                if (Input.GetKeyUp(KeyCode.R) || Input.GetKeyUp(KeyCode.M))
                {
                    RotateClicked();
                }
                // The comparison parses as (CurrentGroup != null) == IsShiftHeld. Ctrl+G with no
                // group creates one, Ctrl+Shift+G with a group deletes it, and the other two
                // combinations do nothing.
                if (Input.GetKeyUp(KeyCode.G) && ModifierKeyInput.IsCtrlOrCommandHeld() && CurrentGroup != null == ModifierKeyInput.IsShiftHeld())
                {
                    GroupCheckBoxClicked();
                }
                // Ctrl+H without Shift hides the current group, and only when one exists.
                if (Input.GetKeyUp(KeyCode.H) && ModifierKeyInput.IsCtrlOrCommandHeld() && CurrentGroup != null && !ModifierKeyInput.IsShiftHeld())
                {
                    HideGroupClicked();
                }
            }
        }

        /// <summary>
        /// Runs every frame while a stepper is held and applies a step that grows with the time
        /// held. A snapping selection is switched to one step per half second.
        /// </summary>
        void HandleAcceleratingButtonsMouseDown()
        {
            // Seconds since the button went down. Each frame's step grows with this time
            // until it reaches the cap on the next line.
            var secondsElapsed = (float)(DateTime.Now - _mouseDownOnButtonTime.Value).TotalSeconds;
            // A character's sight range reaches full speed after 1 second; every other stepper
            // takes 10 seconds.
            var secondsToHitMaximum = CharacterSelected.Value ? 1 : 10;
            // At a 0.016 s frame, a 2 s hold gives 100*2*0.016 = 3.2, and the int casts below use
            // 3. At 0.5 s the result is 0.8, which casts to 0, so early frames leave integer
            // fields unchanged.
            var increment = 100 * Mathf.Min(secondsElapsed, secondsToHitMaximum) * Time.deltaTime;
            

            // A single snapping item anywhere in the selection puts the whole hold into
            // half-second tick mode.
            if (_adjustMenuViewModel.Selection.Any(x => x.Template.SnapType != SnapType.None))
            {
                // For example, 1.3 s gives 2 intervals. The increment becomes exactly 1 only on
                // the frame where this count first exceeds the stored one; on other frames it
                // keeps the continuous value.
                var halfSecondIntervalsElapsed = (int)(secondsElapsed * 2);
                if (halfSecondIntervalsElapsed > _mouseDownHalfSecondsExpired)
                {
                    // Increment once when a new half second passes while holding down buttons which move
                    // snap movables ensuring will snap to the same location on every increment-ish.
                    increment = 1;
                }
                // Stored on every frame of tick mode; the Clicked handlers read it on release to
                // skip their single step.
                _mouseDownHalfSecondsExpired = halfSecondIntervalsElapsed;
            }

            switch (_mouseDownOnButton)
            {
                case "TextBoxSightRangeIncrease":
                    if (SelectedCharacter != null)
                    {
                        // The float increment is truncated toward zero before it is added, as in
                        // all the integer cases below.
                        SelectedCharacter.SightRadius += (int)increment;
                    }
                    break;
                case "TextBoxSightRangeDecrease":
                    if (SelectedCharacter != null)
                    {
                        SelectedCharacter.SightRadius -= (int)increment;
                    }
                    break;
                case "TextBoxWidthIncrease":
                    if (SelectedPlaceableText != null)
                    {
                        SelectedPlaceableText.Width += (int)increment;
                    }
                    break;
                case "TextBoxWidthDecrease":
                    if (SelectedPlaceableText != null)
                    {
                        SelectedPlaceableText.Width -= (int)increment;
                    }
                    break;
                case "TextBoxHeightIncrease":
                    if (SelectedPlaceableText != null)
                    {
                        SelectedPlaceableText.Height += (int)increment;
                    }
                    break;
                case "TextBoxHeightDecrease":
                    if (SelectedPlaceableText != null)
                    {
                        SelectedPlaceableText.Height -= (int)increment;
                    }
                    break;
                case "TextFontSizeIncrease":
                    if (SelectedPlaceableText != null)
                    {
                        SelectedPlaceableText.FontSize += (int)increment;
                    }
                    break;
                case "TextFontSizeDecrease":
                    if (SelectedPlaceableText != null)
                    {
                        SelectedPlaceableText.FontSize -= (int)increment;
                    }
                    break;
                // The move cases pass the raw float. Each Move method lets a snapping selection
                // move only when the value equals exactly 1, which in tick mode happens only on a
                // half-second frame.
                case "UpLeft":
                    MoveUpLeft(increment);
                    break;
                case "Up":
                    MoveUp(increment);
                    break;
                case "UpRight":
                    MoveUpRight(increment);
                    break;
                case "Left":
                    MoveLeft(increment);
                    break;
                case "Right":
                    MoveRight(increment);
                    break;
                case "DownLeft":
                    MoveDownLeft(increment);
                    break;
                case "Down":
                    MoveDown(increment);
                    break;
                case "DownRight":
                    MoveDownRight(increment);
                    break;
                // An unknown name throws, so every name given to MouseDownForButton needs a case
                // here.
                default: 
                    throw new NotSupportedException($"\"{_mouseDownOnButton}\" is not a supported _mouseDownOnButton.");
            }
        }

        /// <summary>
        /// Checking the box adds TriggerSettings to the sole placeable if it has none, then loads
        /// its flags and groups; unchecking drops the settings. The checked branch reads
        /// SoleSelectedPlaceable without a null test.
        /// </summary>
        void TriggerCheckBoxCheckedChanged(object sender, EventArgs e) {
            if (TriggerCheckBoxChecked) {
                if (_adjustMenuViewModel.SoleSelectedPlaceable.TriggerSettings == null) {
                    _adjustMenuViewModel.SoleSelectedPlaceable.TriggerSettings = new TriggerSettings();
                }
                // These assignments raise TriggerAllowHighlightSet and TriggerHideSet, which write
                // back only when the value differs, so loading does not alter the settings.
                TriggerAllowHighlight.Value = _adjustMenuViewModel.SoleSelectedPlaceable.TriggerSettings.AllowHighlight;
                TriggerHideWhenTriggered.Value = _adjustMenuViewModel.SoleSelectedPlaceable.TriggerSettings.HideWhenTriggered;
                SetTriggerGroupSettings();
            } else {
                if (_adjustMenuViewModel.SoleSelectedPlaceable != null) {
                    _adjustMenuViewModel.SoleSelectedPlaceable.TriggerSettings = null;
                }
            }
        }

        public void TextOrientationSet(object sender, EventArgs e)
        {
            if (SelectedPlaceableText != null)
            {
                // Normal remains when the pointer lies over none of the tested buttons, including
                // the Normal button itself.
                var orientationValue = TextOrientation.Normal; // default value

                if (ButtonTextOrientationIsoDownWall.ContainsMouse(Input.mousePosition))
                {
                    orientationValue = Model.Enums.TextOrientation.IsoDownWall;
                }

                if (ButtonTextOrientationIsoDownFloor.ContainsMouse(Input.mousePosition))
                {
                    orientationValue = Model.Enums.TextOrientation.IsoDownFloor;
                }
                else if (ButtonTextOrientationIsoUpWall.ContainsMouse(Input.mousePosition))
                {
                    orientationValue = Model.Enums.TextOrientation.IsoUpWall;
                }
                else if (ButtonTextOrientationIsoUpFloor.ContainsMouse(Input.mousePosition))
                {
                    orientationValue = Model.Enums.TextOrientation.IsoUpFloor;
                }
                // The placeable is updated first, then the buttons and icons are redrawn from the
                // same value.
                SelectedPlaceableText.Orientation = orientationValue;
                UpdateTextOrientationUI(orientationValue);
            }
        }

        /// <summary>
        /// Redraws every orientation button and icon from one value, so exactly one is toggled and
        /// at full alpha.
        /// </summary>
        private void UpdateTextOrientationUI(TextOrientation orientationValue)
        {
            ButtonTextOrientationIsoDownWall.ToggleValue.Value = (orientationValue == Model.Enums.TextOrientation.IsoDownWall);
            ButtonTextOrientationIsoDownFloor.ToggleValue.Value = (orientationValue == Model.Enums.TextOrientation.IsoDownFloor);
            ButtonTextOrientationNormal.ToggleValue.Value = (orientationValue == Model.Enums.TextOrientation.Normal);
            ButtonTextOrientationIsoUpWall.ToggleValue.Value = (orientationValue == Model.Enums.TextOrientation.IsoUpWall);
            ButtonTextOrientationIsoUpFloor.ToggleValue.Value = (orientationValue == Model.Enums.TextOrientation.IsoUpFloor);

            IconTextOrientationIsoDownWall.Alpha.Value = (orientationValue == TextOrientation.IsoDownWall) ? 1 : 0.8f;
            IconTextOrientationIsoDownFloor.Alpha.Value = (orientationValue == TextOrientation.IsoDownFloor) ? 1 : 0.8f;
            IconTextOrientationNormal.Alpha.Value = (orientationValue == TextOrientation.Normal) ? 1 : 0.8f;
            IconTextOrientationIsoUpWall.Alpha.Value = (orientationValue == TextOrientation.IsoUpWall) ? 1 : 0.8f;
            IconTextOrientationIsoUpFloor.Alpha.Value = (orientationValue == TextOrientation.IsoUpFloor) ? 1 : 0.8f;

        }

        /// <summary>
        /// Rebuilds both group lists from PlaceableGroup.GetAll, or leaves both empty when there is
        /// no sole placeable or it has no trigger settings. LateUpdate decrements the ignore
        /// counter once per frame, so check events from the new items are dropped for this frame
        /// and the next.
        /// </summary>
        void SetTriggerGroupSettings() {
            // 2 because one for each list
            _framesToIgnoreGroupListItemCheckedEvents = 2;
            foreach (var groupItem in TriggerGroupsToHide) {
                groupItem.Checked.ValueSet -= TriggerGroupSelectionChanged;
            }
            foreach (var groupItem in TriggerGroupsToReveal) {
                groupItem.Checked.ValueSet -= TriggerGroupSelectionChanged;
            }

            // New lists are filled first and swapped in at the end, so the bound lists change only
            // once per rebuild.
            var hideList = new List<ListItemGroup>();
            var revealList = new List<ListItemGroup>();
            if (_adjustMenuViewModel.SoleSelectedPlaceable != null && _adjustMenuViewModel.SoleSelectedPlaceable.TriggerSettings != null) {
                var triggerSettings = _adjustMenuViewModel.SoleSelectedPlaceable.TriggerSettings;
                // Groups are sorted by the key that PadReplacementHelpers.ReplaceDigitRuns returns
                // for each name. Both lists share that order, so index i in each list refers to
                // the same group.
                foreach (var group in PlaceableGroup.GetAll().OrderBy(x => PadReplacementHelpers.ReplaceDigitRuns(x.Name)).ToList()) {
                    // The hide set is tested first, so an id found in both sets appears checked in
                    // the hide list and disabled in the reveal list.
                    if (triggerSettings.GroupsToHideWhenTriggered.Contains(group.Id)) {
                        // Add to left list
                        hideList.Add(CreateGroupListItem(group, isChecked: true, disabled: false, inHideList: true));
                        // Add to right disabled list
                        revealList.Add(CreateGroupListItem(group, isChecked: false, disabled: true, inHideList: false));
                    } else if (triggerSettings.GroupsToRevealWhenTriggered.Contains(group.Id)) {
                        // Add to left disabled list
                        hideList.Add(CreateGroupListItem(group, isChecked: false, disabled: true, inHideList: true));
                        // Add to right list
                        revealList.Add(CreateGroupListItem(group, isChecked: true, disabled: false, inHideList: false));
                    } else {
                        // Add to left list
                        hideList.Add(CreateGroupListItem(group, isChecked: false, disabled: false, inHideList: true));
                        // Add to right list
                        revealList.Add(CreateGroupListItem(group, isChecked: false, disabled: false, inHideList: false));
                    }
                }
            }
            // Fresh ObservableList instances replace the old ones through SetValue, rather than
            // editing the bound lists in place.
            SetValue(() => TriggerGroupsToHide, new ObservableList<ListItemGroup>(hideList));
            SetValue(() => TriggerGroupsToReveal, new ObservableList<ListItemGroup>(revealList));
        }

        /// <summary>
        /// Each new item is subscribed to TriggerGroupSelectionChanged through its CheckedChanged
        /// event.
        /// </summary>
        ListItemGroup CreateGroupListItem(PlaceableGroup group, bool isChecked, bool disabled, bool inHideList) {
            var item = new ListItemGroup(group, isChecked, disabled, inHideList);
            item.CheckedChanged += TriggerGroupSelectionChanged;
            return item;
        }

        /// <summary>
        /// Triggered when ListItemGroup.CheckedChanged fires.
        /// </summary>
        void TriggerGroupSelectionChanged(object sender, EventArgs e) {
            // Check events fired during the ignore window after a rebuild are dropped, so loading
            // the lists does not write to the trigger settings.
            if (_framesToIgnoreGroupListItemCheckedEvents > 0) {
                return;
            }
            // ListItemGroup raises CheckedChanged with the item itself as sender, which makes this
            // cast valid.
            var senderItem = (ListItemGroup)sender;

            if (senderItem.InHideList) {
                // First throws if the other list lacks the group. Both lists are built from the
                // same group set, so a match normally exists.
                var otherDisabledItem = TriggerGroupsToReveal.First(x => x.Group == senderItem.Group);
                // Checking disables the twin item in the other list and adds the id once;
                // unchecking re-enables the twin and removes the id. ItemModified is called only
                // when Disabled actually changes.
                if (senderItem.Checked) {
                    if (!otherDisabledItem.Disabled) {
                        otherDisabledItem.Disabled.Value = true;
                        TriggerGroupsToReveal.ItemModified(otherDisabledItem);
                    }
                    if (!_adjustMenuViewModel.SoleSelectedPlaceable.TriggerSettings.GroupsToHideWhenTriggered.Contains(senderItem.Group.Id)) {
                        _adjustMenuViewModel.SoleSelectedPlaceable.TriggerSettings.GroupsToHideWhenTriggered.Add(senderItem.Group.Id);
                    }
                } else {
                    if (otherDisabledItem.Disabled) {
                        otherDisabledItem.Disabled.Value = false;
                        TriggerGroupsToReveal.ItemModified(otherDisabledItem);
                    }
                    if (_adjustMenuViewModel.SoleSelectedPlaceable.TriggerSettings.GroupsToHideWhenTriggered.Contains(senderItem.Group.Id)) {
                        _adjustMenuViewModel.SoleSelectedPlaceable.TriggerSettings.GroupsToHideWhenTriggered.Remove(senderItem.Group.Id);
                    }
                }
            } else {
                // Same logic for a reveal-list item, with the hide list as its twin and
                // GroupsToRevealWhenTriggered as the target set.
                var otherDisabledItem = TriggerGroupsToHide.First(x => x.Group == senderItem.Group);
                if (senderItem.Checked) {
                    if (!otherDisabledItem.Disabled) {
                        otherDisabledItem.Disabled.Value = true;
                        TriggerGroupsToHide.ItemModified(otherDisabledItem);
                    }
                    if (!_adjustMenuViewModel.SoleSelectedPlaceable.TriggerSettings.GroupsToRevealWhenTriggered.Contains(senderItem.Group.Id)) {
                        _adjustMenuViewModel.SoleSelectedPlaceable.TriggerSettings.GroupsToRevealWhenTriggered.Add(senderItem.Group.Id);
                    }
                } else {
                    if (otherDisabledItem.Disabled) {
                        otherDisabledItem.Disabled.Value = false;
                        TriggerGroupsToHide.ItemModified(otherDisabledItem);
                    }
                    if (_adjustMenuViewModel.SoleSelectedPlaceable.TriggerSettings.GroupsToRevealWhenTriggered.Contains(senderItem.Group.Id)) {
                        _adjustMenuViewModel.SoleSelectedPlaceable.TriggerSettings.GroupsToRevealWhenTriggered.Remove(senderItem.Group.Id);
                    }
                }
            }
        }

        /// <summary>
        /// A group entry in the trigger's hide or reveal list.
        /// </summary>
        public class ListItemGroup {
            /// <summary>
            /// The forwarding handler is attached after Checked receives its initial value, so
            /// building an item raises no CheckedChanged.
            /// </summary>
            public ListItemGroup(PlaceableGroup group, bool isChecked, bool disabled, bool inHideList) {
                Group = group;
                Checked.Value = isChecked;
                // Every later ValueSet on Checked is forwarded as CheckedChanged, with this item
                // as sender, when anyone is subscribed.
                Checked.ValueSet += (x, y) => {
                    if (CheckedChanged != null) {
                        CheckedChanged(this, new EventArgs());
                    }
                };
                Disabled.Value = disabled;
                InHideList = inHideList;
            }
            /// <summary>
            /// InHideList tells TriggerGroupSelectionChanged which list the item belongs to and
            /// which set of ids it edits.
            /// </summary>
            public PlaceableGroup Group;
            public bool InHideList;
            public event EventHandler<EventArgs> CheckedChanged;
            public _bool Checked = new _bool();
            public _bool Disabled = new _bool();
        }

        // Group/hide

        public void HideGroupClicked()
        {
            // The group is captured before the selection is cleared, so RaiseGroupChanged receives
            // the group that was selected.
            var oldGroup = CurrentGroup;
            _adjustMenuViewModel.Selection = null;
            _adjustMenuViewModel.RaiseGroupChanged(oldGroup);
        }

        void TriggerAllowHighlightMouseEnter()
        {
            ToolTip.ShowToolTip(LanguageCatalog.Translate("AllowHighlight"), LanguageCatalog.Translate("AllowHighlightTip"), this);
        }

        /// <summary>
        /// Writes the flag to the sole placeable's trigger settings only when it differs. Nothing
        /// happens when no placeable is selected or it has no settings.
        /// </summary>
        void TriggerAllowHighlightSet(object sender, EventArgs e) {
            if (SelectedPlaceable != null && SelectedPlaceable.TriggerSettings != null && SelectedPlaceable.TriggerSettings.AllowHighlight != TriggerAllowHighlight) {
                SelectedPlaceable.TriggerSettings.AllowHighlight = TriggerAllowHighlight;
            }
        }

        void TriggerHideSet(object sender, EventArgs e)
        {
            // Same rule as TriggerAllowHighlightSet, for HideWhenTriggered.
            if (SelectedPlaceable != null && SelectedPlaceable.TriggerSettings != null && SelectedPlaceable.TriggerSettings.HideWhenTriggered != TriggerHideWhenTriggered)
            {
                SelectedPlaceable.TriggerSettings.HideWhenTriggered = TriggerHideWhenTriggered;
            }
        }

        /// <summary>
        /// Toggles grouping: an existing group is deleted, otherwise a new group is made from the
        /// selection, both through undoable calls. UpdateGroup shows the result at once instead of
        /// waiting for the next rebuild.
        /// </summary>
        void GroupCheckBoxClicked() {
            if (CurrentGroup != null) {
                _adjustMenuViewModel.DeleteGroupUndoable(CurrentGroup);
                UpdateGroup(null);
            } else {
                var group = _adjustMenuViewModel.CreateGroupUndoable(false);
                UpdateGroup(group);
            }
        }

        /// <summary>
        /// Sets the checkbox and CurrentGroup from the group, or clears both on null, and moves the
        /// trigger frame to match.
        /// </summary>
        void UpdateGroup(PlaceableGroup group) {
            GroupCheckBoxChecked.Value = (group != null);
            CurrentGroup = group;
            if (group != null) {
                // The second size is 584, 150 more than the no-group value of 434.
                TriggerFrameMargin.Value = new ElementMargin(new ElementSize(20), new ElementSize(584), new ElementSize(10), new ElementSize(20));
            } else {
                TriggerFrameMargin.Value = new ElementMargin(new ElementSize(20), new ElementSize(434), new ElementSize(10), new ElementSize(20));
            }
            TryPropagateBindings();
        }

        public void RotateMouseEnter()
        {
            ToolTip.ShowToolTip(LanguageCatalog.Translate("MirrorRotate"), LanguageCatalog.Translate("MirrorRotateTip"), this);
        }

        public void RotateClicked()
        {
            // When SelectedPlaceable is null, RotateDisabled is true, so the short-circuit keeps
            // Template from being read on null. AllowsMirror is tested again here as well.
            if (!RotateDisabled && SelectedPlaceable.Template.AllowsMirror)
            {
                _adjustMenuViewModel.RotateSelectionMirror();
                PropagateBindings();
            }
        }

        public void DeleteMouseEnter()
        {
            ToolTip.ShowToolTip(LanguageCatalog.Translate("Delete"), LanguageCatalog.Translate("DeleteTip"), this);
        }

        /// <summary>
        /// Clears any held-button state and the tooltip before deleting the groups of the
        /// selection.
        /// </summary>
        public void DeleteClicked()
        {
            ButtonMouseExit();
            _adjustMenuViewModel.DeleteGroupsOfSelection();
        }

        /// <summary>
        /// Resets all hold state and removes the tooltip. Every stepper Clicked handler and
        /// DeleteClicked call it.
        /// </summary>
        void ButtonMouseExit()
        {
            _mouseDownOnButton = null;
            _mouseDownOnButtonTime = null;
            _mouseDownHalfSecondsExpired = 0;
            ToolTip.RemoveToolTip(this);
        }

        /// <summary>
        /// Sets only the name and the start time. _mouseDownHalfSecondsExpired keeps the 0 that
        /// ButtonMouseExit or its default left.
        /// </summary>
        void MouseDownForButton(string buttonName)
        {
            _mouseDownOnButton = buttonName;
            _mouseDownOnButtonTime = DateTime.Now;
        }

        // Selected item changed updates

        bool _viewModelSelectionChanged;

        /// <summary>
        /// Only marks the panel dirty; LateUpdate runs the rebuild once per frame.
        /// </summary>
        void ViewModelSelectionChanged(object sender, EventArgs e)
        {
            _viewModelSelectionChanged = true;
        }

        /// <summary>
        /// Frames left during which group-list check events are ignored. SetTriggerGroupSettings
        /// sets it to 2, and LateUpdate decrements it.
        /// </summary>
        int _framesToIgnoreGroupListItemCheckedEvents;

        /// <summary>
        /// Rebuilds the panel from the selection manager and is called only from LateUpdate. The
        /// type flags are set before colours and labels, which branch on them.
        /// </summary>
        void HandleViewModelSelectionChange()
        {
            if (SelectedPlaceable != null)
            {
                // Unsubscribing before the field is replaced means only the current placeable can
                // push property changes here.
                SelectedPlaceable.PropertyChanged -= SelectedPlaceablePropertyChanged;
            }

            // A null selection counts as empty, so both flags are false.
            SomethingSelected.Value = _adjustMenuViewModel.Selection != null && _adjustMenuViewModel.Selection.Count > 0;
            MultipleItemsSelected.Value = _adjustMenuViewModel.Selection != null && _adjustMenuViewModel.Selection.Count > 1;
            // For example, three items give "3 " followed by the translated "SelectedItems" text.
            MultipleItemsHeader.Value = _adjustMenuViewModel.Selection == null ? null : $"{_adjustMenuViewModel.Selection.Count} {LanguageCatalog.Translate("SelectedItems")}";

            // SelectedPlaceableText and SelectedCharacter come from type tests on this value, so
            // at most one of them is non-null.
            SetValue(() => SelectedPlaceable, _adjustMenuViewModel.SoleSelectedPlaceable);
            SetValue(() => SelectedPlaceableText, SelectedPlaceable as PlaceableText);
            SetValue(() => SelectedCharacter, SelectedPlaceable as PlaceableCharacter);
            // The group is looked up for the whole selection, not only the sole placeable.
            UpdateGroup(PlaceableGroup.Get(_adjustMenuViewModel.Selection));

            // Assigning this raises TriggerCheckBoxCheckedChanged, which loads the trigger flags
            // and group lists for the new placeable.
            TriggerCheckBoxChecked.Value = SelectedPlaceable != null && SelectedPlaceable.TriggerSettings != null;
            
            if (SelectedPlaceable != null)
            {
                SelectedPlaceable.PropertyChanged += SelectedPlaceablePropertyChanged;
                TextSelected.Value = SelectedPlaceable.Template.Type == Model.Enums.PlaceableType.Text;
                CharacterSelected.Value = SelectedPlaceable.Template.Type == Model.Enums.PlaceableType.Character;
                // Every non-text type counts as an image, characters included.
                ImageSelected.Value = (SelectedPlaceable.Template.Type != Model.Enums.PlaceableType.Text);
                NonPlayableImageSelected.Value = ImageSelected && !SelectedPlaceable.Template.PlayModeAsset;
                ColourableSelected.Value = TextSelected || CharacterSelected;
                // Edge, Corner and EdgeOrCorner snapping, or a template without mirroring,
                // disables rotation.
                RotateDisabled.Value = SelectedPlaceable.Template.SnapType == SnapType.Edge ||
                                       SelectedPlaceable.Template.SnapType == SnapType.Corner ||
                                       SelectedPlaceable.Template.SnapType == SnapType.EdgeOrCorner ||
                                       !SelectedPlaceable.Template.AllowsMirror;
                // The scale box shows the current custom scale as percent text.
                SetValue(() => AssetScale, GetAssetScaleText(SelectedPlaceable.CustomScale));
                SetValue(() => CanScale, SelectedPlaceable.Template.PlacementType == PlacementType.Single);

                // Must follow the type flags above, because UpdateColours picks its palette from
                // them.
                UpdateColours(null, null);
                string existingColor = null;
                if (TextSelected)
                {
                    // FirstOrDefault leaves the selection null when no item matches the stored
                    // value.
                    var existingTextAlignmentItem = TextAlignments.FirstOrDefault(x => x.Value == SelectedPlaceableText.TextAlignment);
                    TextAlignments.SelectedItem = existingTextAlignmentItem;
                    var existingFontItem = Fonts.FirstOrDefault(x => x.Value == SelectedPlaceableText.Font);
                    Fonts.SelectedItem = existingFontItem;
                    existingColor = SelectedPlaceableText.Color;
                    UpdateTextOrientationUI(SelectedPlaceableText.Orientation);

                    SetValue(() => LabelColourRGB, LanguageCatalog.Translate("TextColourRGB"));
                    SetValue(() => LabelColourHex, LanguageCatalog.Translate("TextColourHex"));
                }
                else if (CharacterSelected)
                {
                    existingColor = SelectedCharacter.ColourTint;

                    SetValue(() => LabelColourRGB, LanguageCatalog.Translate("ColourTintRGB"));
                    SetValue(() => LabelColourHex, LanguageCatalog.Translate("ColourTintHex"));

                    SetValue(() => SightRange, SelectedCharacter.SightRadius.ToString());
                    SetValue(() => PlayerCharacter, SelectedCharacter.PlayerCharacter);
                }
                // forceChange refreshes the boxes and toggles even when the stored colour is
                // unchanged. A missing colour falls back to the map colour, which SetColor then
                // stores as null again.
                if (existingColor != null)
                {
                    SetColor(ColorHelper.GetCachedColorOrGray(existingColor), true);
                }
                else
                {
                    SetColor(MapColor, true);
                }
            }
            else
            {
                // Clearing the flags with no sole selection hides the type-specific sections.
                TextSelected.Value = false;
                CharacterSelected.Value = false;
                ColourableSelected.Value = false;
                ImageSelected.Value = false;
                NonPlayableImageSelected.Value = false;
                // Keeps RotateClicked from reading a null SelectedPlaceable.
                RotateDisabled.Value = true;
            }
        }

        /// <summary>
        /// Keeps the scale and sight boxes in step with changes made elsewhere. Notes and Text
        /// changes also call TextEditStarted.
        /// </summary>
        void SelectedPlaceablePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CustomScale")
            {
                SetValue(() => AssetScale, GetAssetScaleText(SelectedPlaceable.CustomScale));
            }
            if (e.PropertyName == "Notes")
            {
                TextEditStarted();
            }
            // Sight radius is refreshed only while a character is selected, since
            // SelectedCharacter is null otherwise.
            if (CharacterSelected && e.PropertyName == "SightRadius")
            {
                SetValue(() => SightRange, SelectedCharacter.SightRadius.ToString());
            }
            if (TextSelected && e.PropertyName == "Text")
            {
                TextEditStarted();
            }
        }

        // Forward/Back

        public void BringToFrontClicked()
        {
            // The order is snapshotted before the change, so the undo action holds both the old
            // and the new state of the same selection.
            var _oldOrder = Placeable.CloneList(_adjustMenuViewModel.Selection);
            // true moves the selection to the front; BringToBackClicked passes false.
            CanvasManager.Instance.CorrectPlaceableDrawingHeight(true, _adjustMenuViewModel.Selection, false);
            // The action is recorded as already done, so nothing is applied again when it is
            // added.
            ViewModelMaster.UndoRedoViewModel.AddCompletedAction(new PlaceableUndoRedoAction(UndoRedoActionType.Move, _adjustMenuViewModel.Selection, _oldOrder));
        }

        public void BringToFrontMouseEnter()
        {
            ToolTip.ShowToolTip(LanguageCatalog.Translate("BringToFront"), LanguageCatalog.Translate("BringToFrontTip"), this);
        }

        // Send To Back

        public void BringToBackClicked()
        {
            var _oldOrder = Placeable.CloneList(_adjustMenuViewModel.Selection);
            CanvasManager.Instance.CorrectPlaceableDrawingHeight(false, _adjustMenuViewModel.Selection, false);
            ViewModelMaster.UndoRedoViewModel.AddCompletedAction(new PlaceableUndoRedoAction(UndoRedoActionType.Move, _adjustMenuViewModel.Selection, _oldOrder));
        }

        public void BringToBackMouseEnter()
        {
            ToolTip.ShowToolTip(LanguageCatalog.Translate("SendToBack"), LanguageCatalog.Translate("SendToBackTip"), this);
        }

        // Forward

        public void BringForwardMouseEnter()
        {
            ToolTip.ShowToolTip(LanguageCatalog.Translate("BringForward"), LanguageCatalog.Translate("BringForwardTip"), this);
        }

        public void BringForwardClicked()
        {
            var _oldOrder = Placeable.CloneList(_adjustMenuViewModel.Selection);
            // Same snapshot-then-record pattern as BringToFrontClicked, with a one-step move
            // forward.
            CanvasManager.Instance.BringPlaceablesForward(_adjustMenuViewModel.Selection);
            ViewModelMaster.UndoRedoViewModel.AddCompletedAction(new PlaceableUndoRedoAction(UndoRedoActionType.Move, _adjustMenuViewModel.Selection, _oldOrder));
        }

        // Back

        public void BringBackMouseEnter()
        {
            ToolTip.ShowToolTip(LanguageCatalog.Translate("SendBackwards"), LanguageCatalog.Translate("SendBackwardsTip"), this);
        }

        public void BringBackClicked()
        {
            // Same pattern again, with a one-step move back.
            var _oldOrder = Placeable.CloneList(_adjustMenuViewModel.Selection);
            CanvasManager.Instance.BringPlaceablesBack(_adjustMenuViewModel.Selection);
            ViewModelMaster.UndoRedoViewModel.AddCompletedAction(new PlaceableUndoRedoAction(UndoRedoActionType.Move, _adjustMenuViewModel.Selection, _oldOrder));
        }

        // Sight Range

        public void TextBoxSightRangeIncreaseMouseDown()
        {
            MouseDownForButton("TextBoxSightRangeIncrease");
        }

        /// <summary>
        /// On release, a single step is applied only when no half-second tick was counted during
        /// the hold; the hold state is then cleared. All the other stepper Clicked handlers follow
        /// this rule.
        /// </summary>
        public void TextBoxSightRangeIncreaseClicked()
        {
            if (_mouseDownHalfSecondsExpired == 0 && SelectedCharacter != null)
            {
                SelectedCharacter.SightRadius += 1;
            }
            ButtonMouseExit();
        }

        public void TextBoxSightRangeDecreaseMouseDown()
        {
            MouseDownForButton("TextBoxSightRangeDecrease");
        }

        public void TextBoxSightRangeDecreaseClicked()
        {
            if (_mouseDownHalfSecondsExpired == 0 && SelectedCharacter != null)
            {
                SelectedCharacter.SightRadius -= 1;
            }
            ButtonMouseExit();
        }

        // Text Settings

        public void TextAlignmentChanged()
        {
            if (SelectedPlaceableText != null)
            {
                // Reads SelectedItem.Value without a null test, so an alignment item must be
                // selected.
                SelectedPlaceableText.TextAlignment = TextAlignments.SelectedItem.Value;
            }
        }

        DateTime _fontChangedTime;

        public void FontChanged()
        {
            // The timestamp is set before the font is applied; Update reads it to ignore colour
            // clicks within 100 ms.
            _fontChangedTime = DateTime.Now;
            if (SelectedPlaceableText != null)
            {
                SelectedPlaceableText.Font = Fonts.SelectedItem.Value;
            }
        }

        // Width

        public void TextBoxWidthIncreaseMouseDown()
        {
            MouseDownForButton("TextBoxWidthIncrease");
        }

        public void TextBoxWidthIncreaseClicked()
        {
            if (_mouseDownHalfSecondsExpired == 0 && SelectedPlaceableText != null)
            {
                SelectedPlaceableText.Width += 1;
            }
            ButtonMouseExit();
        }

        public void TextBoxWidthDecreaseMouseDown()
        {
            MouseDownForButton("TextBoxWidthDecrease");
        }

        public void TextBoxWidthDecreaseClicked()
        {
            if (_mouseDownHalfSecondsExpired == 0 && SelectedPlaceableText != null)
            {
                SelectedPlaceableText.Width -= 1;
            }
            ButtonMouseExit();
        }

        // Height

        public void TextBoxHeightIncreaseMouseDown()
        {
            MouseDownForButton("TextBoxHeightIncrease");
        }

        public void TextBoxHeightIncreaseClicked()
        {
            if (_mouseDownHalfSecondsExpired == 0 && SelectedPlaceableText != null)
            {
                SelectedPlaceableText.Height += 1;
            }
            ButtonMouseExit();
        }

        public void TextBoxHeightDecreaseMouseDown()
        {
            MouseDownForButton("TextBoxHeightDecrease");
        }

        public void TextBoxHeightDecreaseClicked()
        {
            if (_mouseDownHalfSecondsExpired == 0 && SelectedPlaceableText != null)
            {
                SelectedPlaceableText.Height -= 1;
            }
            ButtonMouseExit();
        }

        // Text Size

        public void TextFontSizeIncreaseMouseDown()
        {
            MouseDownForButton("TextFontSizeIncrease");
        }

        public void TextFontSizeIncreaseClicked()
        {
            if (_mouseDownHalfSecondsExpired == 0 && SelectedPlaceableText != null)
            {
                SelectedPlaceableText.FontSize += 1;
            }
            ButtonMouseExit();
        }

        public void TextFontSizeDecreaseMouseDown()
        {
            MouseDownForButton("TextFontSizeDecrease");
        }

        public void TextFontSizeDecreaseClicked()
        {
            if (_mouseDownHalfSecondsExpired == 0 && SelectedPlaceableText != null)
            {
                SelectedPlaceableText.FontSize -= 1;
            }
            ButtonMouseExit();
        }

        // Sight Range Value Set Events

        void SightRangeValueSet(object sender, EventArgs e)
        {
            // Parses the typed range and stores it clamped, then rewrites the box when its text
            // differs from the stored radius.
            if (SelectedCharacter != null)
            {
                int sightRangeValue;
                if (int.TryParse(SightRange, out sightRangeValue))
                {
                    // For example, "75" becomes 60 and "-5" becomes 0.
                    var newClampedValue = (int)Mathf.Clamp(sightRangeValue, 0, 60);
                    if (SelectedCharacter.SightRadius != newClampedValue)
                    {
                        SelectedCharacter.SightRadius = newClampedValue;
                    }
                }
                // Empty text is left alone so the box can be cleared. Other text that differs,
                // such as "abc" or "75", is replaced by the radius; that assignment runs this
                // handler again, which then finds them equal and stops.
                if (SightRange.Value != SelectedCharacter.SightRadius.ToString() && SightRange.Value != "")
                {
                    SightRange.Value = SelectedCharacter.SightRadius.ToString();
                }
            }
        }

        void AssetScaleValueSet(object sender, EventArgs e)
        {
            // Applies a typed scale percentage, shifts the selection to follow the drawing offset,
            // then writes the box back in normal form.
            if (SelectedPlaceable != null)
            {
                var oldScale = SelectedPlaceable.CustomScale;

                // A plain "0" is skipped entirely, though the box is still rewritten below.
                if (AssetScale != "0") // ignore zero values
                {
                    double assetScaleValue;
                    // Worked example: "250.7" stays within 10..500, truncates to 250 and becomes
                    // 2.5; "5" becomes 10 and then 0.1; "900" becomes 500 and then 5.
                    if (double.TryParse(AssetScale, out assetScaleValue))
                    {
                        // A scale of 0% leaves the default image with an empty graphic, so the scale range is limited to 10%-500%
                        float newScale = (int)Mathf.Clamp((float)assetScaleValue, 10, 500) / 100f;
                        if (SelectedPlaceable.CustomScale != newScale)
                        {                            
                            SelectedPlaceable.CustomScale = newScale;
                        }

                        float scaleDelta = newScale - oldScale;

                        // The selection moves by DrawingOffset.y times the scale change; an offset
                        // of 20 going from 1.0 to 2.5 moves it by 30. This runs even when the
                        // scale is unchanged, with a change of 0.
                        _adjustMenuViewModel.MoveSelectionRelative(new Vector3(0, SelectedPlaceable.Template.DrawingOffset.y * scaleDelta), false, true);
                    }
                }

                // The box is put into normal form, so "250.7" becomes "250". Empty text is left so
                // the box can be cleared.
                var assetScaleText = GetAssetScaleText(SelectedPlaceable.CustomScale);
                if (AssetScale.Value != assetScaleText && AssetScale.Value != "")
                {
                    AssetScale.Value = assetScaleText;
                }
            }
        }

        /// <summary>
        /// Truncates toward zero, so 1.5 gives "150".
        /// </summary>
        string GetAssetScaleText(float scale)
        {
            return ((int)(scale * 100)).ToString();
        }

        void ColorHexValueChanged()
        {
            try
            {
                // Text longer than seven characters passes through
                // CharSampler.TakeEverySecondCharFromSecond before it is looked up.
                if (ColorHex.Value.Length > 7) // pasted, only paste valid hex values
                {
                    ColorHex.DirectValue = CharSampler.TakeEverySecondCharFromSecond(ColorHex.Value);
                }
                // Only a string the helper turns into a colour reaches SetColor. The empty catch
                // drops any exception and leaves the colour unchanged.
                var color = ColorHelper.TryGetCachedHexColorOrNull(ColorHex.Value);
                if (color.HasValue)
                {
                    SetColor(color.Value);
                }
            }
            catch
            {
            }
        }

        void ColorRgbValueChanged()
        {
            try
            {
                // uint.Parse throws on empty, negative or non-numeric text, and the catch then
                // leaves the colour unchanged. Values above 255 are capped, so "300" becomes 255.
                var r = Math.Min(uint.Parse(ColorR), 255);
                var g = Math.Min(uint.Parse(ColorG), 255);
                var b = Math.Min(uint.Parse(ColorB), 255);
                var color = new Color(r / 255f, g / 255f, b / 255f);
                SetColor(color);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Compares the existing placeable color to the new one, and changes that value if they differ.
        /// Also sets all the color buttons to `toggled` or not depending if they are the new selected color.
        /// Also updates the hex and RGB value boxes.
        /// </summary>
        /// <param name="newColor">Color.</param>
        void SetColor(Color newColor, bool forceChange = false)
        {
            // Does nothing unless text or a character is selected, so SelectedPlaceableText or
            // SelectedCharacter below is non-null.
            if (ColourableSelected)
            {
                string existing = TextSelected
                ? SelectedPlaceableText.Color
                : SelectedCharacter.ColourTint; // theoretically can't both be selected so don't use else
                string colorString = ColorHelper.ColorToRgbHex(newColor);
                // The new colour is compared as RGB hex with the stored string. forceChange skips
                // that test so a fresh selection always refreshes the boxes.
                if (forceChange || colorString != existing)
                {
                    // A "#FF" prefix is removed from the ARGB string before it is shown.
                    ColorHex.Value = ColorHelper.ColorToArgbHex(newColor).Replace("#FF", "#");

                    // Channels are truncated, so 0.5 gives 127.
                    ColorR.Value = ((int)(newColor.r * 255)).ToString();
                    ColorG.Value = ((int)(newColor.g * 255)).ToString();
                    ColorB.Value = ((int)(newColor.b * 255)).ToString();

                    // Exact colour equality, so only buttons whose background equals the new
                    // colour end up toggled.
                    foreach (var button in _colorButtons)
                    {
                        button.ToggleValue.Value = ((Color)button.BackgroundColor == newColor);
                    }

                    // A colour equal to the map colour is stored as null, the same state the
                    // fallback in HandleViewModelSelectionChange reads as map colour.
                    if (newColor == MapColor)
                    {
                        colorString = null;
                    }
                    if (TextSelected)
                    {
                        SelectedPlaceableText.Color = colorString;
                    }
                    else if (CharacterSelected)
                    {
                        SelectedCharacter.ColourTint = colorString;
                        if (colorString != null) {
                            // A character tint is shown as a 0.5-weighted blend of map colour and
                            // tint; a null tint shows the plain map colour.
                            SetValue(() => SelectedImageTint, ColorHelper.BlendTowardGrayColorWeighted(_settingsViewModel.MapColor, colorString, 0.5f));
                        } else {
                            SetValue(() => SelectedImageTint, _settingsViewModel.MapColor.Value);
                        }
                    }
                }
            }
        }

        // Move

        public void MoveUpLeftMouseDown()
        {
            MouseDownForButton("UpLeft");
        }

        public void MoveUpLeftMouseEnter()
        {
            ToolTip.ShowToolTip(LanguageCatalog.Translate("MoveIsoWest"), LanguageCatalog.Translate("MoveIsoWestTip"), this);
        }

        public void MoveUpLeftClicked()
        {
            // Same release rule as the other Clicked steppers: one step only when no half-second
            // tick was counted.
            if (_mouseDownHalfSecondsExpired == 0)
            {
                MoveUpLeft(1);
            }
            ButtonMouseExit();
        }

        /// <summary>
        /// The free move has a slope of TileHeight/TileWidth per unit of x, so with a tile twice as
        /// wide as it is tall, a multiplier of 2 gives (-2, -1). A snap move goes one tile width
        /// and one tile height diagonally.
        /// </summary>
        public void MoveUpLeft(float multiplier)
        {
            MoveSelection(new Vector3(-multiplier, -IsoPlacementMath.TileHeight / IsoPlacementMath.TileWidth * multiplier), new Vector2(-IsoPlacementMath.TileWidth, -IsoPlacementMath.TileHeight), multiplier == 1);
        }

        public void MoveUpMouseDown()
        {
            MouseDownForButton("Up");
        }

        public void MoveUpMouseEnter()
        {
            ToolTip.ShowToolTip(LanguageCatalog.Translate("MoveUp"), null, this);
        }

        public void MoveUpClicked()
        {
            if (_mouseDownHalfSecondsExpired == 0)
            {
                MoveUp(1);
            }
            ButtonMouseExit();
        }

        public void MoveUp(float multiplier)
        {
            // Straight vertical move: one unit times the multiplier freely, or two tile heights
            // when snapping.
            MoveSelection(new Vector3(0, -multiplier), new Vector2(0, -IsoPlacementMath.TileHeight * 2), multiplier == 1);
        }

        public void MoveUpRightMouseDown()
        {
            MouseDownForButton("UpRight");
        }

        public void MoveUpRightMouseEnter()
        {
            ToolTip.ShowToolTip(LanguageCatalog.Translate("MoveIsoNorth"), LanguageCatalog.Translate("MoveIsoNorthTip"), this);
        }

        public void MoveUpRightClicked()
        {
            if (_mouseDownHalfSecondsExpired == 0)
            {
                MoveUpRight(1);
            }
            ButtonMouseExit();
        }

        public void MoveUpRight(float multiplier)
        {
            MoveSelection(new Vector3(multiplier, -IsoPlacementMath.TileHeight / IsoPlacementMath.TileWidth * multiplier), new Vector2(IsoPlacementMath.TileWidth, -IsoPlacementMath.TileHeight), multiplier == 1);
        }

        public void MoveLeftMouseDown()
        {
            MouseDownForButton("Left");
        }

        public void MoveLeftMouseEnter()
        {
            ToolTip.ShowToolTip(LanguageCatalog.Translate("MoveLeft"), null, this);
        }

        public void MoveLeftClicked()
        {
            if (_mouseDownHalfSecondsExpired == 0)
            {
                MoveLeft(1);
            }
            ButtonMouseExit();
        }

        public void MoveLeft(float multiplier)
        {
            // Straight horizontal move: one unit times the multiplier freely, or two tile widths
            // when snapping.
            MoveSelection(new Vector3(-multiplier, 0), new Vector2(IsoPlacementMath.TileWidth * -2, 0), multiplier == 1);
        }

        public void MoveRightMouseDown()
        {
            MouseDownForButton("Right");
        }

        public void MoveRightMouseEnter()
        {
            ToolTip.ShowToolTip(LanguageCatalog.Translate("MoveRight"), null, this);
        }

        public void MoveRightClicked()
        {
            if (_mouseDownHalfSecondsExpired == 0)
            {
                MoveRight(1);
            }
            ButtonMouseExit();
        }

        public void MoveRight(float multiplier)
        {
            MoveSelection(new Vector3(multiplier, 0), new Vector2(IsoPlacementMath.TileWidth * 2, 0), multiplier == 1);
        }

        public void MoveDownLeftMouseDown()
        {
            MouseDownForButton("DownLeft");
        }

        public void MoveDownLeftMouseEnter()
        {
            ToolTip.ShowToolTip(LanguageCatalog.Translate("MoveIsoSouth"), LanguageCatalog.Translate("MoveIsoSouthTip"), this);
        }

        public void MoveDownLeftClicked()
        {
            if (_mouseDownHalfSecondsExpired == 0)
            {
                MoveDownLeft(1);
            }
            ButtonMouseExit();
        }

        public void MoveDownLeft(float multiplier)
        {
            // Diagonal moves all use the same slope and one-tile snap distance, differing only in
            // their signs.
            MoveSelection(new Vector3(-multiplier, IsoPlacementMath.TileHeight / IsoPlacementMath.TileWidth * multiplier), new Vector2(-IsoPlacementMath.TileWidth, IsoPlacementMath.TileHeight), multiplier == 1);
        }

        public void MoveDownMouseDown()
        {
            MouseDownForButton("Down");
        }

        public void MoveDownMouseEnter()
        {
            ToolTip.ShowToolTip(LanguageCatalog.Translate("MoveDown"), null, this);
        }

        public void MoveDownClicked()
        {
            if (_mouseDownHalfSecondsExpired == 0)
            {
                MoveDown(1);
            }
            ButtonMouseExit();
        }

        public void MoveDown(float multiplier)
        {
            MoveSelection(new Vector3(0, multiplier), new Vector2(0, IsoPlacementMath.TileHeight * 2), multiplier == 1);
        }

        public void MoveDownRightMouseDown()
        {
            MouseDownForButton("DownRight");
        }

        public void MoveDownRightMouseEnter()
        {
            ToolTip.ShowToolTip(LanguageCatalog.Translate("MoveIsoEast"), LanguageCatalog.Translate("MoveIsoEastTip"), this);
        }

        public void MoveDownRightClicked()
        {
            if (_mouseDownHalfSecondsExpired == 0)
            {
                MoveDownRight(1);
            }
            ButtonMouseExit();
        }

        public void MoveDownRight(float multiplier)
        {
            MoveSelection(new Vector3(multiplier, IsoPlacementMath.TileHeight / IsoPlacementMath.TileWidth * multiplier), new Vector2(IsoPlacementMath.TileWidth, IsoPlacementMath.TileHeight), multiplier == 1);
        }

        /// <summary>
        /// Callers pass Vector3 values, which convert to Vector2 and drop z; the callers leave z at
        /// 0. The snap distance is used only when snapMoveAlowed is true, which callers set when
        /// the multiplier equals 1.
        /// </summary>
        public void MoveSelection(Vector2 nonSnapMoveDirection, Vector2 snapMoveDistance, bool snapMoveAlowed) {

            // A selection with no snapping items always moves by the free vector, whatever the
            // multiplier.
            if (_adjustMenuViewModel.Selection.All(x => x.Template.SnapType == SnapType.None)) {

				_adjustMenuViewModel.MoveSelectionRelative(nonSnapMoveDirection, false, true);

            } else if (snapMoveAlowed) {

				// A selection with any snapping item moves only by whole snap distances, and does
				// not move at all on frames where snapping is not allowed.
				_adjustMenuViewModel.MoveSelectionRelative(snapMoveDistance, true, true);
            }
        }
    }
}
