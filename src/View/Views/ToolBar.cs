/*
 * Runs the top toolbar: selection-mode toggles, the respect-groups toggle, undo and redo,
 * reveal-all and the main-menu button, each with a translated tooltip. Update maps keyboard
 * shortcuts to the same handlers and closes the main menu on a left click released left of its
 * position, unless _mouseIsOverMenuButton is set. The enabled state of undo and redo follows the
 * UndoRedoManager's StateChanged event, and PlayModeActive follows the session's IsLocked.
 */
using System;
using MarkLight;
using MarkLight.Views.UI;
using Model.Enums;
using UnityEngine;

namespace View.Views
{
    public class ToolBar : UIView
    {
        public _bool RespectGroups = new _bool();
        public _bool PlayModeActive = new _bool();
        public _bool UndoDisabled = new _bool();
        public _bool RedoDisabled = new _bool();

        public Button ToggleNormalSelection;
        public Button ToggleIsometricSelection;
        public Button MenuButton;
        public Image IconSelectionNormal;
        public Image IconSelectionIsometric;
        public Image IconRespectGroups;
        public Image IconMenu;
        /// <summary>
        /// Set by MenuMouseEnter and MenuClicked and cleared by ResetMouseOver; it keeps Update
        /// from closing the menu on clicks meant for the menu button.
        /// </summary>
        private bool _mouseIsOverMenuButton;

        private UndoRedoManager _undoRedoViewModel;

        public override void Initialize()
        {
            SetActiveSelection(SelectionType.Normal);
            UndoDisabled.Value = true;
            RedoDisabled.Value = true;

            AppBootstrap.Session.IsLocked.ValueSet += PlayModeActiveChanged;

            // The handler is attached before the value is assigned, so setting the initial true
            // can reach it and push it into the session.
            RespectGroups.ValueSet += RespectGroupsChanged;
            RespectGroups.Value = true;

            _undoRedoViewModel = ViewModelMaster.UndoRedoViewModel;
            _undoRedoViewModel.StateChanged += UndoRedoQueuesChanged;

            base.Initialize();
        }

        private void RespectGroupsChanged(object sender, EventArgs e)
        {
            // The toggle's value becomes the session's CanEditMap, and the icon is dimmed from 0.8
            // to 0.6 alpha when it is off.
            AppBootstrap.Session.CanEditMap = RespectGroups.Value;
            IconRespectGroups.Alpha.Value = (RespectGroups.Value ? 0.8f : 0.6f);
            ResetMouseOver();
        }
        public void ToggleRespectGroupsMouseEnter()
        {
            if (RespectGroups)
            {
                ToolTip.ShowToolTip($"{"RespectGroups".Translate()} {"CurrentlyOn".Translate()}",
                    "RespectGroupsTipOn".Translate(),
                    this);
            }
            else
            {
                ToolTip.ShowToolTip($"{"RespectGroups".Translate()} {"CurrentlyOff".Translate()}",
                    "RespectGroupsTipOff".Translate(),
                    this);
            }
        }
        public void ToggleRespectGroupsPlayModeMouseEnter()
        {
            ToolTip.ShowToolTip($"{"RespectGroups".Translate()} {"AlwaysOffInPlayMode".Translate()}",
                "RespectGroupsTipOff".Translate(),
                this);
        }

        public void RevealAllClicked()
        {
            View.Views.MapCanvas.MapCanvasVisibilityManager.Instance.UnhideAll();
        }
        public void RevealAllMouseEnter()
        {
            ToolTip.ShowToolTip("RevealHiddenGroups".Translate(),
                string.Format("RevealHiddenGroupsTip".Translate(), PlatformLabels.ShortcutModifierLabel),
                this);
        }
        public void RevealAllPlayModeMouseEnter()
        {
            ToolTip.ShowToolTip("RevealHiddenGroups".Translate(),
                "RevealHiddenGroupsPlayTip".Translate(),
                this);
        }

        private void PlayModeActiveChanged(object sender, EventArgs e)
        {
            // Mirrors the session lock, which Update uses to block reveal-all and the D shortcut.
            PlayModeActive.Value = AppBootstrap.Session.IsLocked;
        }

        private void Update()
        {
            if (Input.GetKeyUp(KeyCode.F1))
            {
                // The key leaves the pointer flag as it was; MenuClicked sets it for a click.
                var mouseIsOverMenuButton = _mouseIsOverMenuButton;
                MenuClicked();
                _mouseIsOverMenuButton = mouseIsOverMenuButton;
            }
            // Ctrl or Command with Z undoes, and with Y redoes, each only while enabled; Y is
            // checked only when Z was not released in the same frame.
            if (Input.GetKeyUp(KeyCode.Z) && ModifierKeyInput.IsCtrlOrCommandHeld() && !UndoDisabled.Value)
            {
                UndoClicked();
            }
            else if (Input.GetKeyUp(KeyCode.Y) && ModifierKeyInput.IsCtrlOrCommandHeld() && !RedoDisabled.Value)
            {
                RedoClicked();
            }
            // Ctrl or Command with Shift and H reveals hidden groups, outside play mode only.
            if (Input.GetKeyUp(KeyCode.H) && ModifierKeyInput.IsCtrlOrCommandHeld() && ModifierKeyInput.IsShiftHeld() && !PlayModeActive)
            {
                RevealAllClicked();
            }

            // Single-letter shortcuts are ignored while text input is active or the canvas is
            // frozen, for example while the save/load dialog is open.
            if (!AppBootstrap.Session.TextInputActive && !CanvasManager.Frozen)
            {
                if (Input.GetKeyUp(KeyCode.A))
                {
                    SetActiveSelection(SelectionType.Normal);
                }
                else if (Input.GetKeyUp(KeyCode.S))
                {
                    SetActiveSelection(SelectionType.Isometric);
                }
                else if (Input.GetKeyUp(KeyCode.D) && !AppBootstrap.Session.IsLocked)
                {
                    RespectGroups.Value = !RespectGroups.Value;
                }
            }
            // A left click released left of MainMenu.PositionX closes the menu and unpresses its
            // button, unless the pointer flag is set.
            if (Input.GetMouseButtonUp(0) && !_mouseIsOverMenuButton && MainMenu.PositionX > Input.mousePosition.x)
            {
                MainMenu.ShowMainMenu = false;
                MenuButton.ToggleValue.Value = false;
            }
        }

        /// <summary>
        /// Undo and redo are disabled exactly when the manager reports that they cannot run.
        /// </summary>
        private void UndoRedoQueuesChanged(object sender, EventArgs e)
        {
            UndoDisabled.Value = !_undoRedoViewModel.CanUndo;
            RedoDisabled.Value = !_undoRedoViewModel.CanRedo;
        }



        private void UndoClicked()
        {
            _undoRedoViewModel.Undo();
            ResetMouseOver();
        }

        private void RedoClicked()
        {
            _undoRedoViewModel.Redo();
            ResetMouseOver();
        }

        public void ToggleNormalSelectionClicked()
        {
            SetActiveSelection(SelectionType.Normal);
        }
        public void ToggleSingleMouseEnter()
        {
            ToolTip.ShowToolTip("NormalSelection".Translate(),
                "NormalSelectionTip".Translate(),
                this);
        }
        
        public void ToggleIsometricSelectionClicked()
        {
            SetActiveSelection(SelectionType.Isometric);
        }
        public void ToggleRectangleMouseEnter()
        {
            ToolTip.ShowToolTip("IsometricSelection".Translate(),
                "IsometricSelectionTip".Translate(),
                this);
        }

        public void UndoMouseEnter()
        {
            ToolTip.ShowToolTip("Undo".Translate(),
                string.Format("UndoTip".Translate(), PlatformLabels.ShortcutModifierLabel),
                this);
        }

        public void RedoMouseEnter()
        {
            ToolTip.ShowToolTip("Redo".Translate(),
                string.Format("RedoTip".Translate(), PlatformLabels.ShortcutModifierLabel),
                this);
        }

        /// <summary>
        /// Toggles the menu, clears the tooltip and the flag, then sets the flag again so the
        /// release of this click does not close the menu right away.
        /// </summary>
        public void MenuClicked()
        {
            if (MainMenu.ShowMainMenu)
            {
                MainMenu.ShowMainMenu = false;
            }
            else
            {
                MainMenu.ShowMainMenu = true;
            }
            ResetMouseOver();
            _mouseIsOverMenuButton = true;
        }
        public void MenuMouseEnter()
        {
            _mouseIsOverMenuButton = true;
            ToolTip.ShowToolTip("Menu".Translate(),
                "MenuTip".Translate(),
                this);
        }

        public void ResetMouseOver()
        {
            _mouseIsOverMenuButton = false;
            ToolTip.RemoveToolTip(this);
        }

        /// <summary>
        /// Exactly one of the two toggles ends up on, and its icon gets the brighter 0.8 alpha; the
        /// mode is then stored on the session.
        /// </summary>
        private void SetActiveSelection(SelectionType selectionType)
        {
            ToggleNormalSelection.ToggleValue.Value = selectionType == SelectionType.Normal;
            IconSelectionNormal.Alpha.Value = (selectionType == SelectionType.Normal ? 0.8f : 0.6f);

            ToggleIsometricSelection.ToggleValue.Value = selectionType == SelectionType.Isometric;
            IconSelectionIsometric.Alpha.Value = (selectionType == SelectionType.Isometric ? 0.8f : 0.6f);

            AppBootstrap.Session.SelectionMode = selectionType;
        }
    }
}
