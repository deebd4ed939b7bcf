/*
 * Describes what happens on triggering: hiding the item, allowing highlight, group Guids to hide
 * or reveal, and disabling a built-in toggle. By default, highlighting is allowed and both group
 * lists start empty.
 */
using System;
using System.Collections.Generic;

namespace Model.Domain
{
    public class TriggerSettings
    {
        public bool HideWhenTriggered { get; set; }
        public bool AllowHighlight { get; set; }
        public List<Guid> GroupsToHideWhenTriggered { get; private set; }
        public List<Guid> GroupsToRevealWhenTriggered { get; private set; }
        public bool DisableBuiltinToggle { get; set; }

        public TriggerSettings()
        {
            AllowHighlight = true;
            GroupsToHideWhenTriggered = new List<Guid>();
            GroupsToRevealWhenTriggered = new List<Guid>();
        }
    }
}
