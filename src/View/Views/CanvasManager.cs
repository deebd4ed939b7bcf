/*
 * Turns mouse, touch and keyboard input over the map canvas camera into hover highlights, click
 * and rectangle selections, drags of the selection, tooltips and pointer updates for placement
 * previews. Each frame Update calls HandleInput, which either runs the selection path (adjusting,
 * no template chosen, or a forced pass) or forwards the pointer to the placement controller.
 * Selection and hover are kept as two lists, and UpdateHighlighting recolours sprites and text
 * highlight objects from both of them. Event handlers wired in Start keep those lists, the border
 * blockers and the z order of new previews in step with the controllers. A static Instance and a
 * static freeze flag let other code pause input and query collisions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Model.Enums;
using Model.Domain;

using View.Views.MapCanvas;

namespace View.Views
{
    /// <summary>
    /// Start must run before the static helpers that go through Instance (UpdateTextHighlight,
    /// GetCollidingPlaceables), because Instance is only assigned there.
    /// </summary>
    public class CanvasManager : MonoBehaviour
    {
        /// <summary>
        /// Prefabs for the four strips instantiated in Start and sized by UpdateBlockers around the
        /// map area.
        /// </summary>
        public Transform BlockerHorizontalPrefab;
        public Transform BlockerVerticalPrefab;

        public Transform TextBoxHighlightPrefab;


        /// <summary>
        /// Shared material whose colour is overwritten with the current fill colour each time OnGUI
        /// draws an isometric selection polygon.
        /// </summary>
        public Material SelectionPolygonMaterial;

        /// <summary>
        /// Requested stacking for newly committed previews: ForceTop and ForceBottom ask
        /// CorrectPlaceableDrawingHeight to move them above or below what they overlap.
        /// </summary>
        private enum DrawingHeight
        {
            Default,
            ForceTop,
            ForceBottom
        }

        /// <summary>
        /// Minimum time after a selection change before a held button over the selection starts a
        /// drag, compared against _milisecondsSinceSelectionChange.
        /// </summary>
        private const float _millisecondMoveDelay = 30f;

        private Camera _canvasCamera;

        /// <summary>
        /// Text placeables get a separate highlight object from TextBoxHighlightPrefab; this maps
        /// each highlighted text to that object so it can be moved, recoloured or destroyed later.
        /// </summary>
        private readonly Dictionary<Placeable, GameObject> _textHighlights = new Dictionary<Placeable, GameObject>();
        /// <summary>
        /// Sprite renderers whose colour HighlightPlaceable has changed, kept so UpdateHighlighting
        /// can restore the tinted background colour once the placeable is neither selected nor
        /// hovered.
        /// </summary>
        private readonly Dictionary<Placeable, SpriteRenderer> _highlightedSpriteRenderers = new Dictionary<Placeable, SpriteRenderer>();

        private PlacementController _mapCanvasViewModel;
        private MapSettingsController _settingsViewModel;
        private ToolsMenuViewModel _toolsMenuViewModel;
        private SelectionManager _adjustMenuViewModel;

        private MapCanvasVisibilityManager _visibilityManager => MapCanvasVisibilityManager.Instance;

        /// <summary>
        /// Touch count from the previous unfrozen frame; a change from 1 to 0 is treated as a left
        /// button release in HandleInput.
        /// </summary>
        private int _lastTouchCount;

        /// <summary>
        /// While true, Update skips all input handling; set by Freeze and cleared by UnFreeze.
        /// </summary>
        public static bool Frozen { get; private set; }

        private MapSettingsController _settingsService;

        /// <summary>
        /// Placeables under the cursor or inside the drag rectangle, expanded to whole groups; null
        /// means nothing is hovered.
        /// </summary>
        private List<Placeable> _mouseOverPlaceables;
        private List<Placeable> _selectedPlaceables;
        /// <summary>
        /// Hover target from the previous selection pass, compared in UpdateToolTip so the tooltip
        /// is only rebuilt when the target changes.
        /// </summary>
        private Placeable _lastSingleMouseOverPlaceable;

        /// <summary>
        /// World position where the left button was first held; together with _secondSelectionPoint
        /// it spans the drag rectangle, and equal or missing points mean a single-point hover.
        /// </summary>
        private Vector3? _firstSelectionPoint;
        private Vector3? _secondSelectionPoint;

        private void Start()
        {
            // Enumerable.First throws when no camera has this name, so the scene must contain a
            // camera called CanvasCamera.
            _canvasCamera = UnityEngine.Camera.allCameras.First(x => x.name == "CanvasCamera");

            _settingsViewModel = AppBootstrap.Session;
            // Map size changes resize the blockers, and lock toggles clear the selection and
            // recolour the blockers.
            _settingsViewModel.MapSizeChanged += MapSettingsChanged;
            _settingsViewModel.IsLocked.ValueSet += PlayModeActiveChanged;

            _toolsMenuViewModel = ViewModelMaster.ToolsMenuViewModel;
            _toolsMenuViewModel.Changed += MenuTabChanged;

            _adjustMenuViewModel = ViewModelMaster.AdjustMenuViewModel;
            _adjustMenuViewModel.GroupChanged += GroupHidden;

            _mapCanvasViewModel = ViewModelMaster.MapCanvasViewModel;
            // Preview creation is announced by the game object manager, not the controller, so the
            // z order correction runs once the preview objects exist.
            MapCanvasGameObjectManager.PreviewsAddedAndGameObjectCreated += PreviewsAddedAndGameObjectCreated;
            _mapCanvasViewModel.PreviewRemoved += PreviewsRemoved;
            _mapCanvasViewModel.PreviewCleared += PreviewsCleared;
            _mapCanvasViewModel.PlaceablesRemoved += PlaceablesDeleted;

            _settingsService = AppBootstrap.Session;

            _blockerTop = Instantiate(BlockerHorizontalPrefab, transform);
            _blockerBottom = Instantiate(BlockerHorizontalPrefab, transform);

            _blockerLeft = Instantiate(BlockerVerticalPrefab, transform);
            _blockerRight = Instantiate(BlockerVerticalPrefab, transform);

            // The debug setting widens the culling mask so visibility blockers and colliders are
            // rendered on the canvas camera.
            if (_settingsService.ShowDebugVisibilityColliders)
            {
                _canvasCamera.cullingMask = LayerMask.GetMask("MapCanvas", "VisibilityBlockers", "VisibilityColliders");
            }

            // Set before UpdateBlockers and before any frame runs, so static callers see this
            // component.
            Instance = this;

            UpdateBlockers();

            CursorManager.SetCursor(CursorType.Normal);
        }

        /// <summary>
        /// Set by preview events to skip one SetPointerPosition call in the placement path;
        /// HandleInput clears it at the end of every pass.
        /// </summary>
        private bool _blockLocationUpdates;
        /// <summary>
        /// Cursor world position from the previous HandleInput pass; GetMouseMovementVector
        /// measures drag deltas against it.
        /// </summary>
        private Vector3 _lastMouseWorldPosition;

        /// <summary>
        /// True while the selection follows the mouse; set in HandleInput when the drag conditions
        /// hold, cleared on left or right release.
        /// </summary>
        private bool _selectionBeingDragged;

        /// <summary>
        /// The object that last called Freeze; only that same object can unfreeze.
        /// </summary>
        private static object _freezer;
        /// <summary>
        /// Time since the last SetSelection call, grown by Update each frame and reset to 0 in
        /// SetSelection.
        /// </summary>
        private float _milisecondsSinceSelectionChange;
        /// <summary>
        /// Raised by SetSelection and cleared at the end of HandleInput, so it spans one input
        /// pass.
        /// </summary>
        private bool _selectionChangedThisFrame;

        private Transform _blockerTop;
        private Transform _blockerBottom;
        private Transform _blockerLeft;
        private Transform _blockerRight;

        public static CanvasManager Instance;

        /// <summary>
        /// Exceptions are caught and passed to DebugLogger, so a failure in one frame is reported
        /// instead of leaving Update.
        /// </summary>
        private void Update()
        {
            try
            {
                // Releasing Alt or Ctrl/Command restores the normal cursor that the selection path
                // swaps for plus or minus arrows.
                if (ModifierKeyInput.WasAltReleased() || ModifierKeyInput.WasCtrlOrCommandReleased())
                {
                    CursorManager.SetCursor(CursorType.Normal);
                }

                // Input resumes only after the post-unfreeze counter reaches 0; UnFreeze sets it
                // to 3, so three more frames are skipped.
                if (!Frozen && _framesToWaitBeforeResuming == 0)
                {
                    // Only a cursor inside the canvas camera's pixel rectangle drives selection
                    // and placement.
                    var canvasContainsMouse = _canvasCamera.pixelRect.Contains(Input.mousePosition);

                    // Copy and cut shortcuts are handled even while the cursor is outside the
                    // canvas.
                    if (ModifierKeyInput.IsCtrlOrCommandHeld())
                    {
                        if (Input.GetKeyDown(KeyCode.C)) _adjustMenuViewModel.CaptureSelectionCopy();
                        else if (Input.GetKeyDown(KeyCode.X)) _adjustMenuViewModel.CutSelection();
                    }

                    if (canvasContainsMouse)
                    {
                        HandleInput();
                    }
                    else
                    {
                        // With the cursor off the canvas, previews are blocked from following it.
                        _mapCanvasViewModel.IsPreviewBlocked = true;

                        // Cleanup waits for the left button to be up, so a drag that leaves the
                        // canvas is not cut short.
                        if (!Input.GetMouseButton(0))
                        {
                            // A rectangle was in progress when the button came up outside: the
                            // points are cleared and one forced selection pass runs so the release
                            // is still handled.
                            if (_firstSelectionPoint.HasValue)
                            {
                                _firstSelectionPoint = null;
                                _secondSelectionPoint = null;
                                HandleInput(fakeSelectionFrame: true);
                            }

                            // Clearing hover, refreshing highlights and cancelling any placement
                            // drag leaves no stale state once the cursor is away.
                            _mouseOverPlaceables = null;
                            UpdateHighlighting();
                            _mapCanvasViewModel.CancelDragIfActive();

                            CursorManager.SetCursor(CursorType.Normal);
                        }
                    }

                    _lastTouchCount = Input.touchCount;
                }

                // Counts down the frames remaining after UnFreeze, also while still frozen.
                if (_framesToWaitBeforeResuming > 0) _framesToWaitBeforeResuming--;

                _milisecondsSinceSelectionChange += Time.deltaTime * 1000;
            }
            catch (Exception e)
            {
                DebugLogger.LogExceptionReport(e);
            }
        }

        /// <summary>
        /// One input step. With fakeSelectionFrame true the selection path runs even when a
        /// template is chosen for placement.
        /// </summary>
        private void HandleInput(bool fakeSelectionFrame = false)
        {
            // A release is either a left mouse up or, for touch, the last finger lifting since the
            // previous frame.
            var mouseButtonUpFrame = Input.GetMouseButtonUp(0) || (Input.touchCount == 0 && _lastTouchCount == 1);
            var mouseButtonDownFrame = Input.GetMouseButtonDown(0);
            var mouseButtonHeld = Input.GetMouseButton(0);
            var rightMouseButtonUp = Input.GetMouseButtonUp(1);
            // Middle button or two or more touches pan the view, which also blocks previews from
            // following.
            var worldDragging = Input.GetMouseButton(2) || Input.touchCount > 1;

            _mapCanvasViewModel.IsPreviewBlocked = worldDragging;

            // The canvas camera converts the screen position to world space for hit tests and
            // movement deltas.
            var mouseWorldPosition = _canvasCamera.ScreenToWorldPoint(Input.mousePosition);

            // Selection path: active when adjusting, when no template is chosen, or when forced.
            if (_mapCanvasViewModel.IsAdjusting || _mapCanvasViewModel.SelectedTemplate == null || fakeSelectionFrame)
            {
                // Alt shows a minus cursor (subtract from selection) and Ctrl/Command a plus
                // cursor (add to selection).
                if (ModifierKeyInput.IsAltHeld()) CursorManager.SetCursor(CursorType.ArrowMinus);
                else if (ModifierKeyInput.IsCtrlOrCommandHeld()) CursorManager.SetCursor(CursorType.ArrowPlus);

                // In locked mode only play-mode assets and triggers can be hovered or picked, via
                // GetPlaceablesFromRaycastHits.
                var mouseOverPlaceable = GetPlaceableUnderPoint(mouseWorldPosition, _settingsViewModel.IsLocked);
                var mouseOverSelection = mouseOverPlaceable != null && _selectedPlaceables != null && _selectedPlaceables.Contains(mouseOverPlaceable);

                // While a drag of the selection is running, new clicks and shortcuts do not change
                // the selection.
                if (!_selectionBeingDragged)
                {
                    // Ctrl/Command+A selects every placeable from GetPlaceablesListNoAutoSize.
                    if (ModifierKeyInput.IsCtrlOrCommandHeld() && Input.GetKeyDown(KeyCode.A))
                    {
                        SetSelection(_mapCanvasViewModel.GetPlaceablesListNoAutoSize());
                    }
                    else if (mouseButtonUpFrame)
                    {
                        // Any release ends the rectangle, whether or not it changed the selection.
                        _firstSelectionPoint = null;
                        _secondSelectionPoint = null;

                        // In locked mode, clicking a trigger runs it through the visibility
                        // manager and clears the selection instead of selecting it.
                        if (_settingsViewModel.IsLocked && mouseOverPlaceable != null && mouseOverPlaceable.TriggerSettings != null)
                        {
                            _visibilityManager.HandleTrigger(mouseOverPlaceable);
                            SetSelection(null, notifyAdjustTab: _toolsMenuViewModel.SelectedSubMenu == ToolsSubMenu.Adjust);
                        }
                        else
                        {
                            CommitSelection();
                        }
                    }
                    else if (mouseButtonDownFrame && !ModifierKeyInput.IsAltHeld() && !ModifierKeyInput.IsCtrlOrCommandHeld())
                    {
                        // Pressing on empty canvas clears the selection; the adjust tab is only
                        // told when it is the open submenu.
                        if (mouseOverPlaceable == null)
                        {
                            SetSelection(null, _toolsMenuViewModel.SelectedSubMenu == ToolsSubMenu.Adjust);
                        }
                        else if (!mouseOverSelection && !_firstSelectionPoint.HasValue)
                        {
                            // In locked mode a trigger is not selected on press; its action runs
                            // on release instead.
                            if (!_settingsViewModel.IsLocked || mouseOverPlaceable.TriggerSettings == null)
                            {
                                SetSelection(PlaceableGroupExpander.ExpandPlaceableToGroupPlaceables(mouseOverPlaceable));
                            }

                            _firstSelectionPoint = null;
                            _secondSelectionPoint = null;
                        }
                    }
                    else if (ModifierKeyInput.IsCtrlOrCommandHeld() && Input.GetKeyDown(KeyCode.V))
                    {
                        // Ctrl/Command+V duplicates the selection at the cursor, then takes the
                        // duplicator's selection without notifying the adjust tab again.
                        _adjustMenuViewModel.DuplicateSelection(mouseWorldPosition);
                        SetSelection(_adjustMenuViewModel.Selection, false);
                    }

                    // The selection changed this pass, so whether the cursor is over the selection
                    // is recomputed against the new list and the old tooltip dropped.
                    if (_selectionChangedThisFrame)
                    {
                        mouseOverSelection = mouseOverPlaceable != null && _selectedPlaceables != null && _selectedPlaceables.Contains(mouseOverPlaceable);
                        ToolTip.RemoveToolTip(this);
                    }

                    if (_selectedPlaceables != null)
                    {
                        // A drag starts only when the button is held, no rectangle is open, the
                        // cursor is over the selection, at least 30 ms have passed since the
                        // selection changed and the mouse actually moved since the last pass.
                        _selectionBeingDragged = mouseButtonHeld && (_secondSelectionPoint == null || _firstSelectionPoint == _secondSelectionPoint)
                                                                 && mouseOverSelection
                                                                 && _milisecondsSinceSelectionChange > _millisecondMoveDelay
                                                                 && GetMouseMovementVector(mouseWorldPosition) != Vector3.zero;
                    }
                }

                // Highlights are refreshed when the selection changed, when dragging, or when the
                // hover list changes below.
                var updateHighlighting = _selectionChangedThisFrame;

                // While dragging, hover is cleared and any rectangle dropped so only the moving
                // selection is drawn as selected.
                if (_selectionBeingDragged)
                {
                    ToolTip.RemoveToolTip(this);
                    _mouseOverPlaceables = null;
                    updateHighlighting = true;

                    _firstSelectionPoint = null;
                    _secondSelectionPoint = null;

                    // On release the final move is committed with grid snapping unless Shift is
                    // held; a right release also ends the drag here.
                    if (mouseButtonUpFrame || rightMouseButtonUp)
                    {
                        var gridMove = !ModifierKeyInput.IsShiftHeld();
                        _adjustMenuViewModel.MoveSelectionRelative(GetMouseMovementVector(mouseWorldPosition), gridMove, true);
                        _selectionBeingDragged = false;
                    }
                    else
                    {
                        // Intermediate moves are unsnapped and not final, so the selection follows
                        // the mouse freely until release.
                        _adjustMenuViewModel.MoveSelectionRelative(GetMouseMovementVector(mouseWorldPosition), false, false);
                    }
                }
                else
                {
                    if (mouseButtonHeld)
                    {
                        // The press that just selected a placeable does not also open a rectangle,
                        // so clicking a placeable and moving starts a drag rather than a box.
                        if (!_selectionChangedThisFrame || _selectedPlaceables == null)
                        {
                            if (mouseButtonHeld)
                            {
                                // The first held frame fixes the rectangle start; later held
                                // frames move the opposite corner.
                                if (_firstSelectionPoint == null)
                                {
                                    _firstSelectionPoint = mouseWorldPosition;
                                }
                                else
                                {
                                    _secondSelectionPoint = mouseWorldPosition;
                                }
                            }
                        }
                    }

                    UpdateToolTip(mouseOverPlaceable, mouseOverSelection);

                    List<Placeable> newMouseOverlist = null;
                    // No rectangle yet: hover is the placeable under the cursor expanded to its
                    // groups, or an empty list.
                    if (_firstSelectionPoint == _secondSelectionPoint || _secondSelectionPoint == null)
                    {
                        newMouseOverlist = mouseOverPlaceable == null ? new List<Placeable>() : PlaceableGroupExpander.ExpandPlaceableToGroupPlaceables(mouseOverPlaceable);
                    }
                    else if (_settingsViewModel.SelectionMode == SelectionType.Normal)
                    {
                        newMouseOverlist = GetPlaceablesWithinRectangleSelection();
                    }
                    else
                    {
                        newMouseOverlist = GetPlaceablesWithinIsometricSelection();
                    }

                    // This compares list references, not contents, and only when either list is
                    // non-empty, so an empty hover with no previous hover triggers no refresh.
                    if ((newMouseOverlist != null && newMouseOverlist.Count != 0) || (_mouseOverPlaceables?.Count > 0))
                    {
                        if (newMouseOverlist != _mouseOverPlaceables)
                        {
                            updateHighlighting = true;
                        }
                    }

                    _mouseOverPlaceables = newMouseOverlist;
                    _lastSingleMouseOverPlaceable = mouseOverPlaceable;
                }

                if (updateHighlighting)
                {
                    UpdateHighlighting();
                }
            }
            else
            {
                // Map coordinates use y pointing down, so world y is negated.
                var newPosition = new Vector2(mouseWorldPosition.x, -1f * mouseWorldPosition.y);

                if (!_blockLocationUpdates)
                {
                    _mapCanvasViewModel.SetPointerPosition(newPosition.x, newPosition.y);
                }

                // A left press starts a placement drag if allowed, and the release commits pending
                // placements.
                if (mouseButtonDownFrame) _mapCanvasViewModel.BeginDragIfAllowed();
                if (mouseButtonUpFrame) _mapCanvasViewModel.CommitPendingIfAllowed();

                ToolTip.RemoveToolTip(this);
            }

            // A right release cancels any rectangle, clears the selection while adjusting and
            // cancels a placement drag.
            if (rightMouseButtonUp)
            {
                _firstSelectionPoint = null;
                _secondSelectionPoint = null;

                if (_mapCanvasViewModel.IsAdjusting)
                {
                    SetSelection(null, true);
                }

                _mapCanvasViewModel.CancelDrag();
            }


            // Saved after all branches so the next pass's drag delta is measured from here.
            _lastMouseWorldPosition = mouseWorldPosition;
            _selectionChangedThisFrame = false;
            _blockLocationUpdates = false;
        }

        /// <summary>
        /// Applies the hover list on release: Alt subtracts it from the selection, Ctrl/Command
        /// adds it, and no modifier replaces the selection; Alt with nothing selected changes
        /// nothing.
        /// </summary>
        private void CommitSelection()
        {
            if (_selectedPlaceables != null && ModifierKeyInput.IsAltHeld())
            {
                var excepts = _selectedPlaceables.Except(_mouseOverPlaceables);
                SetSelection(excepts.ToList());
            }
            else if (_selectedPlaceables != null && ModifierKeyInput.IsCtrlOrCommandHeld())
            {
                var unions = _selectedPlaceables.Union(_mouseOverPlaceables);
                SetSelection(unions.ToList());
            }
            else if (!ModifierKeyInput.IsAltHeld())
            {
                SetSelection(_mouseOverPlaceables);
            }
        }

        /// <summary>
        /// Returns the mouse delta since the last pass in map orientation (y flipped), for example
        /// last (2, 3, 0) and now (2.5, 2, 0) give (0.5, 1, 0); a last position of exactly zero is
        /// treated as unknown and yields zero.
        /// </summary>
        private Vector3 GetMouseMovementVector(Vector3 mouseWorldPosition)
        {
            var mouseMovement = _lastMouseWorldPosition != Vector3.zero ? mouseWorldPosition - _lastMouseWorldPosition : Vector3.zero;
            mouseMovement.y *= -1;

            return mouseMovement;
        }

        /// <summary>
        /// Hits every collider overlapping the world box spanned by the two selection points and
        /// returns their placeables expanded to whole groups; an empty list when either point is
        /// missing.
        /// </summary>
        public List<Placeable> GetPlaceablesWithinRectangleSelection()
        {
            if (_firstSelectionPoint != null && _secondSelectionPoint != null)
            {
                var rectMin = Vector3.Min(_firstSelectionPoint.Value, _secondSelectionPoint.Value);
                var rectMax = Vector3.Max(_firstSelectionPoint.Value, _secondSelectionPoint.Value);

                var selectionRect = Rect.MinMaxRect(rectMin.x, rectMin.y, rectMax.x, rectMax.y);

                // A zero cast direction makes BoxCastAll report only colliders that overlap the
                // box where it starts.
                var rectCastHits = Physics2D.BoxCastAll(selectionRect.center, selectionRect.size, 0, Vector2.zero);

                return PlaceableGroupExpander.ExpandPlaceableListWithGroups(GetPlaceablesFromRaycastHits(rectCastHits, _settingsViewModel.IsLocked));
            }

            return new List<Placeable>();
        }

        /// <summary>
        /// The drag corners are converted to isometric coordinates, the bounding box is taken
        /// there, and its four corners are converted back, giving a world polygon aligned with the
        /// isometric grid.
        /// </summary>
        public List<Placeable> GetPlaceablesWithinIsometricSelection()
        {
            if (_firstSelectionPoint != null && _secondSelectionPoint != null)
            {
                var firstSelectionIsoPoint = IsoPlacementMath.ToIsometric(_firstSelectionPoint.Value.x, _firstSelectionPoint.Value.y);
                var secondSelectionIsoPoint = IsoPlacementMath.ToIsometric(_secondSelectionPoint.Value.x, _secondSelectionPoint.Value.y);

                var minX = Mathf.Min(firstSelectionIsoPoint.x, secondSelectionIsoPoint.x);
                var maxX = Mathf.Max(firstSelectionIsoPoint.x, secondSelectionIsoPoint.x);

                var minY = Mathf.Min(firstSelectionIsoPoint.y, secondSelectionIsoPoint.y);
                var maxY = Mathf.Max(firstSelectionIsoPoint.y, secondSelectionIsoPoint.y);

                // Stored in a field so OnGUI can draw the same polygon that was used for the hit
                // test.
                _selectionWorldPolygon = new List<Vector2>
                {
                    IsoPlacementMath.FromIsometric(minX, minY),
                    IsoPlacementMath.FromIsometric(minX, maxY),
                    IsoPlacementMath.FromIsometric(maxX, maxY),
                    IsoPlacementMath.FromIsometric(maxX, minY),
                };

                var mouseRaycastHits = PolygonCollisionUtility.CastPolygonOverlapsUnbounded(_selectionWorldPolygon, null, null);

                return PlaceableGroupExpander.ExpandPlaceableListWithGroups(GetPlaceablesFromRaycastHits(mouseRaycastHits, _settingsViewModel.IsLocked));
            }

            return new List<Placeable>();
        }

        /// <summary>
        /// Maps collider hits to placeables, skipping blocker strips, the mouse text object, the
        /// ignored transform, unknown objects and manually hidden placeables; with
        /// playModePlaceablesOnly only play-mode assets and triggers are kept.
        /// </summary>
        private List<Placeable> GetPlaceablesFromRaycastHits(IEnumerable<RaycastHit2D> mouseRaycastHits, bool playModePlaceablesOnly, bool includePreviews = false, Transform transformToIgnore = null)
        {
            var result = new List<Placeable>();

            if (mouseRaycastHits != null)
            {
                foreach (var raycastHit in mouseRaycastHits)
                {
                    if (!raycastHit.transform.name.Contains("CanvasCameraBlocker") && raycastHit.transform.name != "[MouseText]" && raycastHit.transform != transformToIgnore)
                    {
                        // A hit object is looked up as a placed placeable first and as a preview
                        // second.
                        var placeable = MapCanvasGameObjectManager.GetGameObjectPlaceable(raycastHit.transform) ?? MapCanvasGameObjectManager.GetGameObjectPreview(raycastHit.transform);

                        if (placeable != null && !placeable.ManuallyHidden)
                        {
                            if (!playModePlaceablesOnly || placeable.Template.PlayModeAsset || placeable.TriggerSettings != null)
                            {
                                result.Add(placeable);
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// A lock toggle clears the selection, cancels placement drags, clears hover and gives the
        /// blockers the colour matching the new lock state.
        /// </summary>
        private void PlayModeActiveChanged(object sender, EventArgs e)
        {
            SetSelection(null, true);
            _mapCanvasViewModel.CancelDrag();

            _mouseOverPlaceables = null;
            UpdateHighlighting();

            if (_settingsViewModel.IsLocked) {
                _blockerBottom.GetComponent<SpriteRenderer>().color = ColorHelper.GetCachedColorOrGray("#33373A");
                _blockerLeft.GetComponent<SpriteRenderer>().color = ColorHelper.GetCachedColorOrGray("#33373A");
                _blockerRight.GetComponent<SpriteRenderer>().color = ColorHelper.GetCachedColorOrGray("#33373A");
                _blockerTop.GetComponent<SpriteRenderer>().color = ColorHelper.GetCachedColorOrGray("#33373A");
            }
            else {
                _blockerBottom.GetComponent<SpriteRenderer>().color = ColorHelper.GetCachedColorOrGray("#364351");
                _blockerLeft.GetComponent<SpriteRenderer>().color = ColorHelper.GetCachedColorOrGray("#364351");
                _blockerRight.GetComponent<SpriteRenderer>().color = ColorHelper.GetCachedColorOrGray("#364351");
                _blockerTop.GetComponent<SpriteRenderer>().color = ColorHelper.GetCachedColorOrGray("#364351");
            }
        }

        /// <summary>
        /// Resyncs the selection from the adjust menu without notifying it back, then hides every
        /// placeable of the affected group through the visibility manager.
        /// </summary>
        private void GroupHidden(object sender, ValueEventArgs<PlaceableGroup> e)
        {
            SetSelection(_adjustMenuViewModel.Selection, false);
            UpdateHighlighting();

            _visibilityManager.HidePlaceables(PlaceableGroupExpander.GroupElementIdsToPlaceables(new List<PlaceableGroup>() { e.Value }), true);
        }

        /// <summary>
        /// World polygon of the last isometric selection, drawn by OnGUI as a mesh fill plus GUI
        /// border lines.
        /// </summary>
        List<Vector2> _selectionWorldPolygon;
        GameObject _selectionPolygon;
        /// <summary>
        /// Counts used by UpdateHighlighting to decide whether the costly restore pass can be
        /// skipped for large lists.
        /// </summary>
        private int _lastSelectionCount = 0;
        private int _lastMouseOverCount = 0;

        /// <summary>
        /// Draws the selection rectangle or isometric polygon; the mesh is cleared every call, so
        /// the fill disappears as soon as no rectangle is open.
        /// </summary>
        private void OnGUI()
        {
            // The mesh object is created lazily on first use, on layer 8 and far behind everything
            // at z -9999.
            if (_selectionPolygon == null)
            {
                _selectionPolygon = new GameObject();
                _selectionPolygon.layer = 8;
                _selectionPolygon.name = "SelectionPolygon";

                _selectionPolygon.AddComponent<MeshFilter>();
                _selectionPolygon.AddComponent<MeshRenderer>();

                _selectionPolygon.transform.position = new Vector3(0, 0, -9999);
            }

            var mFilter = _selectionPolygon.GetComponent<MeshFilter>();
            mFilter.mesh.Clear();

            var lineThickness = 1;

            // Only a real rectangle is drawn: both points set and not equal.
            if (_firstSelectionPoint != null && _secondSelectionPoint != null && _firstSelectionPoint != _secondSelectionPoint)
            {
                Color fillColor;
                Color borderColor;

                // Fill and border use one tint for Alt (subtract), one for Ctrl/Command (add) and
                // one otherwise; border alpha is 0.5 and fill alpha 0.05.
                if (ModifierKeyInput.IsAltHeld())
                {
                    fillColor = new Color(0.6f, 0.0f, 0.0f, 0.05f);
                    borderColor = new Color(0.6f, 0.0f, 0.0f, 0.5f);
                }
                else if (ModifierKeyInput.IsCtrlOrCommandHeld())
                {
                    fillColor = new Color(0.0f, 0.5f, 0.15f, 0.05f);
                    borderColor = new Color(0.0f, 0.5f, 0.15f, 0.5f);
                }
                else
                {
                    fillColor = new Color(0.0f, 0.35f, 0.55f, 0.05f);
                    borderColor = new Color(0.0f, 0.35f, 0.55f, 0.5f);
                }

                if (_settingsViewModel.SelectionMode == SelectionType.Normal)
                {
                    // Normal mode is drawn purely as an IMGUI rectangle from the two corners
                    // converted to screen space.
                    var firstPoint = _canvasCamera.WorldToScreenPoint(_firstSelectionPoint.Value);
                    var secondPoint = _canvasCamera.WorldToScreenPoint(_secondSelectionPoint.Value);

                    Rect selectionRect = GuiDrawHelper.ScreenToGuiRect(firstPoint, secondPoint);

                    GuiDrawHelper.DrawRect(selectionRect, fillColor);
                    GuiDrawHelper.DrawBorder(selectionRect, lineThickness, borderColor);
                }
                else if (_selectionWorldPolygon != null)
                {
                    // The isometric shape is filled with a world-space mesh, since a GUI rectangle
                    // cannot show a diamond.
                    var mesh = MeshBuilder.BuildPolygonMesh(_selectionWorldPolygon, "SelectionMesh");

                    SelectionPolygonMaterial.color = fillColor;
                    _selectionPolygon.GetComponent<MeshRenderer>().material = SelectionPolygonMaterial;

                    mFilter.mesh = mesh;

                    for (var i = 0; i < _selectionWorldPolygon.Count; i++)
                    {
                        var start = _canvasCamera.WorldToScreenPoint(_selectionWorldPolygon[i]);
                        var end = _canvasCamera.WorldToScreenPoint(_selectionWorldPolygon[(i + 1) % _selectionWorldPolygon.Count]);

                        // GUI space has its origin at the top left, so screen y is flipped before
                        // drawing the edges.
                        start.y = Screen.height - start.y;
                        end.y = Screen.height - end.y;

                        GuiDrawHelper.DrawLine(start, end, borderColor, lineThickness);
                    }
                }
            }
        }

        /// <summary>
        /// Stops input handling, remembers the caller for UnFreeze and clears hover highlights at
        /// once if the component exists.
        /// </summary>
        public static void Freeze(object sender)
        {
            Frozen = true;
            _freezer = sender;

            if (Instance != null)
            {
                Instance._mouseOverPlaceables = null;
                Instance.UpdateHighlighting();
            }
        }

        private static int _framesToWaitBeforeResuming;

        /// <summary>
        /// Ignored unless called by the same object that froze input; otherwise unfreezes and makes
        /// Update wait three more frames before taking input.
        /// </summary>
        public static void UnFreeze(object sender)
        {
            if (_freezer == sender)
            {
                Frozen = false;
                _framesToWaitBeforeResuming = 3;
                CursorManager.SetCursor(CursorType.Normal);
            }
        }

        /// <summary>
        /// Shows a tooltip for the hovered placeable only when the hover target changed; hidden
        /// placeables, triggers and an Alt hold remove it instead.
        /// </summary>
        private void UpdateToolTip(Placeable singleMouseOverPlaceable, bool mouseOverSelection)
        {
            if (singleMouseOverPlaceable != null && !_visibilityManager.HiddenPlaceables.Contains(singleMouseOverPlaceable) && !ModifierKeyInput.IsAltHeld() && singleMouseOverPlaceable.TriggerSettings == null)
            {
                if (singleMouseOverPlaceable != _lastSingleMouseOverPlaceable)
                {
                    // Hovering a multi-item selection names its group when PlaceableGroup.Get
                    // finds one, or shows the translated item count.
                    if (mouseOverSelection && this._selectedPlaceables.Count > 1)
                    {
                        var group = PlaceableGroup.Get(this._selectedPlaceables);
                        if (group != null) ToolTip.ShowToolTip(group.Name, null, this);
                        else ToolTip.ShowToolTip($"{this._selectedPlaceables.Count} {LanguageCatalog.Translate("Items")}", null, this);
                    }
                    else
                    {
                        var showGroupTooltip = false;

                        // Group names are shown only when the map can be edited; several groups
                        // show a count with the sorted names as the detail text.
                        if (_settingsViewModel.CanEditMap)
                        {
                            var groups = PlaceableGroup.GetAll(singleMouseOverPlaceable);

                            if (groups.Any())
                            {
                                if (groups.Count == 1)
                                {
                                    ToolTip.ShowToolTip(groups[0].Name, null, this);
                                }
                                else
                                {
                                    ToolTip.ShowToolTip($"{groups.Count} {LanguageCatalog.Translate("Groups")}", string.Join("\n", groups.OrderBy(x => x.Name).Select(x => x.Name).ToArray()), this);
                                }

                                showGroupTooltip = true;
                            }
                        }

                        if (!showGroupTooltip)
                        {
                            // Without groups the tooltip shows the name with credits, plus map and
                            // world positions when placeable debug info is enabled.
                            var credits = singleMouseOverPlaceable.Credits != null ? singleMouseOverPlaceable.Credits.ToStringMultiline() : string.Empty;

                            if (_settingsService.ShowPlaceableDebugInfo)
                            {
                                ToolTip.ShowToolTip(singleMouseOverPlaceable.Name, $"{credits}\n{LanguageCatalog.Translate("Map")}: {singleMouseOverPlaceable.Position}\n{LanguageCatalog.Translate("World")}: {MapCanvasGameObjectManager.GetPlaceableGameObject(singleMouseOverPlaceable).transform.position}", this);
                            }
                            else
                            {
                                ToolTip.ShowToolTip(singleMouseOverPlaceable.Name, credits, this);
                            }

                        }

                    }
                }
            }
            else
            {
                ToolTip.RemoveToolTip(this);
            }
        }

        /// <summary>
        /// Re-lays the blockers for the new size; when the map colour changed, highlights are
        /// recomputed before the camera background takes the new colour.
        /// </summary>
        private void MapSettingsChanged(object sender, EventArgs e)
        {
            UpdateBlockers();

            if (_canvasCamera.backgroundColor != _settingsViewModel.MapColor)
            {
                UpdateHighlighting();
                _canvasCamera.backgroundColor = _settingsViewModel.MapColor;
            }
        }
        /// <summary>
        /// Scales and places the four strips around the map area, each extended by 10 units. With
        /// Padding 4, ZoomWidth 30 and MapSizeX 20: widthTotal = 2, widthMod = 30 - 22 = 8, after
        /// the extra 10 they are 12 and 18, and the right strip is centred at 30 - 9 + 10 = 31.
        /// </summary>
        private void UpdateBlockers()
        {
            int additionalScale = 10;

            // widthTotal and heightTotal both start at Padding / 2, so the left strip (scaled by
            // heightTotal) and the top strip (scaled by widthTotal) get the same thickness.
            var widthTotal = _settingsViewModel.Padding / 2;
            var heightTotal = _settingsViewModel.Padding / 2;

            float widthMod = _settingsViewModel.ZoomWidth - (_settingsViewModel.MapSizeX + widthTotal);
            float heightMod = _settingsViewModel.ZoomHeight - (_settingsViewModel.MapSizeY + heightTotal);

            heightTotal += additionalScale;
            heightMod += additionalScale;
            widthTotal += additionalScale;
            widthMod += additionalScale;

            var newScaleLeftBlocker = new Vector3(heightTotal, _blockerLeft.transform.localScale.y, _blockerLeft.transform.localScale.z);
            var newScaleTopBlocker = new Vector3(_blockerTop.transform.localScale.x, widthTotal, _blockerTop.transform.localScale.z);

            var newScaleRightBlocker = new Vector3(widthMod, _blockerRight.transform.localScale.y, _blockerRight.transform.localScale.z);
            var newScaleBottomBlocker = new Vector3(_blockerBottom.transform.localScale.x, heightMod, _blockerBottom.transform.localScale.z);

            _blockerLeft.transform.localScale = newScaleLeftBlocker;
            _blockerLeft.transform.position = new Vector3(heightTotal / 2 - additionalScale, _blockerLeft.transform.position.y, _blockerLeft.transform.position.z);

            _blockerTop.transform.localScale = newScaleTopBlocker;
            _blockerTop.transform.position = new Vector3(_blockerTop.transform.position.x, widthTotal / -2 + additionalScale, _blockerTop.transform.position.z);

            _blockerRight.transform.localScale = newScaleRightBlocker;
            _blockerRight.transform.position = new Vector3(_settingsViewModel.ZoomWidth - (widthMod / 2) + additionalScale, _blockerRight.transform.position.y, _blockerRight.transform.position.z);

            _blockerBottom.transform.localScale = newScaleBottomBlocker;
            _blockerBottom.transform.position = new Vector3(_blockerBottom.transform.position.x, -_settingsViewModel.ZoomHeight + (heightMod / 2) - additionalScale, _blockerBottom.transform.position.z);
        }

        /// <summary>
        /// Entering the Adjust submenu restores the controller's adjust selection; any other
        /// submenu clears it without notifying back.
        /// </summary>
        private void MenuTabChanged(object sender, EventArgs e)
        {
            if (_toolsMenuViewModel.SelectedSubMenu == ToolsSubMenu.Adjust)
            {
                SetSelection(_mapCanvasViewModel.AdjustSelection, true);
            }
            else
            {
                SetSelection(null, false);
            }

            UpdateHighlighting();
        }

        /// <summary>
        /// Replaces the selection list by reference, marks the change for this pass and resets the
        /// drag delay timer; with notifyAdjustTab the controller gets the list and a non-empty
        /// selection switches the tools menu to Adjust.
        /// </summary>
        private void SetSelection(List<Placeable> placeablesToSelect, bool notifyAdjustTab = true)
        {
            _selectionChangedThisFrame = true;
            _selectedPlaceables = placeablesToSelect;

            if (notifyAdjustTab)
            {
                _mapCanvasViewModel.AdjustSelection = placeablesToSelect;
                if(placeablesToSelect?.Count > 0) _toolsMenuViewModel.SelectedSubMenu = ToolsSubMenu.Adjust;
            }

            _milisecondsSinceSelectionChange = 0;
        }

        /// <summary>
        /// Restores stale highlights, then applies hover, selection and removal tints in that
        /// order, so later stages override earlier ones for the same placeable.
        /// </summary>
        private void UpdateHighlighting()
        {
            var selectedPlaceablesCount = this._selectedPlaceables == null ? 0 : this._selectedPlaceables.Count;
            var mouseOverCount = this._mouseOverPlaceables == null ? 0 : this._mouseOverPlaceables.Count;

            // The restore pass runs when either count changed or both are under 100, so with an
            // unchanged selection of 150 it is skipped to avoid scanning large lists every frame.
            if (this._lastSelectionCount != selectedPlaceablesCount || this._lastMouseOverCount != mouseOverCount || selectedPlaceablesCount < 100 && mouseOverCount < 100)
            {
                _lastSelectionCount = selectedPlaceablesCount;
                _lastMouseOverCount = mouseOverCount;

                {
                    // Text highlight objects are destroyed for placeables that are neither
                    // selected nor hovered.
                    foreach (var placeable in _textHighlights.Keys.ToList())
                    {
                        if (_selectedPlaceables == null || !_selectedPlaceables.Contains(placeable))
                        {
                            if (_mouseOverPlaceables == null || !_mouseOverPlaceables.Contains(placeable))
                            {
                                Destroy(_textHighlights[placeable]);
                                _textHighlights.Remove(placeable);
                            }
                        }
                    }

                    foreach (var placeable in _highlightedSpriteRenderers.Keys.ToList())
                    {
                        if (_selectedPlaceables == null || !_selectedPlaceables.Contains(placeable))
                        {
                            // Sprite tints are also restored for hovered placeables while Alt is
                            // held or when they are hidden, keeping the sprite's current alpha.
                            if (_mouseOverPlaceables == null || !_mouseOverPlaceables.Contains(placeable) || ModifierKeyInput.IsAltHeld() || _visibilityManager.HiddenPlaceables.Contains(placeable))
                            {
                                var highlightedSpriteAlpha = _highlightedSpriteRenderers[placeable].color.a;
                                var actualColor = MapCanvasGameObjectManager.GetTintedBackroundColour(placeable);

                                _highlightedSpriteRenderers[placeable].color = new Color(actualColor.r, actualColor.g, actualColor.b, highlightedSpriteAlpha);
                                _highlightedSpriteRenderers.Remove(placeable);
                            }
                        }
                    }
                }
            }
            if (!ModifierKeyInput.IsAltHeld() && _mouseOverPlaceables != null)
            {

                // Hidden placeables never get a hover highlight.
                var mouseOverPlaceables = _mouseOverPlaceables.Except(_visibilityManager.HiddenPlaceables);
                {
                    foreach (var placeable in mouseOverPlaceables)
                    {
                        // In locked mode triggers use the valid colour and only when
                        // AllowHighlight is set; everything else uses the hover colour with the
                        // shadow alpha weight.
                        if (_settingsViewModel.IsLocked && placeable.TriggerSettings != null)
                        {
                            //Only highlight if AllowHighlight
                            if (placeable.TriggerSettings.AllowHighlight)
                            {
                                HighlightPlaceable(placeable, _settingsViewModel.ValidColor, _settingsViewModel.ShadowAlpha);
                            }
                        }
                        else
                        {
                            HighlightPlaceable(placeable, _settingsViewModel.HoverColor, _settingsViewModel.ShadowAlpha);
                        }
                    }
                }
            }
            // Selected placeables use the hover colour with the stronger hover alpha weight,
            // overriding the hover tint.
            if (_selectedPlaceables != null)
            {
                foreach (var selPlaceable in _selectedPlaceables.Except(_visibilityManager.HiddenPlaceables))
                {
                    HighlightPlaceable(selPlaceable, _settingsViewModel.HoverColor, _settingsViewModel.HoverAlpha);
                }
            }

            // With Alt, selected items under the rectangle or cursor are marked in the invalid
            // colour because releasing would remove them.
            if (ModifierKeyInput.IsAltHeld() && _selectedPlaceables != null && _mouseOverPlaceables != null)
            {
                var intersect = _selectedPlaceables.Except(_visibilityManager.HiddenPlaceables).Intersect(_mouseOverPlaceables);
                foreach (var placeable in intersect)
                {
                    HighlightPlaceable(placeable, _settingsViewModel.InvalidColor, _settingsViewModel.GridLineWidth);
                }
            }
            else if (!ModifierKeyInput.IsAltHeld() && !ModifierKeyInput.IsCtrlOrCommandHeld() && _selectedPlaceables != null && _mouseOverPlaceables != null && _secondSelectionPoint != null)
            {
                var removedFromSelection = _selectedPlaceables.Except(_visibilityManager.HiddenPlaceables).Except(_mouseOverPlaceables);
                foreach (var placeable in removedFromSelection)
                {
                    HighlightPlaceable(placeable, _settingsViewModel.InvalidColor, _settingsViewModel.GridLineWidth);
                }
            }
        }

        /// <summary>
        /// Moves an existing text highlight onto its text object, slightly behind it (+0.05 z),
        /// optionally rescaling; does nothing if the text has no highlight or game object.
        /// </summary>
        public static void UpdateTextHighlight(PlaceableText textPlaceable, Vector3? newSize = null)
        {
            var textPlaceableGameObject = MapCanvasGameObjectManager.GetPlaceableGameObject(textPlaceable);

            if (Instance._textHighlights.ContainsKey(textPlaceable) && textPlaceableGameObject != null)
            {
                var textHighlight = Instance._textHighlights[textPlaceable].transform;
                textHighlight.position = textPlaceableGameObject.position + new Vector3(0, 0, 0.05f);
                textHighlight.rotation = textPlaceableGameObject.rotation;

                if (newSize != null)
                {
                    textHighlight.localScale = (Vector3)newSize;
                }
            }
        }

        /// <summary>
        /// Blends the placeable's tinted background colour toward highlightColor by
        /// highlightWeight. Text placeables colour a separate highlight object; others recolour
        /// their own sprite with the template opacity and are recorded for later restoration.
        /// </summary>
        private void HighlightPlaceable(Placeable placeable, string highlightColor, float highlightWeight)
        {
            var gameObject = MapCanvasGameObjectManager.GetPlaceableGameObject(placeable);
            if (gameObject != null)
            {
                var sr = gameObject.GetComponent<SpriteRenderer>();

                if (placeable.Template.Type == PlaceableType.Text)
                {
                    Transform textHighlight;

                    if (!_textHighlights.ContainsKey(placeable))
                    {
                        // The highlight is sized to the text box, placed behind it at +0.075 z in
                        // world axes and turned to the text orientation.
                        textHighlight = Instantiate(TextBoxHighlightPrefab);
                        textHighlight.localScale = new Vector2(((PlaceableText)placeable).Width, ((PlaceableText)placeable).Height);
                        textHighlight.position = VectorAxisFlipper.FlipYZ(placeable.Position) + new Vector3(0, 0, 0.075f);
                        textHighlight.rotation = IsoPlacementMath.GetTextOrientationRotation(((PlaceableText)placeable).Orientation);
                        textHighlight.gameObject.SetActive(true);
                        _textHighlights[placeable] = textHighlight.gameObject;
                    }
                    else
                    {
                        textHighlight = _textHighlights[placeable].transform;
                    }

                    textHighlight.GetComponent<SpriteRenderer>().color = ColorHelper.BlendTowardGrayColorWeighted(MapCanvasGameObjectManager.GetTintedBackroundColour(placeable), highlightColor, highlightWeight);
                }
                else
                {
                    var lerpedColour = ColorHelper.BlendTowardGrayColorWeighted(MapCanvasGameObjectManager.GetTintedBackroundColour(placeable), highlightColor, highlightWeight);
                    sr.color = new Color(lerpedColour.r, lerpedColour.g, lerpedColour.b, placeable.Template.Opacity);
                    _highlightedSpriteRenderers[placeable] = sr;
                }
            }
        }

        /// <summary>
        /// Returns the first placeable from the point hit test, or null when nothing is there.
        /// </summary>
        private Placeable GetPlaceableUnderPoint(Vector3 mouseWorldPosition, bool playModePlaceablesOnly, bool includePreviews = false)
        {
            return GetPlaceablesUnderPoint(mouseWorldPosition, playModePlaceablesOnly, includePreviews).FirstOrDefault();
        }

        private List<Placeable> GetPlaceablesUnderPoint(Vector3 mouseWorldPosition, bool playModePlaceablesOnly, bool includePreviews = false, Transform transformToIgnore = null)
        {
            // A zero direction makes RaycastAll return every collider containing the point.
            var mouseRaycastHits = Physics2D.RaycastAll(mouseWorldPosition, Vector2.zero);
            return GetPlaceablesFromRaycastHits(mouseRaycastHits, playModePlaceablesOnly, includePreviews, transformToIgnore);
        }

        /// <summary>
        /// Runs when preview objects exist. While committing, Alt pushes the new previews below
        /// what they overlap and Shift above, and decorations, joints and rotated text are then put
        /// on top of what they overlap.
        /// </summary>
        private void PreviewsAddedAndGameObjectCreated(object sender, ValueEventArgs<List<Placeable>> e)
        {
            // Holds back pointer updates while previews are being shifted in z.
            _blockLocationUpdates = true;
            var forceDefaultHeightFor = new List<Placeable>();
            var forceTopHeight = false;

            foreach (var placeable in e.Value)
            {
                if (_mapCanvasViewModel.IsCommitting)
                {
                    if (PlaceableShouldRevealWithPlaceableBelow(placeable))
                    {
                        forceDefaultHeightFor.Add(placeable);
                    }
                    else
                    {
                        // A placeable that does not reveal with the one below makes the decoration
                        // pass use joint mode.
                        forceTopHeight = true;
                    }
                }
            }

            if (_mapCanvasViewModel.IsCommitting)
            {
                if (ModifierKeyInput.IsAltHeld())
                {
                    CorrectPreviewLocations(previewDrawingHeight: DrawingHeight.ForceBottom, latestPreviewAddition: e.Value, jointMode: false);
                }
                else if (ModifierKeyInput.IsShiftHeld())
                {
                    CorrectPreviewLocations(previewDrawingHeight: DrawingHeight.ForceTop, latestPreviewAddition: e.Value, jointMode: false);
                }

                // The decoration pass runs when Shift is not held, or when the batch also holds
                // other placeables, with joint mode in that second case.
                if (forceDefaultHeightFor.Any() && (!ModifierKeyInput.IsShiftHeld() || forceTopHeight))
                {
                    CorrectPreviewLocations(previewDrawingHeight: DrawingHeight.ForceTop, latestPreviewAddition: forceDefaultHeightFor, jointMode: forceTopHeight);
                }
            }

            _blockLocationUpdates = false;
        }

        /// <summary>
        /// Decorations, double-sided wall decorations, joints and text with a non-zero orientation
        /// count as revealing with the placeable below.
        /// </summary>
        public static bool PlaceableShouldRevealWithPlaceableBelow(Placeable newPreviewPlaceable)
        {
            return newPreviewPlaceable.Template.Type == PlaceableType.Decoration
                       || newPreviewPlaceable.Template.Type == PlaceableType.WallDecorationBothSides
                       || newPreviewPlaceable.Template.Type == PlaceableType.Joint
                       || newPreviewPlaceable.Template.Type == PlaceableType.Text && ((PlaceableText)newPreviewPlaceable).Orientation != 0;
        }

        /// <summary>
        /// Shifts every listed placeable by one shared z amount so the group clears the frontmost
        /// (onTop) or backmost overlapping placeable by 0.1. Example: own z 1 and frontmost overlap
        /// at z 3 give a shift of 2.1, ending at z 3.1.
        /// </summary>
        public void CorrectPlaceableDrawingHeight(bool onTop, List<Placeable> placeablesToCorrect, bool jointMode = false)
        {
            if (placeablesToCorrect != null)
            {
                // In joint mode several placeables are handled one by one, each with its own
                // shift.
                if (jointMode && placeablesToCorrect.Count() > 1)
                {
                    foreach (var currentPlaceable in placeablesToCorrect)
                    {
                        CorrectPlaceableDrawingHeight(onTop, new List<Placeable> { currentPlaceable }, jointMode);
                    }
                }
                else
                {
                    float? neededZTranslation = null;

                    foreach (var placeable in placeablesToCorrect)
                    {
                        var transformToCorrect = placeable.IsPreview ? MapCanvasGameObjectManager.GetPreviewGameObject(placeable) : MapCanvasGameObjectManager.GetPlaceableGameObject(placeable);
                        // In joint mode only overlaps behind the placeable's own z count as
                        // frontmost, so it lifts just above the nearest placeable behind it.
                        GetFrontmostAndBackmostPlaceablesCollidingWithGameObject(transformToCorrect, out var largestZplaceableCollidingWith, out var smallestZplaceableCollidingWith, jointMode, jointMode ? new float?(placeable.Position.z) : null);

                        if (onTop && largestZplaceableCollidingWith != null)
                        {
                            var currentCorrection = largestZplaceableCollidingWith.Position.z - placeable.Position.z;

                            //Only bring to top if the current one is on top
                            if (neededZTranslation != null && currentCorrection <= neededZTranslation) continue;

                            neededZTranslation = currentCorrection + 0.1f;
                        }
                        else if (!onTop && smallestZplaceableCollidingWith != null)
                        {
                            var currentCorrection = smallestZplaceableCollidingWith.Position.z - placeable.Position.z;

                            //Only send to bottom if the current one is deeper
                            if (neededZTranslation != null && currentCorrection >= neededZTranslation) continue;

                            neededZTranslation = currentCorrection - 0.1f;
                        }
                    }

                    // The same shift is applied to all, keeping their relative order; DeltaZ
                    // accumulates it, and only previews have their transform moved here.
                    foreach (var placeable in placeablesToCorrect)
                    {
                        var transformToCorrect = placeable.IsPreview ? MapCanvasGameObjectManager.GetPreviewGameObject(placeable) : MapCanvasGameObjectManager.GetPlaceableGameObject(placeable);

                        if (neededZTranslation != null)
                        {
                            placeable.Position += new Vector3(0, 0, neededZTranslation.Value);
                            placeable.DeltaZ += neededZTranslation.Value;
                            if (placeable.IsPreview) transformToCorrect.position = VectorAxisFlipper.FlipYZ(placeable.Position);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves the group just above the next overlapping placeable at or above it, by 0.01.
        /// Example: own z 2 and next overlap at z 2.5 give a shift of 0.51.
        /// </summary>
        public void BringPlaceablesForward(List<Placeable> placeablesToCorrect)
        {
            if (placeablesToCorrect != null && placeablesToCorrect.Any())
            {
                float? neededZTranslation = null;

                // Placeables are scanned in ascending z, and each one's overlaps also in ascending
                // z, so the first match is its nearest neighbour at or above it; the shift kept is
                // the one found for the last placeable scanned that has such a neighbour.
                foreach (var placeable in placeablesToCorrect.OrderBy(x => x.Position.z))
                {
                    foreach (var pl in GetCollidingPlaceables(MapCanvasGameObjectManager.GetPlaceableGameObject(placeable), false).OrderBy(x => x.Position.z))
                    {
                        if (pl != placeable && pl.Position.z >= placeable.Position.z)
                        {
                            neededZTranslation = 0.01f + pl.Position.z - placeable.Position.z;
                            break;
                        }
                    }
                }

                if (neededZTranslation != null)
                {
                    foreach (var placeable in placeablesToCorrect)
                    {
                        if (neededZTranslation != null)
                        {
                            placeable.Position += new Vector3(0, 0, neededZTranslation.Value);
                            placeable.DeltaZ += neededZTranslation.Value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of BringPlaceablesForward: moves the group 0.01 below the nearest overlapping
        /// placeable at or below it, with placeables and overlaps scanned in descending z.
        /// </summary>
        public void BringPlaceablesBack(List<Placeable> placeablesToCorrect)
        {
            if (placeablesToCorrect != null && placeablesToCorrect.Any())
            {
                float? neededZTranslation = null;

                foreach (var placeable in placeablesToCorrect.OrderByDescending(x => x.Position.z))
                {
                    foreach (var pl in GetCollidingPlaceables(MapCanvasGameObjectManager.GetPlaceableGameObject(placeable), false).OrderByDescending(x => x.Position.z))
                    {
                        if (pl != placeable && pl.Position.z <= placeable.Position.z)
                        {
                            neededZTranslation = -0.01f + pl.Position.z - placeable.Position.z;
                            break;
                        }
                    }
                }

                if (neededZTranslation != null)
                {
                    foreach (var placeable in placeablesToCorrect)
                    {
                        if (neededZTranslation != null)
                        {
                            placeable.Position += new Vector3(0, 0, neededZTranslation.Value);
                            placeable.DeltaZ += neededZTranslation.Value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Height used by the previous CorrectPreviewLocations call; a change of height reprocesses
        /// all current previews.
        /// </summary>
        private DrawingHeight _lastPreviewDrawingHeight = DrawingHeight.Default;

        /// <summary>
        /// Default refreshes previews if a forced height was in effect and previews exist. A forced
        /// height corrects only the newest previews when it is unchanged or in joint mode, and all
        /// previews otherwise.
        /// </summary>
        private void CorrectPreviewLocations(DrawingHeight previewDrawingHeight, List<Placeable> latestPreviewAddition, bool jointMode)
        {
            if (previewDrawingHeight == DrawingHeight.Default)
            {
                if (_lastPreviewDrawingHeight != DrawingHeight.Default && MapCanvasGameObjectManager.GetPreviewGameObjects().Any())
                {
                    _mapCanvasViewModel.RefreshPreview();
                }
            }
            else
            {
                var tempList = jointMode || previewDrawingHeight == _lastPreviewDrawingHeight ? latestPreviewAddition : MapCanvasGameObjectManager.GetPreviews();
                CorrectPlaceableDrawingHeight(previewDrawingHeight == DrawingHeight.ForceTop, tempList, jointMode);
            }
            _lastPreviewDrawingHeight = previewDrawingHeight;
        }

        /// <summary>
        /// Takes the last entry as the backmost and the first entry below maxZValue as the
        /// frontmost, relying on GetCollidingPlaceables ordering by descending z, which it does
        /// when the transform has a polygon or box collider.
        /// </summary>
        private void GetFrontmostAndBackmostPlaceablesCollidingWithGameObject(Transform transform, out Placeable largestZplaceable, out Placeable smallestZplaceable, bool includePreviews, float? maxZValue)
        {
            largestZplaceable = null;
            smallestZplaceable = null;

            var result = GetCollidingPlaceables(transform, includePreviews);
            smallestZplaceable = result.LastOrDefault();

            for (var i = 0; i < result.Count; i++)
            {
                if (maxZValue != null && result[i].Position.z >= maxZValue) continue;
                largestZplaceable = result[i];
                break;
            }
        }

        /// <summary>
        /// Gathers placeables under the transform's centre plus those overlapping its collider
        /// outline, never the transform itself; needs Instance set.
        /// </summary>
        internal static List<Placeable> GetCollidingPlaceables(Transform transform, bool includePreviews)
        {
            var candidatePlaceables = Instance.GetPlaceablesUnderPoint(transform.position, false, includePreviews, transformToIgnore: transform);
            var polygonCollider2D = transform.GetComponent<PolygonCollider2D>();
            var points = new List<Vector2>();

            if (polygonCollider2D != null)
            {
                // Polygon points are local, so each is converted to world space before the overlap
                // cast.
                foreach (var t in polygonCollider2D.points)
                {
                    points.Add(transform.TransformPoint(t));
                }
            }
            else
            {
                var boxCollider2D = transform.GetComponent<BoxCollider2D>();

                // Without a polygon collider, the box collider's four bounds corners form the
                // outline.
                if (boxCollider2D != null)
                {
                    points.Add(boxCollider2D.bounds.min);
                    points.Add(boxCollider2D.bounds.max);
                    points.Add(new Vector2(boxCollider2D.bounds.min.x, boxCollider2D.bounds.max.y));
                    points.Add(new Vector2(boxCollider2D.bounds.max.x, boxCollider2D.bounds.min.y));
                }
            }

            if (points.Count != 0)
            {
                // Overlap hits not already found at the centre are added, then the list is sorted
                // front to back by descending z.
                candidatePlaceables.AddRange(Instance.GetPlaceablesFromRaycastHits(PolygonCollisionUtility.CastPolygonOverlapsUnbounded(points, null, transform), false, includePreviews, transformToIgnore: transform).Where(x => !candidatePlaceables.Contains(x)));
                candidatePlaceables = candidatePlaceables.OrderByDescending(x => x.Position.z).ToList();
            }

            return candidatePlaceables;
        }

        /// <summary>
        /// Drops the deleted placeables from the highlight maps, destroying their text highlight
        /// objects, and rebuilds the selection and hover lists without them.
        /// </summary>
        private void PlaceablesDeleted(object sender, ValueEventArgs<List<Placeable>> e)
        {
            var deletedPlaceables = e.Value;

            foreach (var p in deletedPlaceables)
            {
                if (_highlightedSpriteRenderers.ContainsKey(p))
                {
                    _highlightedSpriteRenderers.Remove(p);
                }

                if (_textHighlights.ContainsKey(p))
                {
                    Destroy(_textHighlights[p]);
                    _textHighlights.Remove(p);
                }
            }

            if (_selectedPlaceables != null)
            {
                _selectedPlaceables = _selectedPlaceables.Except(deletedPlaceables).ToList();
            }

            if (_mouseOverPlaceables != null)
            {
                _mouseOverPlaceables = _mouseOverPlaceables.Except(deletedPlaceables).ToList();
            }
        }

        /// <summary>
        /// Skips the next pointer position update after previews are removed.
        /// </summary>
        private void PreviewsRemoved(object sender, ValueEventArgs<List<Placeable>> e)
        {
            _blockLocationUpdates = true;
        }

        /// <summary>
        /// Skips the next pointer position update after previews are cleared.
        /// </summary>
        private void PreviewsCleared(object sender, EventArgs e)
        {
            _blockLocationUpdates = true;
        }

        private IEnumerator SkipFrame()
        {
            yield return null;
        }
    }
}
