using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace View.Converters
{
    /// <summary>
    /// Sprites are cached by path for the lifetime of the process and never evicted.
    /// </summary>
    public class FilePathToSpriteConverter
    {
        private static Dictionary<string, Sprite> existingSprites = new Dictionary<string, Sprite>();

        public static Sprite ToSprite(string filePath, bool isBuiltIn = false)
        {
            // A null path falls back to the built-in "Blank" resource.
            if (filePath == null)
            {
                filePath = "Blank";
                isBuiltIn = true;
            }

            if (!existingSprites.ContainsKey(filePath))
            {
                return CreateAndCacheSprite(filePath, isBuiltIn);
            }

            return existingSprites[filePath];
        }

        private static Sprite CreateAndCacheSprite(string filePath, bool isBuiltIn)
        {
            try
            {
                Texture2D texture;

                if (isBuiltIn)
                {
                    // Resource names are looked up in lowercase, so built-in asset names must be
                    // lowercase.
                    texture = Resources.Load<Texture2D>(filePath.ToLowerInvariant());
                }
                else
                {
                    // This 2x2 placeholder is resized by LoadImage. If the file is missing, the
                    // placeholder itself becomes the sprite.
                    texture = new Texture2D(2, 2);

                    string initialFilePath = filePath;

                    if (!File.Exists(filePath))
                    {
                        // since Unix is usually case sensitive, try a corrected path
                        filePath = TryToCorrectFilePath(filePath);
                    }

                    if (File.Exists(filePath))
                    {
                        var fileData = File.ReadAllBytes(filePath);
                        // Added mipMapBias and filterMode = Trilinear to address blurry image thumbnails
                        texture.mipMapBias = -0.25f;
                        texture.filterMode = FilterMode.Trilinear;
                        texture.LoadImage(fileData); //..this will auto-resize the texture dimensions.
                    }
                    else
                    {
                        DebugLogger.LogWarningFormattedBlock(string.Format("FilePathToSpriteConverter.CreateAndCacheSprite couldn't find image at the path: {0}", initialFilePath));
                    }
                }

                Sprite sprite;

                // Arbitrary limit to make sure we don't make a >4K texture? We should probably be smarter about this.
                if (texture.width > 4096 || texture.height > 4096)
                {
                    sprite = ToSprite("TooLarge", isBuiltIn: true);
                }
                else if (texture.width > SystemInfo.maxTextureSize || texture.height > SystemInfo.maxTextureSize)
                {
                    // From https://docs.unity3d.com/ScriptReference/SystemInfo-maxTextureSize.html:
                    // "If the texture size is larger than this value, the texture is broken and becomes a pink background."

                    sprite = ToSprite("TooLargeForYou", isBuiltIn: true);
                }
                else
                {
                    // Pivot at the centre, one pixel per world unit.
                    sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 1.0f);
                }
                
                //.. store the image name for later, so we can track which images we use in the logs
                sprite.name = filePath;

                // Stored under the corrected path when a correction was applied.
                existingSprites[filePath] = sprite;

                return sprite;
            }
            catch
            {
                // Any failure, including a missing built-in resource (null texture), becomes an
                // IOException naming the path. The inner exception is not kept.
                throw new IOException(string.Format("The file {0} could not be loaded.", filePath));
            }
        }

        /// <summary>
        /// Expects filePath to start with CurrentWorkingPath and lowercases only the rest, e.g.
        /// "/Maps/" + "Tiles/Tree.png" gives "/Maps/tiles/tree.png". A shorter path throws, which
        /// the caller rethrows as IOException.
        /// </summary>
        private static string TryToCorrectFilePath(string filePath)
        {
            // we know that the path began with basePath
            // here we attempt some path correction
            var basePath = StoragePaths.CurrentWorkingPath;
            var fixedFilePath = filePath.Substring(basePath.Length).ToLowerInvariant();

            return string.Format("{0}{1}", basePath, fixedFilePath);
        }
    }
}
