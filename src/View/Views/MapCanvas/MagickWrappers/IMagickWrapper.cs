namespace View.Views.MapCanvas.MagickWrappers
{
    /// <summary>
    /// Image writing for the export: single images, or slices stitched into one image.
    /// </summary>
    public interface IMagickWrapper
    {
        bool ValidateInstallation();
        void StoreSlice(byte[] imageBytes, string exportDirectoryPath, string exportFileNameWithoutExtension, int rowIndex, int columnIndex);
        void FinalizeAndSaveSlicedImage(string filepath, int cropStartX, int cropStartY, int width, int height, int rowCount, int columnCount);
        void SaveSingleImage(byte[] bytes, string filepath);
        void Reset();
    }
}
