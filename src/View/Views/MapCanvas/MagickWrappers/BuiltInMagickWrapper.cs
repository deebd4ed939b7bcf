/*
 * Implements IMagickWrapper in-process with the Magick.NET library: slices are kept in memory,
 * then tiled, cropped and written in one step. StoreSlice ignores its path and index arguments, so
 * tile position depends only on call order. Reset must run between exports, or old slices join the
 * next montage.
 */
using UnityEngine;
using ImageMagick;

namespace View.Views.MapCanvas.MagickWrappers
{
    public class BuiltInMagickWrapper : IMagickWrapper
    {
        private MagickImageCollection _currentImages = new MagickImageCollection();

        public bool ValidateInstallation()
        {
            return true;
        }

        public void StoreSlice(byte[] imageBytes, string exportDirectoryPath, string exportFileNameWithoutExtension, int rowIndex, int columnIndex)
        {
            _currentImages.Add(new MagickImage(imageBytes));
        }

        public void FinalizeAndSaveSlicedImage(string filepath, int cropStartX, int cropStartY, int width, int height, int rowCount, int columnCount)
        {
            // Montage fills the columnCount by rowCount grid left to right, top to bottom, and the
            // "100%" geometry keeps each tile at its original size.
            IMagickImage<byte> montage = _currentImages.Montage(
                new MontageSettings
                {
                    TileGeometry = new MagickGeometry(string.Format("{0}x{1}", columnCount, rowCount)),
                    Geometry = new MagickGeometry("100%")
                });

            montage.Crop(new MagickGeometry(cropStartX, cropStartY, (uint) width, (uint) height));
            montage.Density = new Density(300, DensityUnit.PixelsPerInch);
            montage.Write(filepath);

            DebugLogger.LogInfoFormattedBlock(string.Format("Just saved stitched map to {0}", filepath));
        }

        public void SaveSingleImage(byte[] bytes, string filepath)
        {
            IMagickImage image = new MagickImage(bytes);
            image.Density = new Density(300, DensityUnit.PixelsPerInch);
            image.Write(filepath);

            DebugLogger.LogInfoFormattedBlock(string.Format("Just saved map to {0}", filepath));
        }

        public void Reset()
        {
            _currentImages.Clear();
        }
    }
}
