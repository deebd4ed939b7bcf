/*
 * Provides a shared browser view for picking placeable templates by category and filter text. Each
 * subclass supplies the view model through the abstract ViewModel property. Initialize caches that
 * view model, copies its state into observable fields that the markup binds to, and subscribes to
 * its PropertyChanged event plus the filter, language, map-size and tools-menu events. UI events
 * such as selection, filter text, the clear and mirror buttons and hover are forwarded to the view
 * model, and its property-change notifications are mapped back onto the fields by name.
 * InitializeBindings needs Initialize to have run first. Update finishes first-frame layout, keeps
 * a category selected and handles keyboard shortcuts.
 */
using Model;
using Model.Domain;
using Model.UI;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MarkLight;
using MarkLight.Views.UI;
using System.ComponentModel;

namespace View.Views
{
    public abstract class PlaceableMenu : UIView
    {
        #region Public Variables
        public int                CategoriesMinimumMargin          = 4;
        public int                CategoriesMarginPixelsPerIndentation = 8;
        public Sprite             MySprite;
        public int                ListItemSize;
        public int                MaxListItemHeight;
        public int                MaxListItemWidth;
        public float              DarkBackgroundAlpha               = 0.1f;
        public float              Zero;

        /// <summary>
        /// A copy of the view model's categories shown by the combo box, filled in
        /// InitializeBindings.
        /// </summary>
        public ObservableList<ListItem<List<PlaceableTemplate>>> Categories     = new ObservableList<ListItem<List<PlaceableTemplate>>>();
        /// <summary>
        /// A local copy of the view model's filtered templates, rebuilt in full on each
        /// FilteredPlaceables notification.
        /// </summary>
        public ObservableList<PlaceableTemplate>                 FilteredPlaceables = new ObservableList<PlaceableTemplate>();
        /// <summary>
        /// Two-way text: user edits reach the view model through HandleFilterChanged, and the view
        /// model's Filter notifications write back here.
        /// </summary>
        public _string                                           Filter           = new _string();
        public _bool                                             ClearFilterEnabled = new _bool();
        public _bool                                             MirrorPlaceables   = new _bool();
        public _bool                                             ViewModelActive = new _bool();
        public _Color                                            MapColor = new _Color();
        
        public List 				PlaceableList;
        public ComboBox 			CategoriesComboBox;
		
		public _string      LabelFilter               = new _string();
		public _string      LabelCategory             = new _string();
		#endregion

		#region Private Variables
		/// <summary>
		/// Read in the field initializer, so AppBootstrap.Session must already exist when this view
		/// is constructed.
		/// </summary>
		private MapSettingsController _settingsViewModel = AppBootstrap.Session;
		/// <summary>
		/// The abstract ViewModel, cached once in Initialize; every handler goes through this
		/// field.
		/// </summary>
		public  PlaceableBrowserBase  PlaceableMenuViewModel;
        private bool                    _firstFrame;
        #endregion

        #region Properties
        public abstract PlaceableBrowserBase ViewModel { get; }
        #endregion

        #region Initialization
        public override void Initialize()
        {
            PlaceableMenuViewModel   = ViewModel;

            ViewModelActive.Value = PlaceableMenuViewModel.IsActive;
            
            PlaceableMenuViewModel.PropertyChanged += HandleViewModelPropertyChange;
            Filter.ValueSet                        += HandleFilterChanged;

            MapSettingsController.LanguageSetting.ValueSet += LanguageSet;
            
            UpdateLabels();
            UpdateColors();

            _settingsViewModel.MapSizeChanged += UpdateColors;
        	ViewModelMaster.ToolsMenuViewModel.Changed += SelectedMenuChanged;
        	
            // A fixed item size overrides any value set from markup, and the height and width
            // limits keep a 5-pixel margin, so 115 gives 110.
            ListItemSize = 115;
            MaxListItemHeight = ListItemSize - 5;
            MaxListItemWidth = ListItemSize - 5;
            
            base.Initialize();
            // Set after base initialization so that the scrollbar-mask margin change waits for the
            // first Update.
            _firstFrame = true;
        }

        public override void Activate()
        {
            base.Activate();
        }

        /// <summary>
        /// Must run after Initialize, because it refreshes the view model and then copies its
        /// filtered templates and categories through the cached PlaceableMenuViewModel.
        /// </summary>
        public void InitializeBindings()
        {
            ViewModel.Refresh();
            
            InitializeWrappedProperties();
        }
        #endregion

		#region Event Handlers
		private void UpdateColors(object sender, System.EventArgs e)
		{
            UpdateColors();            
		}

        /// <summary>
        /// Acts only when the session color differs, then calls ItemsModified so bound list items
        /// are re-evaluated with the new MapColor.
        /// </summary>
        private void UpdateColors()
        {
            if (MapColor.Value != _settingsViewModel.MapColor.Value)
            {
                MapColor.Value = _settingsViewModel.MapColor.Value;
                FilteredPlaceables.ItemsModified("");
            }
        }

        public void CategorySelectionChanged()
        {
            // Clears the view model's category when the combo box has no selection or its value is
            // not a category list item.
            PlaceableMenuViewModel.SelectedCategory = CategoriesComboBox.SelectedItem != null ? CategoriesComboBox.SelectedItem.Value as ListItem<List<PlaceableTemplate>> : null;
        }

        public void PlaceableSelectionChanged()
        {
            // Same pattern for templates: no selection, or a value that is not a
            // PlaceableTemplate, clears the view model's selection.
            PlaceableMenuViewModel.SelectedPlaceable = PlaceableList.SelectedItem != null ? PlaceableList.SelectedItem.Value as PlaceableTemplate : null;
        }

		public void ClearFilterClicked()
		{
		    PlaceableMenuViewModel.ClearFilter();
		    // Removes any tooltip shown by ClearFilterMouseEnter.
		    ResetToolTip();
		}
		
		public void RotateClicked()
		{
		    PlaceableMenuViewModel.ToggleMirror();
		}
		
		public void RotateMouseEnter()
		{
		    ToolTip.ShowToolTip(LanguageCatalog.Translate("MirrorRotate"), LanguageCatalog.Translate("MirrorRotateTip"), this);
		}
		
		public void ResetToolTip()
		{
		    ToolTip.RemoveToolTip(this);
		}
		
		public void ClearFilterMouseEnter()
		{
		    // The tip text is a format string filled with the platform's shortcut modifier label,
		    // matching the Ctrl or Command check in HandleKeyboardShortcuts.
		    ToolTip.ShowToolTip(LanguageCatalog.Translate("ClearFilter"), string.Format(LanguageCatalog.Translate("ClearFilterTip"), PlatformLabels.ShortcutModifierLabel), this);
		}

		public void ListItemMouseEnter()
		{
            // Takes the value of the list item under the mouse as a Placeable; when that gives
            // null, the tooltip is removed instead.
            var hoveredPlaceable = PlaceableList.GetActiveListItems().Find(x => x.IsMouseOver).Item.Value as Placeable;
            if (hoveredPlaceable != null)
            {
                var info = new List<string>();

                if (!string.IsNullOrEmpty(hoveredPlaceable.Template.TranslatedName))
                    info.Add(hoveredPlaceable.Template.TranslatedName);

                if (hoveredPlaceable.Credits != null)
                    info.Add(hoveredPlaceable.Credits.ToStringMultiline());


                // The title is the placeable's name; the body joins the translated name and the
                // multi-line credits with a blank line, and adds each part only when it is
                // present.
                ToolTip.ShowToolTip(hoveredPlaceable.Name, string.Join("\n\n", info.ToArray()), this);
            }
            else
                ToolTip.RemoveToolTip(this);
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// Maps view-model property names onto the wrapped fields; any name not listed is ignored.
		/// </summary>
		private void HandleViewModelPropertyChange(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var property = e.PropertyName;
            
            switch (property)
            {
                case "Active":
                    ViewModelActive.Value = PlaceableMenuViewModel.IsActive;
                    break;

                case "FilteredPlaceables":
                    FilteredPlaceables.Clear();
                    FilteredPlaceables.AddRange(PlaceableMenuViewModel.FilteredPlaceables);
                    // Setting the vertical normalized position to 1 scrolls the list back to the
                    // top after each rebuild.
                    PlaceableList.ListPanel.ScrollRect.VerticalNormalizedPosition.Value = 1;
                    
                    break;

                case "Filter":
                    Filter.Value  = PlaceableMenuViewModel.FilterText;
                    break;

                case "FilterClearAllowed":
                    ClearFilterEnabled.Value = PlaceableMenuViewModel.HasFilter;
                    break;
                
                case "MirrorPlaceables":
                    MirrorPlaceables.Value = PlaceableMenuViewModel.MirrorPlaceables;
                    break;
                
                case "SelectedPlaceable":
                    if (PlaceableMenuViewModel.SelectedPlaceable == null)
                        PlaceableList.SelectItem(PlaceableList.SelectedItem.Value);
                    else
                        PlaceableList.SelectedItem.Value = PlaceableMenuViewModel.SelectedPlaceable; 
                    break;
            }
        }

		/// <summary>
		/// Together with FilterEditStarted, this brackets each filter edit: the session gets
		/// ApplyChangeSourceFallback with true when editing starts and false when it ends, both
		/// with this view.
		/// </summary>
		public void FilterEditEnded()
		{
			_settingsViewModel.ApplyChangeSourceFallback(false, this);
		}
		
		public void FilterEditStarted()
		{
			_settingsViewModel.ApplyChangeSourceFallback(true, this);
		}

		private void LanguageSet(object sender, System.EventArgs e)
		{
		    UpdateLabels();
		}

		private void UpdateLabels()
		{
			this.SetValue(() => LabelFilter, LanguageCatalog.Translate("Filter"));
			this.SetValue(() => LabelCategory, LanguageCatalog.Translate("Category"));
		}

        /// <summary>
        /// Runs each frame once the view is initialized.
        /// </summary>
        private void Update()
        {
            if (IsInitialized)
            {
                if (_firstFrame)
                {
                    // Applied once, on the first initialized frame.
                    PlaceableList.ListPanel.ScrollbarMask.Margin.Value = new ElementMargin(2, 4, 14, 2);
                    _firstFrame = false;
                }

                // When categories exist but none is selected, picks the first one.
                if (CategoriesComboBox.ComboBoxList.SelectedItem.Value == null && CategoriesComboBox.ComboBoxList.Items.Value.Count > 0)
                    CategoriesComboBox.ComboBoxList.SelectItem(0);

                // Shortcuts apply only while this menu's view model is active and the canvas is
                // not frozen.
                if (PlaceableMenuViewModel.IsActive && !CanvasManager.Frozen)
                    HandleKeyboardShortcuts();
            }
        }
		#endregion

		#region Methoden
		/// <summary>
		/// The filtered list is cleared before it is refilled, while categories are appended.
		/// </summary>
		private void InitializeWrappedProperties()
        {
            FilteredPlaceables.Clear();
            FilteredPlaceables.AddRange(PlaceableMenuViewModel.FilteredPlaceables);
            Categories.AddRange(PlaceableMenuViewModel.Categories);
        }
		
		private void HandleFilterChanged(object sender, System.EventArgs e) 
		{
		    PlaceableMenuViewModel.FilterText = Filter.Value;
		}

        private void SelectedMenuChanged(object sender, System.EventArgs e)
        {
            ToolTip.RemoveToolTip(this);
        }

        /// <summary>
        /// Ctrl or Command with Backspace clears the filter, and R or M toggles mirroring unless
        /// the session is saving. Both checks use GetKeyUp, so each shortcut fires once, on key
        /// release.
        /// </summary>
        private void HandleKeyboardShortcuts()
        {
            if (ModifierKeyInput.IsCtrlOrCommandHeld() && Input.GetKeyUp(KeyCode.Backspace))
                ClearFilterClicked();
            
            if (!_settingsViewModel.IsSaving)
            {
                if (Input.GetKeyUp(KeyCode.R) || Input.GetKeyUp(KeyCode.M))
                    RotateClicked();
            }
        }
		#endregion
    }
}
