/*
 * Defines an item placed on a map, with its position, image, mirroring, tint, scale, notes and
 * sight settings, each raising a change notification only when its value changes. Identity rests
 * on a Guid: equality, hashing and the == operator compare Ids, and every copy gets a new Id. Name
 * and ImagePath form a lower-cased lookup key that finds the shared PlaceableTemplate, whose tint
 * is used when none is set here. CloneList copies a collection while keeping text and character
 * items as their own types.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Model.Enums;
using UnityEngine;

namespace Model.Domain
{
    /// <summary>
    /// These attributes let XmlSerializer write and read the two subclasses when they are held as
    /// Placeable.
    /// </summary>
    [XmlInclude(typeof(PlaceableCharacter))]
    [XmlInclude(typeof(PlaceableText))]
    public class Placeable : NotifyingModel
    {
        private Vector3 _position;
        private Vector2 _snappedPosition;
        private string _imagePath;
        private bool _mirror;
        private string _colourTint;
        public string Name;
        public bool IsBuiltIn;
        public PlaceableCredits Credits;
        public TriggerSettings TriggerSettings;
        private float _deltaZ;
        /// <summary>
        /// New placeables start as previews until IsPreview is set to false.
        /// </summary>
        private bool _isPreview = true;
        private Vector2 _visibilityColliderStackingOffset;
        private float _customScale;
        private string _notes;

        public Vector2 ImageScale { get; set; }

        public float Opacity { get; set; }

        /// <summary>
        /// Builds "name/path" with backslashes turned into forward slashes and everything
        /// lower-cased, so both separator styles give one key; for example "Tree" and
        /// "Art\Tree.png" give "tree/art/tree.png". imagePath must not be null, since Replace is
        /// called on it.
        /// </summary>
        protected static string GetLookupKey(string name, string imagePath)
        {
            return String.Format($"{name}/{imagePath.Replace("\\", "/")}").ToLowerInvariant();
        }

        public string LookupKey
        {
            get { return GetLookupKey(Name, ImagePath); }
        }

        public Guid Id { get; set; }

        public bool BlocksLineOfSight { get; set; }

        public Vector2 VisibilityColliderStackingOffset
        {
            get { return _visibilityColliderStackingOffset; }
            set
            {
                if (value != _visibilityColliderStackingOffset)
                {
                    _visibilityColliderStackingOffset = value;
                    RaisePropertyChanged("VisibilityColliderStackingOffset");
                }
            }
        }

        /// <summary>
        /// Looks the key up in PlaceableTemplate.ExistingMasters on every read and falls back to
        /// PlaceableTemplate.Default when no master is registered under it.
        /// </summary>
        public PlaceableTemplate Template
        {
            get
            {
                return PlaceableTemplate.ExistingMasters.ContainsKey(LookupKey) ? PlaceableTemplate.ExistingMasters[LookupKey] : PlaceableTemplate.Default;
            }
        }

        public string ImagePath
        {
            get { return _imagePath; }
            set
            {
                if (value != _imagePath)
                {
                    _imagePath = value;
                    RaisePropertyChanged("ImagePath");
                }
            }
        }

        public bool Mirror
        {
            get { return _mirror; }
            set
            {
                if (value != _mirror)
                {
                    _mirror = value;
                    RaisePropertyChanged("Mirror");
                }
            }
        }

        public bool IsPreview
        {
            get { return _isPreview; }
            set
            {
                if (value != _isPreview)
                {
                    _isPreview = value;
                    RaisePropertyChanged("IsPreview");
                }            
            }
        }


        /// <summary>
        /// Unity compares vectors approximately, so a change smaller than its tolerance is neither
        /// stored nor notified.
        /// </summary>
        public Vector3 Position
        {
            get { return _position; }
            set
            {
                if (value != _position)
                {
                    _position = value;
                    RaisePropertyChanged("Position");
                }
            }
        }

        public Vector2 SnappedPosition
        {
            get { return _snappedPosition; }
            set
            {
                if (value != _snappedPosition)
                {
                    _snappedPosition = value;
                    RaisePropertyChanged("SnappedPosition");
                }
            }
        }

        public float DeltaZ
        {
            get { return _deltaZ; }
            set
            {
                if (value != _deltaZ)
                {
                    _deltaZ = value;
                    RaisePropertyChanged("DeltaZ");
                }
            }
        }

        public string ColourTint
        {
            // Null means no tint of its own was set, so the template's tint is returned; setting
            // null brings that fallback back.
            get { return _colourTint ?? Template.ColourTint; }
            set
            {
                if (value != _colourTint)
                {
                    _colourTint = value;
                    RaisePropertyChanged("ColourTint");
                }
            }
        }

        public float CustomScale
        {
            get { return _customScale; }
            set
            {
                if (value != _customScale)
                {
                    _customScale = value;
                    RaisePropertyChanged("CustomScale");
                }
            }
        }

        public string Notes
        {
            get { return _notes; }
            set
            {
                if (value != _notes)
                {
                    _notes = value;
                    RaisePropertyChanged("Notes");
                }
            }
        }

        public bool ManuallyHidden { get; set; }

        /// <summary>
        /// Each new instance gets its own Guid, which is what Equals and GetHashCode rely on.
        /// </summary>
        public Placeable()
        {
            Position = new Vector3();
            Id = Guid.NewGuid();
        }

        /// <summary>
        /// Copies the shared settings of another placeable but gives the copy a new Id, so it never
        /// equals its source. ColourTint, IsPreview, ImageScale, Opacity, TriggerSettings and
        /// ManuallyHidden keep their defaults, and Credits refers to the same object as the
        /// source's.
        /// </summary>
        public Placeable(Placeable placeableToImitate)
        {
            Name = placeableToImitate.Name;
            Credits = placeableToImitate.Credits;
            ImagePath = placeableToImitate.ImagePath;
            Position = placeableToImitate.Position;
            DeltaZ = placeableToImitate.DeltaZ;
            Mirror = placeableToImitate.Mirror;
            IsBuiltIn = placeableToImitate.IsBuiltIn;
            BlocksLineOfSight = placeableToImitate.BlocksLineOfSight;
            VisibilityColliderStackingOffset = placeableToImitate.VisibilityColliderStackingOffset;
            CustomScale = placeableToImitate.CustomScale;
            Notes = placeableToImitate.Notes;
            Id = Guid.NewGuid();
        }

        public override string ToString()
        {
            return $"{Position}\n{ImagePath}\n{(IsPreview ? "Preview" : "Not Preview")}\n{(Mirror ? "Mirrored" : "Not Mirrored")}";
        }

        /// <summary>
        /// Two placeables are equal exactly when their Ids match, whatever their other fields hold;
        /// anything that is not a Placeable is unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var result = false;
            var otherPlaceable = obj as Placeable;

            if (otherPlaceable != null)
            {
                result = this.Id == otherPlaceable.Id;
            }
            return result;
        }

        public static bool operator ==(Placeable a, Placeable b)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            // Return true if the fields match:
            return a.Equals(b);
        }

        public static bool operator !=(Placeable a, Placeable b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Hashes only the Id, matching Equals, so a placeable stays findable in a hashed
        /// collection while its other properties change, as long as its Id is not reassigned.
        /// </summary>
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        /// <summary>
        /// Checks each item's runtime type so text and character items go through their own copy
        /// constructors. Anything else, a template included, becomes a plain Placeable. Every clone
        /// gets a new Id.
        /// </summary>
        public static List<Placeable> CloneList(IEnumerable<Placeable> listToClone)
        {
            var newList = new List<Placeable>();

            foreach (var item in listToClone)
            {
                var textToClone = item as PlaceableText;

                var characterToClone = item as PlaceableCharacter;

                if (textToClone != null)
                {
                    newList.Add(new PlaceableText(textToClone));
                }
                else if (characterToClone != null)
                {
                    newList.Add(new PlaceableCharacter(characterToClone));
                }
                else
                {
                    newList.Add(new Placeable(item));
                }
            }
            return newList;
        }
    }
}
