using System.Collections.Generic;
using Model.Domain;

public static class MapFactory
{
    /// <summary>
    /// Starts a fresh, unsaved map: the current save is forgotten and the groups dropped. The
    /// caller has already cleared the placeables and applied the new settings.
    /// </summary>
    public static void CreateNewMap()
    {
        AppBootstrap.Loader.ClearCurrentSave();
        PlaceableGroup.InitializeGroups(new List<PlaceableGroup>());
    }
}
