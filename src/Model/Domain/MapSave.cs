/*
 * Holds the parts of a saved map, keeping text placeables in their own list apart from the other
 * placeables.
 */
using System;
using Model.Domain;
using System.Collections.Generic;
using System.Linq;

namespace Model.Domain
{
    public class MapSave
    {
        public List<Placeable> Placeables { get; set; }

        public List<PlaceableGroup> Groups { get; set; }

        public List<PlaceableText> TextPlaceables { get; set; }

        public MapSettingContainer MapSettings { get; set; }

        /// <summary>
        /// Leaves every property null.
        /// </summary>
        public MapSave()
        { }

        /// <summary>
        /// A null mapSettings throws here; a null placeables list throws from Where, and groups is
        /// stored as given.
        /// </summary>
        public MapSave(List<Placeable> placeables, List<PlaceableGroup> groups, MapSettingContainer mapSettings)
        {
            if (mapSettings == null)
                throw new ArgumentNullException("mapSettings");

            //Separate placeables and placeable text
            TextPlaceables = placeables.Where(p => p.GetType() == typeof(PlaceableText)).Select(x => (PlaceableText)x).ToList();
            // The exact type comparison keeps any subclass of PlaceableText in Placeables.
            Placeables = placeables.Where(p => p.GetType() != typeof(PlaceableText)).ToList();
            Groups = groups;
            MapSettings = mapSettings;
        }
    }
}
