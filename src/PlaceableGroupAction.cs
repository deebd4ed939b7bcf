/*
 * Records a set of placeable groups for one undo/redo action, with an optional second set, on top
 * of the base entry's action type. Both constructors lead to the three-argument one, which
 * validates the arguments before storing either sequence. The targets must be non-null and
 * non-empty, and the SettingsChange type is rejected. Move additionally requires a non-empty
 * second set.
 */
using System;

    public class PlaceableGroupAction : UndoRedoEntry
    {
        private System.Collections.Generic.IEnumerable<Model.Domain.PlaceableGroup> targets;
        /// <summary>
        /// Null whenever the two-argument constructor is used; only a Move action is guaranteed to
        /// have a non-empty value here.
        /// </summary>
        private System.Collections.Generic.IEnumerable<Model.Domain.PlaceableGroup> additionalTargets;
        public System.Collections.Generic.IEnumerable<Model.Domain.PlaceableGroup> AdditionalTargets
        {
            get
            {
                return this.additionalTargets;
            }
            private set
            {
                this.additionalTargets = value;
            }
        }
        public System.Collections.Generic.IEnumerable<Model.Domain.PlaceableGroup> Targets
        {
            get
            {
                return this.targets;
            }
            private set
            {
                this.targets = value;
            }
        }
        /// <summary>
        /// Passes null as the additional targets, so this overload works for every allowed type
        /// except Move, which throws in validation.
        /// </summary>
        public PlaceableGroupAction(Model.Enums.UndoRedoActionType type, System.Collections.Generic.IEnumerable<Model.Domain.PlaceableGroup> targets) :
                this(type, targets, null)
        {
        }
        public PlaceableGroupAction(Model.Enums.UndoRedoActionType type, System.Collections.Generic.IEnumerable<Model.Domain.PlaceableGroup> targets, System.Collections.Generic.IEnumerable<Model.Domain.PlaceableGroup> additionalTargets) :
                base(type)
        {
            // Checks run before either property is set, so an invalid combination throws and no
            // entry is created.
            this.ValidateArguments(type, targets, additionalTargets);
            this.Targets = targets;
            this.AdditionalTargets = additionalTargets;
        }
        private void ValidateArguments(Model.Enums.UndoRedoActionType type, System.Collections.Generic.IEnumerable<Model.Domain.PlaceableGroup> targets, System.Collections.Generic.IEnumerable<Model.Domain.PlaceableGroup> additionalTargets)
        {
            if ((targets == null))
            {
                throw new System.ArgumentNullException("targets");
            }
            // Any stops at the first element. An empty list throws here, while a one-element list
            // passes.
            if ((System.Linq.Enumerable.Any(targets) == false))
            {
                throw new System.ArgumentException("The argument \"targets\" must contain at least one Group");
            }
            // This check comes after the target checks, so a SettingsChange with null targets
            // reports the null argument instead.
            if ((type == Model.Enums.UndoRedoActionType.SettingsChange))
            {
                throw new System.ArgumentException("The argument \"type\" may not be of value UndoRedoActionType.SettingsChange - create an UndoRedoSettingsAction instead");
            }
            // For types other than Move, the additional targets are not checked and may be null or
            // empty.
            if ((type == Model.Enums.UndoRedoActionType.Move))
            {
                if ((additionalTargets == null))
                {
                    throw new System.ArgumentNullException("The argument \"additionalActionGroupValues\" cannot be null when \"type\" is UndoRedoActionType.Move");
                }
                if ((System.Linq.Enumerable.Any(additionalTargets) == false))
                {
                    throw new System.ArgumentException("The argument \"additionalActionGroupValues\" must contain at least one Placeable when \"type\" is UndoRedoActionType.Move");
                }
            }
        }
    }
