/*
 * Renders the map canvas to PNG over several frames. When the larger zoom edge times the export
 * scale exceeds the usable texture size, it splits the canvas into a square grid of slices.
 * ExportMapToFile only records the request on the single Instance. LateUpdate then spends one
 * frame choosing the scale and grid size, and on each later frame it renders and saves one slice,
 * row by row, through the IMagickWrapper. After the last grid cell, ImageMagick stitches and crops
 * multi-slice exports, ResetAfterExport unfreezes the canvas and camera, and a failed render
 * doubles MaxExportSizeDivisor so the next attempt uses smaller slices.
 */
using System.Linq;
using UnityEngine;
using View.Views.MapCanvas.MagickWrappers;

namespace View.Views.MapCanvas
{
  public class ImageExportManager : MonoBehaviour
  {
    private string _exportFileNameWithoutExtension;
    private string _exportDirectory;
    /// <summary>
    /// True from the planning frame until reset; HandleImageExport uses it to choose between
    /// planning the export and saving the next slice.
    /// </summary>
    private bool _stagedImageExportInProgress;
    /// <summary>
    /// Number of slices along each edge; the grid holds this value squared, visited x first and
    /// then y.
    /// </summary>
    private int _exportSlicesPerEdge;
    private int _exportSectionX;
    private int _exportSectionY;
    private bool _exportShouldBeScaled;
    private bool _exportShouldBeScaledAutomatically;
    private float? _exportDesiredScale;
    /// <summary>
    /// Set by ExportMapToFile and cleared by ResetAfterExport; LateUpdate does nothing while it is
    /// false.
    /// </summary>
    private bool _exportingImage;
    private float _exportScale;
    private Camera _canvasCamera;
    private MapSettingsController _settingsViewModel;
    private IMagickWrapper _magick;
    private int _exportedRows;
    private int _exportedColumns;
    private bool _magickInstallPromptShownAlready;

    private int _maxTextureSize
    {
      get
      {
        // The largest slice edge in pixels is the smaller of the GPU texture limit and
        // sqrt(graphicsMemorySize in MB × 2^20 × 8) / 16, integer-divided by the divisor. For 4096
        // MB that is sqrt(2^35) ≈ 185363, and / 16 ≈ 11585, so with a 16384 limit and divisor 1
        // the result is 11585, while divisor 2 gives 5792.
        return Mathf.Min(SystemInfo.maxTextureSize, (int) Mathf.Sqrt((float) ((double) SystemInfo.graphicsMemorySize * 1024.0 * 1024.0 * 4.0 * 2.0)) / 16) / this._settingsViewModel.MaxExportSizeDivisor;
      }
    }

    public static ImageExportManager Instance { get; private set; }

    private void Start()
    {
      this._settingsViewModel = AppBootstrap.Session;
      // First throws if no camera is named "CanvasCamera". Instance is assigned only here, so
      // ExportMapToFile must not be called before Start has run.
      this._canvasCamera = Camera.allCameras.First(camera => camera.name == "CanvasCamera");
      this._magick = new CommandLineMagickWrapper();
      ImageExportManager.Instance = this;
    }

    public static void ExportMapToFile(
      string filenameWithoutExtension,
      string fileDirectory,
      bool scaleExport,
      bool autoScale,
      float? fixedScale = null)
    {
      // The camera gets the full viewport, and the scroll view is told to keep it that way for the
      // whole export.
      ImageExportManager.Instance._canvasCamera.rect = new Rect(0.0f, 0.0f, 1f, 1f);
      MapCanvasScrollView.Instance.FreezeCameraRect = true;
      ImageExportManager.Instance._exportShouldBeScaled = scaleExport;
      ImageExportManager.Instance._exportShouldBeScaledAutomatically = autoScale;
      ImageExportManager.Instance._exportDesiredScale = fixedScale;
      ImageExportManager.Instance._exportFileNameWithoutExtension = filenameWithoutExtension;
      ImageExportManager.Instance._exportDirectory = fileDirectory;
      ImageExportManager.Instance._exportingImage = true;
    }

    public void LateUpdate()
    {
      if (!this._exportingImage)
        return;
      try
      {
        // Any exception ends the export through ResetAfterExport, so the canvas and camera are not
        // left frozen.
        this.HandleImageExport();
      }
      catch (System.Exception ex)
      {
        DebugLogger.LogExceptionReport(ex);
        this.ResetAfterExport();
      }
    }

    public void SetExportFileName(string filename)
    {
      this._exportFileNameWithoutExtension = filename;
    }

    private void HandleImageExport()
    {
      if (this._stagedImageExportInProgress)
      {
        this.SaveImageSlice(this._exportSectionX, this._exportSectionY, this._exportScale);
        // Advances like an odometer: x wraps to 0, then y steps. With 2 slices per edge the order
        // is (0,0), (1,0), (0,1), (1,1), and when both wrap back to 0 every cell has been saved.
        this._exportSectionX = (this._exportSectionX + 1) % this._exportSlicesPerEdge;
        if (this._exportSectionX == 0)
          this._exportSectionY = (this._exportSectionY + 1) % this._exportSlicesPerEdge;
        if (this._exportSectionX != 0 || this._exportSectionY != 0)
          return;
        this.FinalizeExport();
        this.ResetAfterExport();
      }
      else
      {
        // Scale starts as the fixed scale or 1, and auto-scaling replaces it with the max texture
        // size over the larger zoom edge. It is forced to 1 when scaling is off or the result
        // would enlarge the image, so it never exceeds 1.
        float scale = this._exportDesiredScale ?? 1f;
        if (this._exportShouldBeScaledAutomatically)
          scale = this._maxTextureSize / Mathf.Max(this._settingsViewModel.ZoomWidth.Value, this._settingsViewModel.ZoomHeight.Value);
        if (!this._exportShouldBeScaled || (double) scale > 1.0)
          scale = 1f;
        // Example: a larger zoom edge of 20000 at scale 1 with a max texture of 11585 gives
        // ceil(1.73) = 2, which is a 2×2 grid.
        this._exportSlicesPerEdge = (int) Mathf.Ceil(Mathf.Max(this._settingsViewModel.ZoomWidth.Value, this._settingsViewModel.ZoomHeight.Value) * scale / this._maxTextureSize);
        this.StartSectionedImageExport(scale);
      }
    }

    private void FinalizeExport()
    {
      // SaveImageSlice has already written a single-slice export as a whole file, so only grids
      // need stitching.
      if (this._exportSlicesPerEdge <= 1)
        return;
      if (this._magick.ValidateInstallation())
      {
        try
        {
          // The crop starts half the scaled padding in from the top-left, minus a 5-pixel margin,
          // and spans the scaled map size plus that margin on both sides.
          int scaledBorderSize = (int) ((int) this._settingsViewModel.Padding * 0.5f * this._exportScale);
          int edgeMargin = 5;
          this._magick.FinalizeAndSaveSlicedImage(this.GetFullExportPath(), scaledBorderSize - edgeMargin, scaledBorderSize - edgeMargin, (int) ((int) this._settingsViewModel.MapSizeX * this._exportScale + 2 * edgeMargin), (int) ((int) this._settingsViewModel.MapSizeY * this._exportScale + 2 * edgeMargin), this._exportedRows, this._exportedColumns);
        }
        catch (System.Exception ex)
        {
          DebugLogger.LogErrorFormattedBlock("Even though ImageMagick installation was validated, FinalizeAndSaveSlicedImage failed.");
          DebugLogger.LogExceptionReport(ex);
        }
      }
      else
      {
        // The install prompt appears at most once per lifetime of this component.
        if (this._magickInstallPromptShownAlready)
          return;
        this._magickInstallPromptShownAlready = true;
        InstallImageMagickPrompt.ShowInstallImageMagickPrompt();
      }
    }

    private void ResetAfterExport()
    {
      this._canvasCamera.orthographicSize = 1000000000f;
      this._exportingImage = false;
      MapCanvasScrollView.Instance.FreezeCameraRect = false;
      this._stagedImageExportInProgress = false;
      CanvasManager.UnFreeze(this);
      // SaveImageSlice reads the file name, so ExportMapToFile or SetExportFileName must set it
      // again before the next export.
      this._exportFileNameWithoutExtension = null;
    }

    private void StartSectionedImageExport(float scale)
    {
      // Clears slices left from an earlier export before this one stores new ones.
      this._magick.Reset();
      CanvasManager.Freeze(this);
      this._exportSectionX = 0;
      this._exportSectionY = 0;
      this._exportScale = scale;
      this._stagedImageExportInProgress = true;
    }

    private void SaveImageSlice(int x, int y, float scale)
    {
      bool skipSlice = false;
      // Each slice covers an equal share of the zoomed area, and the first column and row carry
      // half the padding as a border. Slices that pass the map edge (map size plus half the
      // padding) are trimmed by the excess, or skipped if they start beyond it.
      int width = (int) ((float) this._settingsViewModel.ZoomWidth / this._exportSlicesPerEdge);
      int height = (int) ((float) this._settingsViewModel.ZoomHeight / this._exportSlicesPerEdge);
      int borderSizeX = x == 0 ? (int) this._settingsViewModel.Padding / 2 : 0;
      int borderSizeZ = y == 0 ? (int) this._settingsViewModel.Padding / 2 : 0;
      int overflowX = 0;
      int overflowZ = 0;
      // Example: with MapSizeX 100, Padding 20 and width 60, the limit is 110. Slice x = 1 spans
      // 60 to 120, giving overflowX 10, and x = 2 would start at 120 and be skipped.
      if ((x + 1) * width > (int) this._settingsViewModel.MapSizeX + (int) this._settingsViewModel.Padding / 2)
      {
        if (x * width < (int) this._settingsViewModel.MapSizeX + (int) this._settingsViewModel.Padding / 2)
          overflowX = (x + 1) * width - (int) this._settingsViewModel.MapSizeX - (int) this._settingsViewModel.Padding / 2;
        else
          skipSlice = true;
      }
      if ((y + 1) * height > (int) this._settingsViewModel.MapSizeY + (int) this._settingsViewModel.Padding / 2)
      {
        if (y * height < (int) this._settingsViewModel.MapSizeY + (int) this._settingsViewModel.Padding / 2)
          overflowZ = (y + 1) * height - (int) this._settingsViewModel.MapSizeY - (int) this._settingsViewModel.Padding / 2;
        else
          skipSlice = true;
      }
      if (skipSlice)
        return;
      // Grid slices keep their full area because FinalizeExport crops the stitched image; a file
      // name containing "keep borders" also keeps the padding on a single image.
      if (this._exportSlicesPerEdge > 1 || this._exportFileNameWithoutExtension.ToLowerInvariant().Contains("keep borders"))
      {
        overflowZ = 0;
        borderSizeZ = 0;
        overflowX = 0;
        borderSizeX = 0;
      }
      else if (Application.platform == RuntimePlatform.LinuxPlayer || Application.platform == RuntimePlatform.OSXPlayer)
      {
        // On Linux and macOS players the vertical border and overflow trade places, so the row
        // crop is taken from the opposite edge.
        int swap = borderSizeZ;
        borderSizeZ = overflowZ;
        overflowZ = swap;
      }
      int scaledWidth = (int) ((double) width * (double) scale);
      int scaledHeight = (int) ((double) height * (double) scale);
      int scaledBorderX = (int) ((double) borderSizeX * (double) scale);
      int scaledBorderZ = (int) ((double) borderSizeZ * (double) scale);
      int scaledOverflowX = (int) ((double) overflowX * (double) scale);
      int scaledOverflowZ = (int) ((double) overflowZ * (double) scale);
      // The read rectangle drops the scaled border from the start and the scaled overflow from the
      // end of each axis.
      int readWidth = scaledWidth - scaledBorderX - scaledOverflowX;
      int readHeight = scaledHeight - scaledBorderZ - scaledOverflowZ;
      byte[] imageBytes = null;
      bool renderFailed = false;
      RenderTexture renderTexture = null;
      Texture2D texture2D = null;
      try
      {
        renderTexture = new RenderTexture(scaledWidth, scaledHeight, 24);
        // The scroll view places the camera on grid cell (x, y) before the render.
        MapCanvasScrollView.Instance.PrepareForImageExport(this._exportSlicesPerEdge, x, y);
        this._canvasCamera.targetTexture = renderTexture;
        texture2D = new Texture2D(readWidth, readHeight, TextureFormat.RGB24, false);
        this._canvasCamera.RenderDontRestore();
        RenderTexture.active = renderTexture;
        texture2D.ReadPixels(new Rect(scaledBorderX, scaledBorderZ, readWidth, readHeight), 0, 0, true);
        texture2D.Apply();
        imageBytes = texture2D.EncodeToPNG();
      }
      catch
      {
        renderFailed = true;
      }
      finally
      {
        // The camera goes back to the screen and both textures are released, also after a
        // failed render.
        this._canvasCamera.targetTexture = null;
        RenderTexture.active = null;
        Object.Destroy(renderTexture);
        Object.Destroy(texture2D);
        // Halving the usable slice size means a retry splits the map into more, smaller slices.
        if (renderFailed)
          this._settingsViewModel.MaxExportSizeDivisor = this._settingsViewModel.MaxExportSizeDivisor * 2;
      }
      if (renderFailed)
      {
        this.ResetAfterExport();
      }
      else
      {
        if (this._exportSlicesPerEdge > 1)
          this._magick.StoreSlice(imageBytes, this._exportDirectory, this._exportFileNameWithoutExtension, y, x);
        else
          this._magick.SaveSingleImage(imageBytes, this.GetFullExportPath());
        // Set after each saved slice. Because slices go row by row, the last slice that was not
        // skipped decides the rows and columns passed to the stitcher.
        this._exportedRows = y + 1;
        this._exportedColumns = x + 1;
      }
    }

    private string GetFullExportPath()
    {
      return $"{this._exportDirectory}/{this._exportFileNameWithoutExtension}.png";
    }
  }
}
