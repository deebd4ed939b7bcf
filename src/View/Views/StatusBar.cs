/*
 * Keeps the status bar in step with the editor through events alone: the zoom percentage comes
 * from the scroll view's ZoomLevelChanged, the name and credits of the selected template or
 * adjusted placeable come from the canvas view-model's PropertyChanged, and the texture tint is
 * re-read from the session whenever its lock state is set. Initialize wires all three handlers and
 * applies the first tint.
 */
using MarkLight;
using MarkLight.Views.UI;
using Model.Domain;
using Model.Enums;
using System;
using System.ComponentModel;
using UnityEngine;

namespace View.Views
{
    public class StatusBar : UIView
    {
        public _string ZoomText = new _string();
        public _string PlaceableCredits = new _string();
        public _string PlaceableName = new _string();
        public _Color TextureTint = new _Color();

        /// <summary>
        /// Kept so that the handler reads selection state from the same instance it subscribed to.
        /// </summary>
        private PlacementController _mapCanvasViewModel;
        
        public override void Initialize()
        {
            _mapCanvasViewModel = ViewModelMaster.MapCanvasViewModel;
            _mapCanvasViewModel.PropertyChanged += MapCanvasPropertyChanged;
            MapCanvasScrollView.ZoomLevelChanged += ZoomLevelChanged;
            AppBootstrap.Session.IsLocked.ValueSet += PlayModeChanged;

            SetValue("TextureTint", AppBootstrap.Session.MapTint);

            base.Initialize();
        }

        private void PlayModeChanged(object sender, EventArgs e)
        {
            SetValue("TextureTint", AppBootstrap.Session.MapTint);
        }

        public void ZoomTextMouseEnter()
        {
            ToolTip.ShowToolTip("Current Zoom Level",
                $"Zoom In:\t{PlatformLabels.ShortcutModifierLabel} + Mouse Scroll Up\nZoom Out:\t{PlatformLabels.ShortcutModifierLabel} + Mouse Scroll Down",
                this);
        }

        public void ZoomTextMouseExit()
        {
            ToolTip.RemoveToolTip(this);
        }

        /// <summary>
        /// Reacts only to the two selection properties; every other property change is ignored.
        /// </summary>
        private void MapCanvasPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "SelectedPlaceable":
                case "SelectedPlaceableTemplate":
                    // Both fields are blanked first, so they stay empty when nothing applies.
                    PlaceableName.Value = string.Empty;
                    PlaceableCredits.Value = string.Empty;
                    // A selected template takes precedence; otherwise the adjust selection counts
                    // only while the Adjust submenu is open.
                    if (_mapCanvasViewModel.SelectedTemplate != null)
                    {
                        PlaceableName.Value = _mapCanvasViewModel.SelectedTemplate.Name;
                        if (_mapCanvasViewModel.SelectedTemplate.Credits != null)
                            PlaceableCredits.Value = _mapCanvasViewModel.SelectedTemplate.Credits.ToString();
                    }
                    else if (_mapCanvasViewModel.AdjustSelection != null && ViewModelMaster.ToolsMenuViewModel.SelectedSubMenu == ToolsSubMenu.Adjust)
                    {
                        // One adjusted placeable shows its own name and credits, several show a
                        // fixed label, and an empty selection leaves both fields blank.
                        if (_mapCanvasViewModel.AdjustSelection.Count == 1)
                        {
                            PlaceableName.Value = _mapCanvasViewModel.AdjustSelection[0].Name;
                            if (_mapCanvasViewModel.AdjustSelection[0].Credits != null) 
                                PlaceableCredits.Value = _mapCanvasViewModel.AdjustSelection[0].Credits.ToString();
                        }
                        else if (_mapCanvasViewModel.AdjustSelection.Count > 1)
                        {
                            PlaceableName.Value = "Multiple Placeables Selected";
                            PlaceableCredits.Value = string.Empty;
                        }
                    }
                    break;
            }
        }

        private void ZoomLevelChanged(object sender, EventArgs e)
        {
            // Shows the scroll view's ZoomLevel followed by a percent sign, e.g. 150 becomes
            // "Zoom: 150%".
            ZoomText.Value = $"Zoom: {MapCanvasScrollView.ZoomLevel}%";
        }
    }
}
