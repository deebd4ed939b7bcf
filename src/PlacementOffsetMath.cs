using UnityEngine;
using UnityEngine.UI;
using Model.Domain;
/// <summary>
/// Every method here follows one pattern: add the scaled drawing offset to the stored position,
/// then snap each axis with an AngleMath helper. The variants differ only in which helper snaps
/// each axis in each mirror state, so the choice of helpers is what sets them apart.
/// </summary>
internal class PlacementOffsetMath
{
    /// <summary>
    /// The offsets are expected to arrive already scaled and negated, as every wrapper below passes
    /// -DrawingOffset * CustomScale. The mirror flag affects only x; y is computed the same way in
    /// both states.
    /// </summary>
    public static Vector2 ComputeFlippedOffsetPoint(float x, float y, float offsetX, float offsetY, bool mirror) {
        Vector2 result = Vector2.zero;
        // Mirroring subtracts the offset instead of adding it, which reflects the horizontal
        // offset about the stored x. For example, x = 10, DrawingOffset.x = 2 and CustomScale =
        // 1.5 give offsetX = -3, so the value snapped is 7 unmirrored and 13 mirrored. The two
        // branches use different helpers, so a mirrored object need not land at the exact
        // reflection of its unmirrored placement.
        result.x = mirror ? AngleMath.RoundToHalf(x - offsetX) : AngleMath.RoundToHalf(x + offsetX);
        // The offset is added before snapping, so the sum is what gets snapped, not the stored
        // position. A fractional scaled offset therefore still produces a snapped result.
        result.y = AngleMath.RoundToHalf(y + offsetY);
        return result;
    }

    public static Vector2 ComputeFlippedOffsetPointB(float x, float y, float offsetX, float offsetY, bool mirror) {
        Vector2 result = Vector2.zero;
        result.x = mirror ? AngleMath.RoundToHalf(x - offsetX) : AngleMath.RoundToHalf(x + offsetX);
        result.y = AngleMath.RoundToHalf(y + offsetY);
        return result;
    }

    /// <summary>
    /// Each wrapper differs only in which variant it calls. Several wrappers share one variant: V
    /// serves this wrapper, J and O. Editing a variant therefore changes every wrapper that calls
    /// it.
    /// </summary>
    public static Vector3 GetPlaceableWorldPosition(Placeable placeable)
    {
        // The negation here, combined with the sign choice in the variant, means DrawingOffset is
        // subtracted from x when unmirrored and added when mirrored, and is always subtracted from
        // y. CustomScale multiplies only the offset, never the position. A scale of 0 removes the
        // offset, and a negative scale reverses it on both axes.
        Vector2 offsetPoint = ComputeFlippedOffsetPointV(placeable.Position.x, placeable.Position.y, -placeable.Template.DrawingOffset.x * placeable.CustomScale, -placeable.Template.DrawingOffset.y * placeable.CustomScale, placeable.Mirror);
        // Depth is copied from Position.z without snapping; only x and y go through the helpers.
        return new Vector3(offsetPoint.x, offsetPoint.y, placeable.Position.z);
    }

    public static Vector3 GetPlaceableWorldPositionB(Placeable placeable)
    {
        // Variant F is shared by this wrapper and I.
        Vector2 offsetPoint = ComputeFlippedOffsetPointF(placeable.Position.x, placeable.Position.y, -placeable.Template.DrawingOffset.x * placeable.CustomScale, -placeable.Template.DrawingOffset.y * placeable.CustomScale, placeable.Mirror);
        return new Vector3(offsetPoint.x, offsetPoint.y, placeable.Position.z);
    }

    public static Vector2 ComputeFlippedOffsetPointC(float x, float y, float offsetX, float offsetY, bool mirror) {
        Vector2 result = Vector2.zero;
        result.x = mirror ? AngleMath.RoundToHalf(x - offsetX) : AngleMath.RoundToHalf(x + offsetX);
        result.y = AngleMath.RoundToHalf(y + offsetY);
        return result;
    }

    public static Vector3 GetPlaceableWorldPositionC(Placeable placeable)
    {
        // Variant E's unmirrored x uses the same helper as the base variant's, but its mirrored x
        // and its y use different ones.
        Vector2 offsetPoint = ComputeFlippedOffsetPointE(placeable.Position.x, placeable.Position.y, -placeable.Template.DrawingOffset.x * placeable.CustomScale, -placeable.Template.DrawingOffset.y * placeable.CustomScale, placeable.Mirror);
        return new Vector3(offsetPoint.x, offsetPoint.y, placeable.Position.z);
    }

    public static Vector3 GetPlaceableWorldPositionD(Placeable placeable)
    {
        // Variant U is shared by this wrapper and Z.
        Vector2 offsetPoint = ComputeFlippedOffsetPointU(placeable.Position.x, placeable.Position.y, -placeable.Template.DrawingOffset.x * placeable.CustomScale, -placeable.Template.DrawingOffset.y * placeable.CustomScale, placeable.Mirror);
        return new Vector3(offsetPoint.x, offsetPoint.y, placeable.Position.z);
    }

    public static Vector3 GetPlaceableWorldPositionE(Placeable placeable)
    {
        // Variant T snaps unmirrored x and y with the same helper, so in that state both axes
        // follow one rule.
        Vector2 offsetPoint = ComputeFlippedOffsetPointT(placeable.Position.x, placeable.Position.y, -placeable.Template.DrawingOffset.x * placeable.CustomScale, -placeable.Template.DrawingOffset.y * placeable.CustomScale, placeable.Mirror);
        return new Vector3(offsetPoint.x, offsetPoint.y, placeable.Position.z);
    }

    public static Vector2 ComputeFlippedOffsetPointD(float x, float y, float offsetX, float offsetY, bool mirror) {
        Vector2 result = Vector2.zero;
        result.x = mirror ? AngleMath.RoundToHalf(x - offsetX) : AngleMath.RoundToHalf(x + offsetX);
        result.y = AngleMath.RoundToHalf(y + offsetY);
        return result;
    }

    public static Vector2 ComputeFlippedOffsetPointE(float x, float y, float offsetX, float offsetY, bool mirror) {
        Vector2 result = Vector2.zero;
        result.x = mirror ? AngleMath.RoundToHalf(x - offsetX) : AngleMath.RoundToHalf(x + offsetX);
        result.y = AngleMath.RoundToHalf(y + offsetY);
        return result;
    }

    public static Vector2 ComputeFlippedOffsetPointF(float x, float y, float offsetX, float offsetY, bool mirror) {
        Vector2 result = Vector2.zero;
        result.x = mirror ? AngleMath.RoundToHalf(x - offsetX) : AngleMath.RoundToHalf(x + offsetX);
        result.y = AngleMath.RoundToHalf(y + offsetY);
        return result;
    }

    public static Vector2 ComputeFlippedOffsetPointG(float x, float y, float offsetX, float offsetY, bool mirror) {
        Vector2 result = Vector2.zero;
        // Both branches use the same helper, so mirroring changes only which side of x the offset
        // falls on, not how the result is snapped.
        result.x = mirror ? AngleMath.RoundToHalf(x - offsetX) : AngleMath.RoundToHalf(x + offsetX);
        result.y = AngleMath.RoundToHalf(y + offsetY);
        return result;
    }

    public static Vector2 ComputeFlippedOffsetPointH(float x, float y, float offsetX, float offsetY, bool mirror) {
        Vector2 result = Vector2.zero;
        result.x = mirror ? AngleMath.RoundToHalf(x - offsetX) : AngleMath.RoundToHalf(x + offsetX);
        result.y = AngleMath.RoundToHalf(y + offsetY);
        return result;
    }

    public static Vector2 ComputeFlippedOffsetPointI(float x, float y, float offsetX, float offsetY, bool mirror) {
        Vector2 result = Vector2.zero;
        result.x = mirror ? AngleMath.RoundToHalf(x - offsetX) : AngleMath.RoundToHalf(x + offsetX);
        result.y = AngleMath.RoundToHalf(y + offsetY);
        return result;
    }

    public static Vector2 ComputeFlippedOffsetPointJ(float x, float y, float offsetX, float offsetY, bool mirror) {
        Vector2 result = Vector2.zero;
        result.x = mirror ? AngleMath.RoundToHalf(x - offsetX) : AngleMath.RoundToHalf(x + offsetX);
        result.y = AngleMath.RoundToHalf(y + offsetY);
        return result;
    }

    public static Vector3 GetPlaceableWorldPositionF(Placeable placeable)
    {
        // The base variant is shared by this wrapper and K.
        Vector2 offsetPoint = ComputeFlippedOffsetPoint(placeable.Position.x, placeable.Position.y, -placeable.Template.DrawingOffset.x * placeable.CustomScale, -placeable.Template.DrawingOffset.y * placeable.CustomScale, placeable.Mirror);
        return new Vector3(offsetPoint.x, offsetPoint.y, placeable.Position.z);
    }

    public static Vector2 ComputeFlippedOffsetPointK(float x, float y, float offsetX, float offsetY, bool mirror) {
        Vector2 result = Vector2.zero;
        // Every axis and both mirror states use RoundToHalf here, so this variant treats mirrored
        // and unmirrored placements alike apart from the offset's sign.
        result.x = mirror ? AngleMath.RoundToHalf(x - offsetX) : AngleMath.RoundToHalf(x + offsetX);
        result.y = AngleMath.RoundToHalf(y + offsetY);
        return result;
    }

    public static Vector3 GetPlaceableWorldPositionG(Placeable placeable)
    {
        // Variant H is shared by wrappers G, H, S and U, so any change to H moves all four
        // together.
        Vector2 offsetPoint = ComputeFlippedOffsetPointH(placeable.Position.x, placeable.Position.y, -placeable.Template.DrawingOffset.x * placeable.CustomScale, -placeable.Template.DrawingOffset.y * placeable.CustomScale, placeable.Mirror);
        return new Vector3(offsetPoint.x, offsetPoint.y, placeable.Position.z);
    }

    public static Vector3 GetPlaceableWorldPositionH(Placeable placeable)
    {
        Vector2 offsetPoint = ComputeFlippedOffsetPointH(placeable.Position.x, placeable.Position.y, -placeable.Template.DrawingOffset.x * placeable.CustomScale, -placeable.Template.DrawingOffset.y * placeable.CustomScale, placeable.Mirror);
        return new Vector3(offsetPoint.x, offsetPoint.y, placeable.Position.z);
    }

    public static Vector3 GetPlaceableWorldPositionI(Placeable placeable)
    {
        Vector2 offsetPoint = ComputeFlippedOffsetPointF(placeable.Position.x, placeable.Position.y, -placeable.Template.DrawingOffset.x * placeable.CustomScale, -placeable.Template.DrawingOffset.y * placeable.CustomScale, placeable.Mirror);
        return new Vector3(offsetPoint.x, offsetPoint.y, placeable.Position.z);
    }

    public static Vector2 ComputeFlippedOffsetPointL(float x, float y, float offsetX, float offsetY, bool mirror) {
        Vector2 result = Vector2.zero;
        result.x = mirror ? AngleMath.RoundToHalf(x - offsetX) : AngleMath.RoundToHalf(x + offsetX);
        result.y = AngleMath.RoundToHalf(y + offsetY);
        return result;
    }

    public static Vector2 ComputeFlippedOffsetPointM(float x, float y, float offsetX, float offsetY, bool mirror) {
        Vector2 result = Vector2.zero;
        result.x = mirror ? AngleMath.RoundToHalf(x - offsetX) : AngleMath.RoundToHalf(x + offsetX);
        result.y = AngleMath.RoundToHalf(y + offsetY);
        return result;
    }

    public static Vector3 GetPlaceableWorldPositionJ(Placeable placeable)
    {
        Vector2 offsetPoint = ComputeFlippedOffsetPointV(placeable.Position.x, placeable.Position.y, -placeable.Template.DrawingOffset.x * placeable.CustomScale, -placeable.Template.DrawingOffset.y * placeable.CustomScale, placeable.Mirror);
        return new Vector3(offsetPoint.x, offsetPoint.y, placeable.Position.z);
    }

    public static Vector3 GetPlaceableWorldPositionK(Placeable placeable)
    {
        Vector2 offsetPoint = ComputeFlippedOffsetPoint(placeable.Position.x, placeable.Position.y, -placeable.Template.DrawingOffset.x * placeable.CustomScale, -placeable.Template.DrawingOffset.y * placeable.CustomScale, placeable.Mirror);
        return new Vector3(offsetPoint.x, offsetPoint.y, placeable.Position.z);
    }

    public static Vector3 GetPlaceableWorldPositionL(Placeable placeable)
    {
        Vector2 offsetPoint = ComputeFlippedOffsetPointI(placeable.Position.x, placeable.Position.y, -placeable.Template.DrawingOffset.x * placeable.CustomScale, -placeable.Template.DrawingOffset.y * placeable.CustomScale, placeable.Mirror);
        return new Vector3(offsetPoint.x, offsetPoint.y, placeable.Position.z);
    }

    public static Vector2 ComputeFlippedOffsetPointN(float x, float y, float offsetX, float offsetY, bool mirror) {
        Vector2 result = Vector2.zero;
        result.x = mirror ? AngleMath.RoundToHalf(x - offsetX) : AngleMath.RoundToHalf(x + offsetX);
        result.y = AngleMath.RoundToHalf(y + offsetY);
        return result;
    }

    public static Vector3 GetPlaceableWorldPositionM(Placeable placeable)
    {
        // Variant B is shared by this wrapper and P.
        Vector2 offsetPoint = ComputeFlippedOffsetPointB(placeable.Position.x, placeable.Position.y, -placeable.Template.DrawingOffset.x * placeable.CustomScale, -placeable.Template.DrawingOffset.y * placeable.CustomScale, placeable.Mirror);
        return new Vector3(offsetPoint.x, offsetPoint.y, placeable.Position.z);
    }

    public static Vector3 GetPlaceableWorldPositionN(Placeable placeable)
    {
        // Variant Q is the only one here that snaps y with RoundToHalf while snapping x with
        // numbered-step helpers.
        Vector2 offsetPoint = ComputeFlippedOffsetPointQ(placeable.Position.x, placeable.Position.y, -placeable.Template.DrawingOffset.x * placeable.CustomScale, -placeable.Template.DrawingOffset.y * placeable.CustomScale, placeable.Mirror);
        return new Vector3(offsetPoint.x, offsetPoint.y, placeable.Position.z);
    }

    public static Vector3 GetPlaceableWorldPositionO(Placeable placeable)
    {
        Vector2 offsetPoint = ComputeFlippedOffsetPointV(placeable.Position.x, placeable.Position.y, -placeable.Template.DrawingOffset.x * placeable.CustomScale, -placeable.Template.DrawingOffset.y * placeable.CustomScale, placeable.Mirror);
        return new Vector3(offsetPoint.x, offsetPoint.y, placeable.Position.z);
    }

    public static Vector3 GetPlaceableWorldPositionP(Placeable placeable)
    {
        Vector2 offsetPoint = ComputeFlippedOffsetPointB(placeable.Position.x, placeable.Position.y, -placeable.Template.DrawingOffset.x * placeable.CustomScale, -placeable.Template.DrawingOffset.y * placeable.CustomScale, placeable.Mirror);
        return new Vector3(offsetPoint.x, offsetPoint.y, placeable.Position.z);
    }

    public static Vector2 ComputeFlippedOffsetPointO(float x, float y, float offsetX, float offsetY, bool mirror) {
        Vector2 result = Vector2.zero;
        result.x = mirror ? AngleMath.RoundToHalf(x - offsetX) : AngleMath.RoundToHalf(x + offsetX);
        result.y = AngleMath.RoundToHalf(y + offsetY);
        return result;
    }

    public static Vector2 ComputeFlippedOffsetPointP(float x, float y, float offsetX, float offsetY, bool mirror) {
        Vector2 result = Vector2.zero;
        result.x = mirror ? AngleMath.RoundToHalf(x - offsetX) : AngleMath.RoundToHalf(x + offsetX);
        result.y = AngleMath.RoundToHalf(y + offsetY);
        return result;
    }

    public static Vector3 GetPlaceableWorldPositionQ(Placeable placeable)
    {
        // Variant S snaps y with the same helper as variant O's y.
        Vector2 offsetPoint = ComputeFlippedOffsetPointS(placeable.Position.x, placeable.Position.y, -placeable.Template.DrawingOffset.x * placeable.CustomScale, -placeable.Template.DrawingOffset.y * placeable.CustomScale, placeable.Mirror);
        return new Vector3(offsetPoint.x, offsetPoint.y, placeable.Position.z);
    }

    public static Vector2 ComputeFlippedOffsetPointQ(float x, float y, float offsetX, float offsetY, bool mirror) {
        Vector2 result = Vector2.zero;
        result.x = mirror ? AngleMath.RoundToHalf(x - offsetX) : AngleMath.RoundToHalf(x + offsetX);
        result.y = AngleMath.RoundToHalf(y + offsetY);
        return result;
    }

    public static Vector3 GetPlaceableWorldPositionR(Placeable placeable)
    {
        // Variant L uses one helper for unmirrored x and for y, and a different one for mirrored
        // x.
        Vector2 offsetPoint = ComputeFlippedOffsetPointL(placeable.Position.x, placeable.Position.y, -placeable.Template.DrawingOffset.x * placeable.CustomScale, -placeable.Template.DrawingOffset.y * placeable.CustomScale, placeable.Mirror);
        return new Vector3(offsetPoint.x, offsetPoint.y, placeable.Position.z);
    }

    public static Vector2 ComputeFlippedOffsetPointR(float x, float y, float offsetX, float offsetY, bool mirror) {
        Vector2 result = Vector2.zero;
        result.x = mirror ? AngleMath.RoundToHalf(x - offsetX) : AngleMath.RoundToHalf(x + offsetX);
        result.y = AngleMath.RoundToHalf(y + offsetY);
        return result;
    }

    public static Vector3 GetPlaceableWorldPositionS(Placeable placeable)
    {
        Vector2 offsetPoint = ComputeFlippedOffsetPointH(placeable.Position.x, placeable.Position.y, -placeable.Template.DrawingOffset.x * placeable.CustomScale, -placeable.Template.DrawingOffset.y * placeable.CustomScale, placeable.Mirror);
        return new Vector3(offsetPoint.x, offsetPoint.y, placeable.Position.z);
    }

    public static Vector3 GetPlaceableWorldPositionT(Placeable placeable)
    {
        // This wrapper is the only one here whose variant uses RoundToHalf for every axis.
        Vector2 offsetPoint = ComputeFlippedOffsetPointK(placeable.Position.x, placeable.Position.y, -placeable.Template.DrawingOffset.x * placeable.CustomScale, -placeable.Template.DrawingOffset.y * placeable.CustomScale, placeable.Mirror);
        return new Vector3(offsetPoint.x, offsetPoint.y, placeable.Position.z);
    }

    public static Vector3 GetPlaceableWorldPositionU(Placeable placeable)
    {
        Vector2 offsetPoint = ComputeFlippedOffsetPointH(placeable.Position.x, placeable.Position.y, -placeable.Template.DrawingOffset.x * placeable.CustomScale, -placeable.Template.DrawingOffset.y * placeable.CustomScale, placeable.Mirror);
        return new Vector3(offsetPoint.x, offsetPoint.y, placeable.Position.z);
    }

    public static Vector3 GetPlaceableWorldPositionV(Placeable placeable)
    {
        // Variant O uses RoundToHalf only for unmirrored x.
        Vector2 offsetPoint = ComputeFlippedOffsetPointO(placeable.Position.x, placeable.Position.y, -placeable.Template.DrawingOffset.x * placeable.CustomScale, -placeable.Template.DrawingOffset.y * placeable.CustomScale, placeable.Mirror);
        return new Vector3(offsetPoint.x, offsetPoint.y, placeable.Position.z);
    }

    public static Vector2 ComputeFlippedOffsetPointS(float x, float y, float offsetX, float offsetY, bool mirror) {
        Vector2 result = Vector2.zero;
        result.x = mirror ? AngleMath.RoundToHalf(x - offsetX) : AngleMath.RoundToHalf(x + offsetX);
        result.y = AngleMath.RoundToHalf(y + offsetY);
        return result;
    }

    public static Vector3 GetPlaceableWorldPositionW(Placeable placeable)
    {
        // Variant D uses a different helper for each of its three snaps.
        Vector2 offsetPoint = ComputeFlippedOffsetPointD(placeable.Position.x, placeable.Position.y, -placeable.Template.DrawingOffset.x * placeable.CustomScale, -placeable.Template.DrawingOffset.y * placeable.CustomScale, placeable.Mirror);
        return new Vector3(offsetPoint.x, offsetPoint.y, placeable.Position.z);
    }

    public static Vector2 ComputeFlippedOffsetPointT(float x, float y, float offsetX, float offsetY, bool mirror) {
        Vector2 result = Vector2.zero;
        result.x = mirror ? AngleMath.RoundToHalf(x - offsetX) : AngleMath.RoundToHalf(x + offsetX);
        result.y = AngleMath.RoundToHalf(y + offsetY);
        return result;
    }

    public static Vector3 GetPlaceableWorldPositionX(Placeable placeable)
    {
        // Variant M is shared by wrappers X and Y.
        Vector2 offsetPoint = ComputeFlippedOffsetPointM(placeable.Position.x, placeable.Position.y, -placeable.Template.DrawingOffset.x * placeable.CustomScale, -placeable.Template.DrawingOffset.y * placeable.CustomScale, placeable.Mirror);
        return new Vector3(offsetPoint.x, offsetPoint.y, placeable.Position.z);
    }

    public static Vector3 GetPlaceableWorldPositionY(Placeable placeable)
    {
        Vector2 offsetPoint = ComputeFlippedOffsetPointM(placeable.Position.x, placeable.Position.y, -placeable.Template.DrawingOffset.x * placeable.CustomScale, -placeable.Template.DrawingOffset.y * placeable.CustomScale, placeable.Mirror);
        return new Vector3(offsetPoint.x, offsetPoint.y, placeable.Position.z);
    }

    public static Vector3 GetPlaceableWorldPositionZ(Placeable placeable)
    {
        Vector2 offsetPoint = ComputeFlippedOffsetPointU(placeable.Position.x, placeable.Position.y, -placeable.Template.DrawingOffset.x * placeable.CustomScale, -placeable.Template.DrawingOffset.y * placeable.CustomScale, placeable.Mirror);
        return new Vector3(offsetPoint.x, offsetPoint.y, placeable.Position.z);
    }

    public static Vector3 GetPlaceableWorldPositionAA(Placeable placeable)
    {
        // Variant N applies RoundToHalf only to mirrored x, the opposite of O's choice.
        Vector2 offsetPoint = ComputeFlippedOffsetPointN(placeable.Position.x, placeable.Position.y, -placeable.Template.DrawingOffset.x * placeable.CustomScale, -placeable.Template.DrawingOffset.y * placeable.CustomScale, placeable.Mirror);
        return new Vector3(offsetPoint.x, offsetPoint.y, placeable.Position.z);
    }

    public static Vector2 ComputeFlippedOffsetPointU(float x, float y, float offsetX, float offsetY, bool mirror) {
        Vector2 result = Vector2.zero;
        result.x = mirror ? AngleMath.RoundToHalf(x - offsetX) : AngleMath.RoundToHalf(x + offsetX);
        result.y = AngleMath.RoundToHalf(y + offsetY);
        return result;
    }

    public static Vector2 ComputeFlippedOffsetPointV(float x, float y, float offsetX, float offsetY, bool mirror) {
        Vector2 result = Vector2.zero;
        // V snaps mirrored x with the same helper as U and L but differs from both on unmirrored x
        // and on y.
        result.x = mirror ? AngleMath.RoundToHalf(x - offsetX) : AngleMath.RoundToHalf(x + offsetX);
        result.y = AngleMath.RoundToHalf(y + offsetY);
        return result;
    }
}
