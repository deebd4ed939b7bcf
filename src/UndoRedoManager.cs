/*
 * Keeps two stacks of steps, each step a list of entries, with the top of each stack at the end of
 * its list. AddAction merges an entry into the top undo step or pushes a new one, trims the oldest
 * steps and empties the redo stack. Undo and Redo pop a step, apply it, and push the returned
 * inverses onto the opposite stack. Each change raises StateChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Model.Domain;
using Model.Enums;
using View.Views;

/// <summary>
/// Undo and redo history. Entries recorded within 100 ms of the previous one form one step. An
/// entry's ActionType is what undoing it does; applying an entry yields its inverse for the other
/// stack. Applying never records new entries.
/// </summary>
public class UndoRedoManager
{
    private readonly List<List<UndoRedoEntry>> undoSteps = new List<List<UndoRedoEntry>>();
    private readonly List<List<UndoRedoEntry>> redoSteps = new List<List<UndoRedoEntry>>();
    /// <summary>
    /// Timestamp of the latest added entry. MinValue makes the next gap huge, so no merge happens;
    /// without the reset in Undo, an entry recorded just after undoing would merge into the older
    /// step now on top.
    /// </summary>
    private DateTime lastRecorded = DateTime.MinValue;

    public event EventHandler StateChanged;

    public bool CanUndo => undoSteps.Count > 0;

    public bool CanRedo => redoSteps.Count > 0;

    public void RecordAction(UndoRedoEntry entry) => AddAction(entry);

    public void AddCompletedAction(UndoRedoEntry entry) => AddAction(entry);

    public void AddAction(UndoRedoEntry entry)
    {
        // The gap is measured to the previous entry, not to the step's first one, so entries at 0,
        // 80 and 170 ms form one step (gaps of 80 and 90). A timestamp earlier than the previous
        // one gives a negative gap and also merges.
        if (undoSteps.Count > 0 && (entry.Timestamp - lastRecorded).TotalMilliseconds <= 100)
        {
            undoSteps[undoSteps.Count - 1].Add(entry);
        }
        else
        {
            undoSteps.Add(new List<UndoRedoEntry> { entry });
        }
        lastRecorded = entry.Timestamp;
        // Drops the oldest steps first, and only after merging; with UndoHistoryLength 0, even the
        // step just added is removed.
        while (undoSteps.Count > MapSettingsController.UndoHistoryLength)
        {
            undoSteps.RemoveAt(0);
        }
        redoSteps.Clear();
        StateChanged?.Invoke(this, EventArgs.Empty);
    }

    public void Undo()
    {
        if (!CanUndo)
        {
            return;
        }
        List<UndoRedoEntry> step = Pop(undoSteps);
        UndoRedoEntry[] inverse = new UndoRedoEntry[step.Count];
        // Entries are undone last to first, but each inverse keeps its entry's index, so the redo
        // step lists them in recording order and Redo replays them forward.
        for (int i = step.Count - 1; i >= 0; i--)
        {
            inverse[i] = Apply(step[i]);
        }
        redoSteps.Add(inverse.ToList());
        lastRecorded = DateTime.MinValue;
        StateChanged?.Invoke(this, EventArgs.Empty);
    }

    public void Redo()
    {
        if (!CanRedo)
        {
            return;
        }
        List<UndoRedoEntry> step = Pop(redoSteps);
        undoSteps.Add(step.Select(Apply).ToList());
        lastRecorded = DateTime.MinValue;
        StateChanged?.Invoke(this, EventArgs.Empty);
    }

    public void ResetHistory() => ClearAllHistory();

    public void ClearAllHistory()
    {
        undoSteps.Clear();
        redoSteps.Clear();
        lastRecorded = DateTime.MinValue;
        StateChanged?.Invoke(this, EventArgs.Empty);
    }

    private static List<UndoRedoEntry> Pop(List<List<UndoRedoEntry>> steps)
    {
        List<UndoRedoEntry> step = steps[steps.Count - 1];
        steps.RemoveAt(steps.Count - 1);
        return step;
    }

    private static UndoRedoEntry Apply(UndoRedoEntry entry)
    {
        if (entry is MapSettingsChangeAction settings)
        {
            // Applies OldSettings through the session and returns a settings action built from the
            // same two settings objects.
            AppBootstrap.Session.ApplyMapSettings(settings.OldSettings);
            return new MapSettingsChangeAction(settings.OldSettings, settings.NewSettings);
        }
        if (entry is PlaceableGroupAction groupAction)
        {
            List<PlaceableGroup> groups = groupAction.Targets.ToList();
            if (entry.ActionType == UndoRedoActionType.Delete)
            {
                groups.ForEach(g => g.Delete());
                return new PlaceableGroupAction(UndoRedoActionType.Create, groups);
            }
            if (entry.ActionType == UndoRedoActionType.Create)
            {
                groups.ForEach(PlaceableGroup.UnDelete);
                return new PlaceableGroupAction(UndoRedoActionType.Delete, groups);
            }
            // A group entry with any other ActionType does nothing and goes to the other stack
            // unchanged.
            return entry;
        }
        // Every other entry must be a PlaceableUndoRedoAction; any other type throws
        // InvalidCastException here.
        PlaceableUndoRedoAction action = (PlaceableUndoRedoAction)entry;
        List<Placeable> targets = action.Targets.ToList();
        PlacementController canvas = ViewModelMaster.MapCanvasViewModel;
        switch (entry.ActionType)
        {
            case UndoRedoActionType.Create:
                canvas.AddPlaceables(targets, false, true);
                return new PlaceableUndoRedoAction(UndoRedoActionType.Delete, targets);
            case UndoRedoActionType.Delete:
                canvas.DeletePlaceables(targets, false);
                return new PlaceableUndoRedoAction(UndoRedoActionType.Create, targets);
            case UndoRedoActionType.Move:
                // Clones taken before moving become the inverse's AdditionalTargets, while its
                // Targets remain the same live placeables.
                List<Placeable> current = Placeable.CloneList(targets);
                List<Placeable> previous = action.AdditionalTargets.ToList();
                // Pairs by index up to the shorter list, so extra targets are not moved. For
                // example, Position (2,3,0) with previous (5,3,0) gives delta (3,0,0), and
                // SnappedPosition gains (3,0).
                for (int i = 0; i < targets.Count && i < previous.Count; i++)
                {
                    Placeable p = targets[i];
                    // The snapped cell keeps its offset from the drawn position, so it shifts alike.
                    UnityEngine.Vector3 delta = previous[i].Position - p.Position;
                    p.SnappedPosition += new UnityEngine.Vector2(delta.x, delta.y);
                    p.DeltaZ = previous[i].DeltaZ;
                    p.Position = previous[i].Position;
                }
                return new PlaceableUndoRedoAction(UndoRedoActionType.Move, targets, current);
            case UndoRedoActionType.Rotate:
                // Toggles Mirror on placeables that allow mirroring and are not edge or
                // edge-or-corner snapped. Toggling again reverses it, so the entry is its own
                // inverse.
                foreach (Placeable p in targets.Where(p => p.Template.SnapType != SnapType.Edge && p.Template.SnapType != SnapType.EdgeOrCorner && p.Template.AllowsMirror))
                {
                    p.Mirror = !p.Mirror;
                }
                return entry;
            default:
                return entry;
        }
    }
}
