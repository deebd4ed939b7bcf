/*
 * Builds an undo/redo entry that covers a non-empty set of Placeable objects and optionally a
 * second set. Both constructors pass through validation before anything is stored. Validation
 * rejects settings-change entries and requires the second set for moves. The sequences are kept as
 * the references passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Model.Enums;
using Model.Domain;

public class PlaceableUndoRedoAction : UndoRedoEntry
{
    #region Properties

    public IEnumerable<Placeable> Targets { get; private set; }
    /// <summary>
    /// Null when the short constructor is used. For Move entries, validation guarantees this is
    /// non-null and non-empty.
    /// </summary>
    public IEnumerable<Placeable> AdditionalTargets { get; private set; }

    #endregion Properties

    #region Constructors

    public PlaceableUndoRedoAction(UndoRedoActionType type, IEnumerable<Placeable> targets, IEnumerable<Placeable> additionalActionPlaceableValues) : base(type)
    {
        // Validation runs before the assignments, so an invalid call throws before any property is
        // set.
        Validate(type, targets, additionalActionPlaceableValues);

        this.Targets = targets;
        this.AdditionalTargets = additionalActionPlaceableValues;
    }

    /// <summary>
    /// Passes null as the additional placeables, so calling this overload with Move always throws
    /// ArgumentNullException.
    /// </summary>
    public PlaceableUndoRedoAction(UndoRedoActionType type, IEnumerable<Placeable> targets) : this(type, targets, null)
    {
    }

    #endregion Constructors

    #region ValidationMethods

    ///<summary>
    ///Validate parameters.
    ///</summary>
    private void Validate(UndoRedoActionType type, IEnumerable<Placeable> targets, IEnumerable<Placeable> additionalActionPlaceableValues)
    {
        if (targets == null)
        {
            throw new ArgumentNullException(nameof(targets));
        }
        if (!targets.Any())
        {
            throw new ArgumentException($"The argument \"{nameof(targets)}\" must contain at least one Placeable");
        }
        if (type == UndoRedoActionType.SettingsChange)
        {
            throw new ArgumentException("The argument \"type\" may not be of value UndoRedoActionType.SettingsChange - " +
                                        "create an UndoRedoSettingsAction instead");
        }
        // Only Move checks the additional placeables. For every other allowed type, that argument
        // may be null or empty.
        if (type == UndoRedoActionType.Move)
        {
            if (additionalActionPlaceableValues == null)
            {
                throw new ArgumentNullException(nameof(additionalActionPlaceableValues), "The argument \"additionalActionPlaceableValues\" cannot be null when \"type\" is UndoRedoActionType.Move");
            }
            if (!additionalActionPlaceableValues.Any())
            {
                throw new ArgumentException("The argument \"additionalActionPlaceableValues\" must contain at least one Placeable when \"type\" is UndoRedoActionType.Move");
            }
        }
    }

    #endregion ValidationMethods
}
