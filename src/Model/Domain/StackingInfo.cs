/*
 * Pairs a placeable name with a relative isometric position. Both values are read-only from
 * outside and set only by the constructor.
 */
using UnityEngine;

namespace Model.Domain
{
    public class StackingInfo
    {
        public string PlaceableName { get; private set; }
        public Vector2 RelativeIsoPosition { get; private set; }

        public StackingInfo(string placeableName, Vector2 relativeIsoPosition)
        {
            PlaceableName = placeableName;
            RelativeIsoPosition = relativeIsoPosition;
        }
    }
}
