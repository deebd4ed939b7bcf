using UnityEngine;
using Model.Domain;

namespace Model.Domain
{
    /// <summary>
    /// Adds no members to MapElement; it only gives it its own type.
    /// </summary>
    public class MapItem : MapElement
    {
    }
}
