/*
 * Keeps one static list of named groups of placeable Ids for the whole process; each instance
 * joins it when constructed and leaves it through Delete. Names stay unique: the setter ignores
 * null and taken names, and GetUnusedName numbers new ones. SetItems stores a hash of the Ids that
 * ignores their order, so Get can find the group that matches a selection exactly.
 * GetIntelligently cycles through the groups holding one placeable and caches its candidates in
 * static fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Model.Domain
{
    public class PlaceableGroup : NotifyingModel
    {
        private string _name;
        private List<Guid> _items;
        /// <summary>
        /// These hold the candidates and click count for the placeable last passed to
        /// GetIntelligently. They are public, and GetIntelligently only ever resets the count,
        /// never raises it.
        /// </summary>
        public static Placeable LastGetPlaceable;
        public static List<PlaceableGroup> LastGetCandidates;
        public static int LastGetPlaceableClicks;

        private static readonly List<PlaceableGroup> AllGroups = new List<PlaceableGroup>();

        public int ItemsHash { get; set; }

        public Guid Id { get; set; }

        /// <summary>
        /// A null or already used name is dropped silently and the old name stays; a name from
        /// GetUnusedName is always accepted.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                if (value == null)
                {
                    return;
                }

                if (!AllGroups.Where(existingGroup => existingGroup.Name == value).Any())
                {
                    _name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        public bool HideOnPlay { get; set; }
        public bool Hidden { get; set; }

        public List<Guid> Items
        {
            get { return _items; }
            set { _items = value; }
        }

        /// <summary>
        /// The name is chosen before the group joins AllGroups, so the check cannot clash with the
        /// group itself; the first group gets "Group #1".
        /// </summary>
        public PlaceableGroup()
        {
            Id = Guid.NewGuid();
            Name = GetUnusedName("Group #1");
            AllGroups.Add(this);
        }

        // Static members used to access all groups
        public static List<PlaceableGroup> GetAll()
        {
            return AllGroups.ToList();
        }

        public static List<PlaceableGroup> GetAll(IEnumerable<Guid> groupIds)
        {
            return AllGroups.Where(g => groupIds.Contains(g.Id)).ToList();
        }

        public static List<PlaceableGroup> GetAll(Placeable placeable)
        {
            var results = AllGroups.Where(group => group.Items.Contains(placeable.Id)).OrderByDescending(group => group.Items.Count);
            return results.ToList();
        }

        public static List<PlaceableGroup> GetAll(IEnumerable<Placeable> placeableList)
        {
            var placeableIds = placeableList.Select(x => x.Id);
            var results = AllGroups.Where(group => @group.Items.Intersect(placeableIds).Any()).OrderByDescending(group => group.Items.Count);
            return results.ToList();
        }

        /// <summary>
        /// A different placeable rebuilds the candidates, largest group first, and resets the
        /// count. The count modulo the number of candidates picks one: with three candidates a
        /// count of 4 picks index 1. Returns null when the placeable is in no group.
        /// </summary>
        public static PlaceableGroup GetIntelligently(Placeable placeable)
        {
            if (placeable != LastGetPlaceable)
            {
                LastGetPlaceable = placeable;
                LastGetPlaceableClicks = 0;
                LastGetCandidates = AllGroups.Where(group => group.Items.Contains(placeable.Id)).OrderByDescending(group => group.Items.Count).ToList();
            }
            if (LastGetCandidates.Any())
            {
                var indexPicked = LastGetPlaceableClicks % LastGetCandidates.Count();
                return LastGetCandidates[indexPicked];
            }
            return null;
        }

        /// <summary>
        ///     Finds the group whose items hash matches the ordered ids of the given placeables.
        /// </summary>
        public static PlaceableGroup Get(List<Placeable> selectedPlaceables)
        {
            if (selectedPlaceables == null)
            {
                return null;
            }

            // Sorting the Id strings makes the hash independent of selection order; it matches
            // ItemsHash only when SetItems was given the same Ids.
            var ids = selectedPlaceables
                .Select(x => x.Id.ToString())
                .OrderBy(idString => idString)
                .ToArray();
            var hash = string.Join("", ids)
                .GetHashCode();
            return AllGroups.Where(group => group.ItemsHash == hash).FirstOrDefault();
        }

        /// <summary>
        ///     Replaces all known groups with the given ones.
        /// </summary>
        public static void InitializeGroups(List<PlaceableGroup> groups)
        {
            // Groups built with the parameterless constructor have already added themselves, so
            // clearing first keeps each listed once when those same instances are passed in.
            AllGroups.Clear();

            AllGroups.AddRange(groups);
        }

        public static event EventHandler<EventArgs> GroupsUpdated;

        internal static void UnDelete(PlaceableGroup group)
        {
            AllGroups.Add(group);
            GroupsUpdated?.Invoke(group, new EventArgs());
        }

        /// <summary>
        /// Computes the hash exactly as Get does; assigning Items directly leaves ItemsHash
        /// unchanged.
        /// </summary>
        public void SetItems(List<Guid> list)
        {
            var ids = list
                .Select(x => x.ToString())
                .OrderBy(idString => idString)
                .ToArray();
            var hash = string.Join("", ids)
                .GetHashCode();
            _items = list;
            ItemsHash = hash;
        }

        /// <summary>
        /// Removing the group from the cached candidates resets the click count, so the next pick
        /// starts again from the largest remaining group.
        /// </summary>
        public void Delete()
        {
            AllGroups.Remove(this);
            GroupsUpdated?.Invoke(this, new EventArgs());
            if (LastGetCandidates != null && LastGetCandidates.Contains(this))
            {
                LastGetCandidates.Remove(this);
                LastGetPlaceableClicks = 0;
            }
        }

        /// <summary>
        /// Returns every listed group whose Ids all lie within the given group's Ids, including the
        /// group itself and any empty group.
        /// </summary>
        internal static List<PlaceableGroup> GetSubGroups(PlaceableGroup group)
        {
            var results = AllGroups.Where(g => !g.Items.Except(group.Items).Any());
            return results.ToList();
        }

        /// <summary>
        /// Example: if "Group #1" is taken, the trailing " #1" is stripped and "Group #2", "Group
        /// #3" and so on are tried until one is free; a base name not yet in use is returned
        /// unchanged.
        /// </summary>
        internal static string GetUnusedName(string nameBase)
        {
            string foundGroupName = null;
            var suffixNumber = 2;
            if (AllGroups.Where(existingGroup => existingGroup.Name == nameBase).Any())
            {
                while (foundGroupName == null)
                {
                    // Remove a trailing number from the name before appending a new one
                    int redundantTestNumber;
                    if (nameBase.Contains(" #") && int.TryParse(nameBase.Substring(nameBase.IndexOf(" #") + 2), out redundantTestNumber))
                    {
                        nameBase = nameBase.Substring(0, nameBase.IndexOf(" #"));
                    }
                    foundGroupName = nameBase + " #" + suffixNumber;
                    if (AllGroups.Where(existingGroup => existingGroup.Name == foundGroupName).Any())
                    {
                        foundGroupName = null;
                    }
                    suffixNumber++;
                }
            }
            else
            {
                foundGroupName = nameBase;
            }
            return foundGroupName;
        }
    }
}
