/*
 * Static converters that turn model values into what the UI shows: sprites, list item sizes, tint
 * colours, margins, mirror scales, boolean results and strings. Placeable-based methods return a
 * fixed fallback when the placeable is null, so a view can bind to an empty slot without its own
 * null check. Sprite lookups go through FilePathToSpriteConverter's path cache. List item sizes
 * pass the same sprite and the template's ImageScale to SpriteToElementSizeConverter, so the size
 * matches the sprite shown.
 */
using System;
using UnityEngine;
using MarkLight.Views.UI;
using MarkLight;
using View.Views.MapCanvas;

namespace View.Converters
{
    public class Conversion : UIView
    {
        /// <summary>
        /// Fallback sprite for a null placeable, created once when the class is initialised and
        /// then returned to every caller.
        /// </summary>
        private static Sprite _blankSprite = Sprite.Create(null, Rect.zero, Vector2.zero);

        public static Sprite PlaceableToSprite(Model.Domain.Placeable placeable)
        {
            return placeable == null ? _blankSprite : FilePathToSpriteConverter.ToSprite(placeable.ImagePath, placeable.IsBuiltIn);
        }

        /// <summary>
        /// Only IsBuiltIn comes from the placeable; the image path always comes from the "Wall Line
        /// (Broad)" master template, whatever the placeable is.
        /// </summary>
        public static Sprite PlaceableToAltSprite(Model.Domain.Placeable placeable)
        {
            return placeable == null ? _blankSprite : FilePathToSpriteConverter.ToSprite(Model.Domain.PlaceableTemplate.ExistingMasters["Wall Line (Broad)"].ImagePath, placeable.IsBuiltIn);
        }

        public static Vector3 PlaceableToMirroringScale(Model.Domain.Placeable placeable)
        {
            return BoolToMirroringScale(placeable != null && placeable.Mirror);
        }

        public static Vector3 BoolToMirroringScale(bool mirror)
        {
            // A negative x scale flips the element horizontally: mirror true gives (-1, 1, 1),
            // false gives (1, 1, 1).
            return mirror ? new Vector3(-1, 1, 1) : Vector3.one;
        }

        /// <summary>
        /// Mirrors only when both flags are true, so a mirror request is ignored when it isn't
        /// allowed.
        /// </summary>
        public static Vector3 BoolsToMirroringScale(bool mirror, bool allowsMirror)
        {
            return BoolToMirroringScale(mirror && allowsMirror);
        }

        public static bool Or(bool bool1, bool bool2)
        {
            return bool1 || bool2;
        }

        public static bool And(bool bool1, bool bool2)
        {
            return bool1 && bool2;
        }

        public static float BoolToOneOfTwoValues(bool boolValue, float valueWhenTrue, float valueWhenFalse)
        {
            return boolValue ? valueWhenTrue : valueWhenFalse;
        }

        /// <summary>
        /// The == here is on object, so it compares references: two separately boxed equal numbers
        /// count as not equal, while the same instance passed twice counts as equal.
        /// </summary>
        public static float ObjectsAreEqualToOneOfTwoValues(object object1, object object2, float valueWhenEqual, float valueWhenNotEqual)
        {
            return object1 == object2 ? valueWhenEqual : valueWhenNotEqual;
        }

        public static bool ObjectsAreEqual(object object1, object object2)
        {
            return object1 == object2;
        }

        public static ElementSize PlaceableToListItemSpriteHeight(Model.Domain.Placeable placeable, int listItemMaxHeight, int listItemMaxWidth)
        {
            return placeable == null ? new ElementSize(listItemMaxHeight) : SpriteToElementSizeConverter.GetListItemSpriteHeight(PlaceableToSprite(placeable), placeable.Template.ImageScale, listItemMaxHeight, listItemMaxWidth);
        }

        public static ElementSize PlaceableToListItemSpriteWidth(Model.Domain.Placeable placeable, int listItemMaxHeight, int listItemMaxWidth)
        {
            return placeable == null ? new ElementSize(listItemMaxWidth) : SpriteToElementSizeConverter.GetListItemSpriteWidth(PlaceableToSprite(placeable), placeable.Template.ImageScale, listItemMaxHeight, listItemMaxWidth);
        }

        public static Color PlaceableToListItemImageColor(Model.Domain.Placeable placeable)
        {
            return placeable == null ? Color.white : MapCanvasGameObjectManager.GetTintedBackroundColour(placeable);
        }

        public static ElementSize IntToSize(int size)
        {
            return new ElementSize(size);
        }

        public static ElementMargin IndentationsToMargin(int indentations, int minMargin, int pixelsPerIndentation)
        {
            return IndentationsToMarginConverter.GetMargin(indentations, minMargin, pixelsPerIndentation);
        }

        /// <summary>
        /// Uses the current culture's default date and time format.
        /// </summary>
        public static string DateTimeToString(DateTime dateTime)
        {
            return dateTime.ToString();
        }
    }
}
