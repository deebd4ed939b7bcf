using UnityEngine;
using Model.Domain;
/// <summary>
/// Every method here follows one pattern: add the scaled drawing offset to the stored position,
/// then snap each axis with an AngleMath helper.
/// </summary>
internal class PlacementOffsetMath
{
    public static Vector2 ComputeFlippedOffsetPoint(float x, float y, float offsetX, float offsetY, bool mirror) {
        Vector2 result = Vector2.zero;
        // Every axis and both mirror states use RoundToHalf here, so this variant treats mirrored
        // and unmirrored placements alike apart from the offset's sign.
        result.x = mirror ? AngleMath.RoundToHalf(x - offsetX) : AngleMath.RoundToHalf(x + offsetX);
        result.y = AngleMath.RoundToHalf(y + offsetY);
        return result;
    }

    public static Vector3 GetPlaceableWorldPosition(Placeable placeable)
    {
        // This wrapper is the only one here whose variant uses RoundToHalf for every axis.
        Vector2 offsetPoint = ComputeFlippedOffsetPoint(placeable.Position.x, placeable.Position.y, -placeable.Template.DrawingOffset.x * placeable.CustomScale, -placeable.Template.DrawingOffset.y * placeable.CustomScale, placeable.Mirror);
        return new Vector3(offsetPoint.x, offsetPoint.y, placeable.Position.z);
    }
}
