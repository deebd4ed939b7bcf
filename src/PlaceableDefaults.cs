using System.Linq;
using Model.Domain;

/// <summary>
/// Debug markers shown with the ShowPlaceableDebugInfo setting. Saves leave them out by name.
/// </summary>
public static class PlaceableDefaults
{
    public static Placeable CreateSnapPositionDebug() => CreateMarker("[Snap Position]");

    public static Placeable CreateDebugPosition() => CreateMarker("[Debug Position]");

    public static Placeable CreateCornerPositionDebug() => CreateMarker("[Corner Position]");

    /// <summary>
    /// Copies a registered template of that name when the catalogue has one; otherwise the marker
    /// shows the built-in blank image under the Default template.
    /// </summary>
    private static Placeable CreateMarker(string name)
    {
        PlaceableTemplate template = PlaceableTemplate.ExistingMasters.Values.FirstOrDefault(t => t.Name == name);
        return template != null ? new Placeable(template) : new Placeable { Name = name, ImagePath = "Blank" };
    }
}
