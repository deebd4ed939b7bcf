/*
 * Holds the map's size, colour and texture as plain settable values, with no checks.
 */
namespace Model.Domain
{
    public class MapSettingContainer
    {
        public int MapSizeX { get; set; }

        public int MapSizeY { get; set; }

        public string MapColor { get; set; }

        public string MapTexture { get; set; }
    }
}
