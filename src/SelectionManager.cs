/*
 * Keeps the current list of selected placeables and runs the editing operations on it: grouping,
 * copy, cut and duplicate, mirroring, moving with grid snapping, and deleting. Most of these
 * operations record an action on ViewModelMaster.UndoRedoViewModel. CaptureSelectionCopy or
 * CutSelection fills DragClones, and DuplicateSelection reads them later, so a copy must happen
 * before a duplicate does anything. MoveSelectionRelative fills a per-placeable depth-offset
 * cache, and DeleteGroupsOfSelection clears entries from it. Assigning Selection fires
 * SelectionChanged only when the contents actually differ.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Model.Domain;
using Model.Enums;
using View.Views;

public class SelectionManager : NotifyingModel
{
    #region Active tab
    private bool _IsActive;
    public bool IsActive
    {
        get { return _IsActive; }
        set
        {
            // Only a real change raises the notification, so setting the same value again stays
            // silent.
            if (value != _IsActive)
            {
                _IsActive = value;
                RaisePropertyChanged("Active");
            }
        }
    }
    #endregion

    #region Selection
    /// <summary>
    /// Set only by the Selection setter and true for any non-null list, including an empty one.
    /// </summary>
    public bool hasSelection;
    private List<Placeable> _Selection;
    public event EventHandler<EventArgs> SelectionChanged;

    public List<Placeable> Selection
    {
        get { return _Selection; }
        set
        {
            if (value != _Selection)
            {
                // A different list holding the same placeables in the same order counts as no
                // change, so SelectionChanged does not fire; null to null is already stopped by
                // the reference check above.
                if (_Selection == null || value == null || !_Selection.SequenceEqual(value))
                {
                    _Selection = value;
                    hasSelection = _Selection != null;
                    SelectionChanged?.Invoke(this, new EventArgs());
                }
            }
        }
    }

    public Placeable SoleSelectedPlaceable
    {
        get
        {
            // Yields a placeable only when exactly one is selected; an empty, null or multiple
            // selection gives null.
            if (_Selection == null || _Selection.Count != 1)
            {
                return null;
            }
            return _Selection[0];
        }
    }
    #endregion

    #region Groups
    public event EventHandler<ValueEventArgs<PlaceableGroup>> GroupChanged;

    internal void RaiseGroupChanged(PlaceableGroup group)
    {
        GroupChanged?.Invoke(this, new ValueEventArgs<PlaceableGroup>(group));
    }

    /// <summary>
    /// Returns null and records nothing when the selection is empty; the recorded action is the
    /// inverse (Delete), so undoing removes the new group.
    /// </summary>
    internal PlaceableGroup CreateGroupUndoable(bool forceNew = false)
    {
        PlaceableGroup group = null;
        if (Selection != null && Selection.Any())
        {
            group = new PlaceableGroup();
            group.SetItems(Selection.Select(placeable => placeable.Id).ToList());
            ViewModelMaster.UndoRedoViewModel.RecordAction(new PlaceableGroupAction(UndoRedoActionType.Delete, new List<PlaceableGroup> { group }, null));
        }
        return group;
    }

    internal void DeleteGroupUndoable(PlaceableGroup toBeDeletedGroup = null)
    {
        // With no argument, the group is looked up from the current selection; the recorded Create
        // action is what undo replays to bring it back.
        PlaceableGroup group = toBeDeletedGroup ?? PlaceableGroup.Get(Selection);
        if (group != null)
        {
            group.Delete();
            ViewModelMaster.UndoRedoViewModel.RecordAction(new PlaceableGroupAction(UndoRedoActionType.Create, new List<PlaceableGroup> { group }));
        }
    }
    #endregion

    #region Copy and duplicate
    /// <summary>
    /// Snapshot of the selection taken at copy time, reused as the template for every later
    /// duplicate.
    /// </summary>
    private List<Placeable> DragClones;
    private PlaceableGroup DragSelectionGroup;
    /// <summary>
    /// False until CenterDragClones has shifted the snapshot around the origin; each new capture
    /// resets it.
    /// </summary>
    private bool DragClonesCentered;

    private PlacementController MapCanvas
    {
        get { return ViewModelMaster.MapCanvasViewModel; }
    }

    internal void CaptureSelectionCopy()
    {
        if (Selection != null && Selection.Any())
        {
            DragClones = Placeable.CloneList(Selection);
            DragSelectionGroup = PlaceableGroup.Get(Selection);
            DragClonesCentered = false;
        }
    }

    internal void CutSelection()
    {
        CaptureSelectionCopy();
        // Groups and placeables are removed only after the copy is captured, so the clones still
        // describe what was cut.
        DeleteGroupsOfSelection();
    }

    /// <summary>
    /// Shifts the clones so their average position sits at the origin: clones at (0,0,0) and
    /// (4,2,0) give a centre of (2,1,0) and end at (-2,-1,0) and (2,1,0). The flag is set even when
    /// there are no clones.
    /// </summary>
    private void CenterDragClones()
    {
        if (DragClones != null && DragClones.Any())
        {
            Vector3 center = Vector3.zero;
            foreach (Placeable clone in DragClones)
            {
                center += clone.Position / (float)DragClones.Count;
            }
            foreach (Placeable clone in DragClones)
            {
                clone.Position -= center;
            }
        }
        DragClonesCentered = true;
    }

    internal void DuplicateSelection(Vector3 edgeMove)
    {
        List<Placeable> duplicates = null;
        if (DragClones != null && DragClones.Any())
        {
            if (!DragClonesCentered)
            {
                CenterDragClones();
            }
            // Cloning the centred snapshot again, instead of inserting it directly, keeps
            // DragClones intact for further duplicates.
            duplicates = Placeable.CloneList(DragClones);
            MapCanvas.SetPlaceables(duplicates, true, true);
            Selection = duplicates;
            // The y component is negated before the relative move, and runBySoftware is true, so
            // the move after this one records its own undo entry.
            MoveSelectionRelative(new Vector3(edgeMove.x, -edgeMove.y), true, true);
            if (DragSelectionGroup != null)
            {
                // The selection is non-empty at this point, so a group is always returned here.
                PlaceableGroup potentiallyNewUnnamedGroup = CreateGroupUndoable(true);
                // A source group named other than "Group #n" with a single '#' gives the copy an
                // unused name derived from it.
                if (!DragSelectionGroup.Name.StartsWith("Group #") || DragSelectionGroup.Name.Split('#').Count() != 2)
                {
                    potentiallyNewUnnamedGroup.Name = PlaceableGroup.GetUnusedName(DragSelectionGroup.Name);
                }
                potentiallyNewUnnamedGroup.HideOnPlay = DragSelectionGroup.HideOnPlay;
            }
        }
    }
    #endregion

    #region Mirror
    internal void RotateSelectionMirror()
    {
        bool anythingMirrored = false;
        // Edge-snapped templates and templates that disallow mirroring are left unchanged. A
        // single Rotate action covering the whole selection is recorded, and only if at least one
        // placeable flipped.
        foreach (Placeable p in Selection)
        {
            if (p.Template.SnapType != SnapType.Edge && p.Template.SnapType != SnapType.EdgeOrCorner && p.Template.AllowsMirror)
            {
                p.Mirror = !p.Mirror;
                anythingMirrored = true;
            }
        }
        if (anythingMirrored)
        {
            ViewModelMaster.UndoRedoViewModel.RecordAction(new PlaceableUndoRedoAction(UndoRedoActionType.Rotate, Selection));
        }
    }
    #endregion

    #region Move
    /// <summary>
    /// Per-placeable difference between a stacking or corner placeable's actual depth and its
    /// computed grid depth, captured on its first move and kept until the placeable is deleted.
    /// </summary>
    private Dictionary<Placeable, float> MoveOffsets = new Dictionary<Placeable, float>();
    private bool SkipNextMoveUndo;

    public void MoveSelectionRelative(Vector3 delta, bool isEndOfOneTimeMove, bool runBySoftware = false)
    {
        if (_Selection == null || _Selection.Count == 0)
        {
            return;
        }
        List<Placeable> previousState = Placeable.CloneList(_Selection);
        // The pivot is the first centre- or edge-snapped placeable, else the first that snaps at
        // all, else the first one; only the pivot is snapped.
        Placeable movingPlaceablePivot = _Selection.FirstOrDefault(p => p.Template.SnapType == SnapType.Center || p.Template.SnapType == SnapType.Edge)
            ?? _Selection.FirstOrDefault(p => p.Template.SnapType != SnapType.None)
            ?? _Selection[0];
        Vector3 move0 = movingPlaceablePivot.Position;
        Vector2 posGrid0 = movingPlaceablePivot.SnappedPosition;
        SetPositionWrtZAxis(movingPlaceablePivot, delta, isEndOfOneTimeMove);
        movingPlaceablePivot.Position += new Vector3(0f, 0f, movingPlaceablePivot.DeltaZ);

        // Followers take the pivot's snapped displacement rather than the raw delta, so the
        // selection keeps its shape.
        Vector3 move = movingPlaceablePivot.Position - move0;
        Vector2 posGrid = movingPlaceablePivot.SnappedPosition - posGrid0;
        foreach (Placeable follower in _Selection.Where(other => other != movingPlaceablePivot))
        {
            follower.Position += move;
            follower.SnappedPosition += posGrid;
            if (follower.Template.StackingInfo != null || follower.Template.SnapType == SnapType.Corner)
            {
                follower.VisibilityColliderStackingOffset = IsoPlacementMath.GetStackingOffset(follower.SnappedPosition, follower.Template);
            }
        }
        if (!SkipNextMoveUndo)
        {
            ViewModelMaster.UndoRedoViewModel.RecordAction(new PlaceableUndoRedoAction(UndoRedoActionType.Move, _Selection, previousState));
        }
        // A call with runBySoftware false makes the next call skip its undo entry; a
        // software-driven call lets the next call record.
        SkipNextMoveUndo = !runBySoftware;
    }

    /// <summary>
    /// Applies delta, then snaps the position minus the template's drawing offset. A one-time move
    /// commits the snapped x, y and grid cell; otherwise only the depth changes, leaving x and y
    /// free during a drag.
    /// </summary>
    private void SetPositionWrtZAxis(Placeable p, Vector3 delta, bool isEndOfOneTimeMove)
    {
        float moveOffsetZ = 0f;
        Vector2 snappedPosition, stackingOffset;
        if (p.Template.StackingInfo != null || p.Template.SnapType == SnapType.Corner)
        {
            if (!MoveOffsets.ContainsKey(p))
            {
                MoveOffsets[p] = p.Position.z - IsoPlacementMath.ComputeDrawPosition(p.SnappedPosition.x, p.SnappedPosition.y, p.Template, out snappedPosition, out stackingOffset, p.Mirror, false).z;
            }
            moveOffsetZ = MoveOffsets[p];
        }
        p.Position += delta;

        int mirrorSign = p.Mirror ? -1 : 1;
        // The horizontal offset flips with mirroring: x 10, offset 3 and mirrored gives 10 -
        // (-1)(3) = 13.
        float posX = p.Position.x - mirrorSign * p.Template.DrawingOffset.x;
        float posY = p.Position.y - p.Template.DrawingOffset.y;
        Vector3 drawPosition = IsoPlacementMath.ComputeDrawPosition(posX, posY, p.Template, out snappedPosition, out stackingOffset, p.Mirror, true);
        p.VisibilityColliderStackingOffset = stackingOffset;
        if (p.Template.StackingInfo != null || p.Template.SnapType == SnapType.Corner)
        {
            float stackedDepth = IsoPlacementMath.ComputeDrawPosition(snappedPosition.x, snappedPosition.y, p.Template, out snappedPosition, out stackingOffset, p.Mirror, false).z + moveOffsetZ;
            // Stacking and corner placeables never sink below their grid depth plus the cached
            // offset.
            if (stackedDepth > drawPosition.z)
            {
                drawPosition.z = stackedDepth;
            }
        }
        if (isEndOfOneTimeMove)
        {
            p.Position = drawPosition;
            p.SnappedPosition = snappedPosition;
            return;
        }
        p.Position = new Vector3(p.Position.x, p.Position.y, drawPosition.z);
    }
    #endregion

    #region Delete
    public void DeleteGroupsOfSelection()
    {
        if (Selection != null && Selection.Any())
        {
            // All groups touching the selection are deleted together under one Create action, so a
            // single undo restores them all.
            List<PlaceableGroup> groups = PlaceableGroup.GetAll(Selection);
            if (groups.Any())
            {
                foreach (PlaceableGroup g in groups)
                {
                    g.Delete();
                }
                ViewModelMaster.UndoRedoViewModel.RecordAction(new PlaceableGroupAction(UndoRedoActionType.Create, groups, null));
            }
            foreach (Placeable p in Selection)
            {
                // Dropping cached offsets keeps entries for deleted placeables from lingering in
                // the dictionary.
                if (MoveOffsets.ContainsKey(p))
                {
                    MoveOffsets.Remove(p);
                }
            }
            MapCanvas.DeletePlaceables(Selection, true);
            // Clearing the selection last fires SelectionChanged once the placeables are gone.
            Selection = null;
        }
    }
    #endregion
}
