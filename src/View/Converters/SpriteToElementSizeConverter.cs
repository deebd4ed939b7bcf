/*
 * Fits a sprite's texture, scaled by imageScale, inside a maxWidth by maxHeight box while keeping
 * its aspect ratio. The height and width methods choose the same branch, so used together they
 * give matching dimensions.
 */
using MarkLight;
using UnityEngine;

namespace View.Converters
{
    public class SpriteToElementSizeConverter
    {
        public static ElementSize GetListItemSpriteHeight(Sprite sprite, Vector2 imageScale, float maxHeight, float maxWidth)
        {
            // A null sprite fills the whole box in this dimension.
            if (sprite == null)
            {
                return new ElementSize(maxHeight);
            }

            var unscaledHeight = (sprite.texture.height * imageScale.y);
            var unscaledWidth = (sprite.texture.width * imageScale.x);

            var heightScaleFactor = unscaledHeight / maxHeight;
            var widthScaleFactor = unscaledWidth / maxWidth;

            ElementSize fittedSpriteHeight;

            // The side that overflows more meets the box edge. For example, a 200x100 texture at
            // scale (1,1) in a 50x50 box gives factors 2 and 4, so the height is 50*2/4 = 25 and
            // the width stays 50.
            if (widthScaleFactor > heightScaleFactor)
            {
                fittedSpriteHeight = new ElementSize(maxHeight * heightScaleFactor / widthScaleFactor);
            }
            else
            {
                fittedSpriteHeight = new ElementSize(maxHeight);
            }

            return fittedSpriteHeight;
        }

        public static ElementSize GetListItemSpriteWidth(Sprite sprite, Vector2 imageScale, float maxHeight, float maxWidth)
        {
            if (sprite == null)
            {
                return new ElementSize(maxWidth);
            }

            var unscaledHeight = (sprite.texture.height * imageScale.y);
            var unscaledWidth = (sprite.texture.width * imageScale.x);

            var heightScaleFactor = unscaledHeight / maxHeight;
            var widthScaleFactor = unscaledWidth / maxWidth;

            ElementSize fittedSpriteWidth;

            if (widthScaleFactor > heightScaleFactor)
            {
                fittedSpriteWidth = new ElementSize(maxWidth);
            }
            else
            {
                fittedSpriteWidth = new ElementSize(maxWidth * widthScaleFactor / heightScaleFactor);
            }

            return fittedSpriteWidth;
        }
    }
}
