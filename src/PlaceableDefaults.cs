using System.Linq;
using Model.Domain;
using Model.Enums;
using UnityEngine;

/// <summary>
/// Debug markers shown with the ShowPlaceableDebugInfo setting. Saves leave them out by name and
/// by their "Debug" category.
/// </summary>
public static class PlaceableDefaults
{
    public static Placeable CreateSnapPositionDebug() => CreateMarker("[Snap Position]");

    public static Placeable CreateDebugPosition() => CreateMarker("[Debug Position]");

    public static Placeable CreateCornerPositionDebug() => CreateMarker("[Corner Position]");

    /// <summary>
    /// Copies the registered template of that name; the first marker of a name registers a
    /// built-in one with the blank image in the "Debug" category.
    /// </summary>
    private static Placeable CreateMarker(string name)
    {
        PlaceableTemplate template = PlaceableTemplate.ExistingMasters.Values.FirstOrDefault(t => t.Name == name)
            ?? PlaceableTemplate.Create(name, name, "Blank", "Debug", null, null, Vector3.zero, Vector2.zero, Vector2.zero,
                PlacementType.Single, SnapType.Center, null, null, true, PlaceableType.Default, false, Vector2.one,
                Vector2.one, false, false, false, null, null, null, 1f);
        return new Placeable(template);
    }
}
