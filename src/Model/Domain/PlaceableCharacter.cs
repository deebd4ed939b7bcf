/*
 * Extends a placeable with a sight radius and a player-character flag, both notifying only on
 * change. The copy constructor turns any placeable into a character with a new Id.
 */
using UnityEngine;

namespace Model.Domain
{
    public class PlaceableCharacter : Placeable
    {
        private int _sightRadius;
        private bool _playerCharacter;

        public int SightRadius
        {
            get { return _sightRadius; }
            set
            {
                if (value != _sightRadius)
                {
                    _sightRadius = value;
                    RaisePropertyChanged("SightRadius");
                }
            }
        }

        public bool PlayerCharacter
        {
            get { return _playerCharacter; }
            set
            {
                if (value != _playerCharacter)
                {
                    _playerCharacter = value;
                    RaisePropertyChanged("PlayerCharacter");
                }
            }
        }

        public PlaceableCharacter()
        {
            Position = new Vector3();
            Id = System.Guid.NewGuid();
        }

        /// <summary>
        /// A source that is not a character gives no player flag, a zero sight radius and a null
        /// tint, so ColourTint falls back to the template. A character source passes the result of
        /// its ColourTint getter, so a tint it inherits from its template is stored as this copy's
        /// own tint.
        /// </summary>
        public PlaceableCharacter(Placeable placeableToImitate)
        {
            var otherCharacter = placeableToImitate as PlaceableCharacter;

            if (otherCharacter == null)
            {
                PlayerCharacter = false;
                SightRadius = 0;
                ColourTint = null;
            }
            else
            {
                PlayerCharacter = otherCharacter.PlayerCharacter;
                SightRadius = otherCharacter.SightRadius;
                ColourTint = otherCharacter.ColourTint;
            }

            Name = placeableToImitate.Name;
            Credits = placeableToImitate.Credits;
            ImagePath = placeableToImitate.ImagePath;
            Position = placeableToImitate.Position;
            DeltaZ = placeableToImitate.DeltaZ;
            Mirror = placeableToImitate.Mirror;
            IsBuiltIn = placeableToImitate.IsBuiltIn;
            BlocksLineOfSight = placeableToImitate.BlocksLineOfSight;
            CustomScale = placeableToImitate.CustomScale;
            Notes = placeableToImitate.Notes;
            VisibilityColliderStackingOffset = placeableToImitate.VisibilityColliderStackingOffset;
            // A new Id keeps the copy unequal to its source under the Id-based equality.
            Id = System.Guid.NewGuid();
        }
    }
}
