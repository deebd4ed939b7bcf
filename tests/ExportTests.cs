/*
 * Exercises map image export end to end. Most tests build a 900 x 600 map in WithMap, drive the
 * export dialog through Export as a user would, and measure the written files with ImageMagick's
 * identify. WithMap records the session's export settings, PATH, map, camera and config file
 * before the test and restores them in a finally block. Stitching is checked both through the
 * dialog and by calling CommandLineMagickWrapper directly. The tests without `magick` on PATH
 * check the fallbacks and the one-time install prompt.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Model.Domain;
using UnityEngine;
using View.Views;
using View.Views.MapCanvas;
using View.Views.MapCanvas.MagickWrappers;
using Xunit;
using static Tests.TestApp;

namespace Tests
{
    /// <summary>
    /// Exporting the map as an image through ExportImage and ImageExportManager as the main scene
    /// has them. Images go to an export folder in the test folder (the CustomExportPath setting);
    /// `magick` is the stand-in in stubs/, on PATH as the start command puts it.
    /// </summary>
    public class ExportTests
    {
        /// <summary>
        /// Each of these three properties looks up the first matching behaviour every time it is
        /// read, so it follows whatever instance the running scene holds.
        /// </summary>
        static MapSettingsController Session => AppBootstrap.Session;
        static ExportImage Dialog => EngineLoop.Behaviours.OfType<ExportImage>().First();
        static InstallImageMagickPrompt Prompt => EngineLoop.Behaviours.OfType<InstallImageMagickPrompt>().First();
        /// <summary>
        /// This is four levels up from the test binaries' folder. WithMap and the stitching test
        /// put it first on PATH so their `magick` calls resolve there.
        /// </summary>
        static readonly string Stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs"));
        static readonly string Folder = Path.Combine(TestApp.Folder, "map images");

        public ExportTests()
        {
            TestApp.Start();
        }

        /// <summary>
        /// The setters are non-public, so the setter is fetched with nonPublic set to true and
        /// invoked on the live session.
        /// </summary>
        static void SetInternal(string property, object value) =>
            typeof(MapSettingsController).GetProperty(property).GetSetMethod(true).Invoke(Session, new[] { value });

        // A 900 x 600 map, the export folder set and `magick` on PATH or not; everything put back
        // afterwards.
        static void WithMap(bool magick, int sizeDivisor, Action test)
        {
            // Everything a test can change is recorded before the try: the config text, export
            // path, size divisor, map settings, PATH and the canvas camera.
            var config = Path.Combine(TestApp.Folder, "dungeonbuilder.cfg");
            var savedConfig = File.ReadAllText(config);
            var exportPath = Session.ExportPath;
            var divisor = Session.MaxExportSizeDivisor;
            var map = Session.BuildMapSettings();
            var path = Environment.GetEnvironmentVariable("PATH");
            var freeze = new CanvasFreeze();
            // The export and the small map move and zoom the canvas camera: it is put back too.
            var camera = Camera.allCameras.First(c => c.name == "CanvasCamera");
            var (size, position) = (camera.orthographicSize, camera.transform.position);
            // Deleting and recreating the folder gives each test an export folder with no images
            // or slices from an earlier run.
            if (Directory.Exists(Folder))
                Directory.Delete(Folder, true);
            Directory.CreateDirectory(Folder);
            try
            {
                SetInternal("ExportPath", Folder);
                SetInternal("MaxExportSizeDivisor", sizeDivisor);
                // ':' is the Unix PATH separator. With magick false, PATH stays as it was.
                Environment.SetEnvironmentVariable("PATH", magick ? Stubs + ":" + path : path);
                Session.ApplyMapSettings(new MapSettingContainer { MapSizeX = 900, MapSizeY = 600, MapColor = "#F7F4ED", MapTexture = "None" });
                // Three frames let the new map size reach the canvas before the test exports.
                Host.Program.Frames(3);
                test();
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
                SetInternal("MaxExportSizeDivisor", divisor);
                SetInternal("ExportPath", exportPath);
                Dialog.ScaleExport.Value = false;
                // Exports leave saves named "<name> (Export Autosave)". Deleting them keeps the
                // save list as it was before the test.
                foreach (var save in AppBootstrap.Loader.Saves.Where(s => s.SaveName.EndsWith("(Export Autosave)")).ToList())
                    AppBootstrap.Loader.DeleteSaveInfo(save);
                Session.ApplyMapSettings(map);
                Host.Program.Frames(3);
                camera.orthographicSize = size;
                camera.transform.position = position;
                Host.Program.Frames(1);
                // The config is written back last, so any setting saved by the restores above is
                // overwritten with the text read at the start.
                File.WriteAllText(config, savedConfig);
                freeze.Dispose();
            }
        }

        // As a person does: the main menu's item, a name typed, the scale chosen, Export.
        static void Export(string name, string scale = null)
        {
            Run("call MainMenu.ExportImageClick");
            Host.Program.Frames(1);
            Assert.True(Dialog.IsVisible.Value);
            Run($"set ExportImage.NewFileName {name}");
            // Setting the property alone does not run the dialog's name handler, so it is called
            // as typing would call it. ExportAllowed is checked only after that.
            Run("call ExportImage.FilenameChanged");
            if (scale != null)
            {
                Dialog.ScaleExport.Value = true;
                // With AutoScale off, the typed ScaleText, a percentage such as "50", sets the
                // export size.
                Dialog.AutoScale.Value = false;
                Dialog.ScaleText.Value = scale;
            }
            Assert.True(Dialog.ExportAllowed.Value);
            Run("call ExportImage.ExportClicked");
            Assert.False(ExportImage.ShowExportView);
            // The export runs over the next frames and frees the camera when it ends.
            for (int i = 0; i < 30 && MapCanvasScrollView.Instance.FreezeCameraRect; i++)
                Host.Program.Frames(1);
            Assert.False(MapCanvasScrollView.Instance.FreezeCameraRect);
        }

        // Width, height and pixels per inch, as ImageMagick reads them.
        static string Identify(string file)
        {
            // Output such as "900 600 300" gives width, height and horizontal density. Tests that
            // check only the size use StartsWith on it.
            var identify = Process.Start(new ProcessStartInfo("identify", $"-units PixelsPerInch -format \"%w %h %x\" \"{file}\"")
            { UseShellExecute = false, RedirectStandardOutput = true });
            // Standard output is read to its end before WaitForExit, so the process cannot stall
            // on a full output pipe.
            var output = identify.StandardOutput.ReadToEnd();
            identify.WaitForExit();
            return output.Trim();
        }

        [Fact]
        public void ASingleSliceExportIsTheMapAt300PpiAfterTheExportAutosaveAndIsListedNextTime()
        {
            WithMap(true, 1, () =>
            {
                var selected = AppBootstrap.Loader.SelectedSave;
                Export("cave");

                Assert.Equal("900 600 300", Identify(Path.Combine(Folder, "cave.png")));
                var clock = Stopwatch.StartNew();
                // The autosave is polled frame by frame for up to 10 seconds. First below throws
                // if it never appeared.
                while (!AppBootstrap.Loader.Saves.Any(s => s.SaveName == "cave (Export Autosave)") && clock.Elapsed.TotalSeconds < 10)
                    Host.Program.Frames(1);
                var autosave = AppBootstrap.Loader.Saves.First(s => s.SaveName == "cave (Export Autosave)");
                Assert.Contains("<MapSizeX>900</MapSizeX>", File.ReadAllText(autosave.FilePath));
                // The colour in the form the loader reads, as an ordinary save writes it.
                Assert.Contains("<MapColor>#F7F4ED</MapColor>", File.ReadAllText(autosave.FilePath));
                // The autosave joins the save list without becoming the selected save.
                Assert.Same(selected, AppBootstrap.Loader.SelectedSave);
                // A single-slice export writes the image directly and creates no slices folder.
                Assert.False(Directory.Exists(Path.Combine(Folder, "split exports")));

                Run("call MainMenu.ExportImageClick");
                Host.Program.Frames(1);
                // Reopening the dialog lists the images already in the export folder. Choosing one
                // fills the name field without ".png".
                Assert.Equal(new[] { "cave.png" }, Dialog.ExistingMapImages.ToArray());
                Dialog.ExistingMapImages.SelectedItem = "cave.png";
                Run("call ExportImage.ExportItemSelected");
                Assert.Equal("cave", Dialog.NewFileName.Value);
                Run("key Escape");
                Assert.False(ExportImage.ShowExportView);
            });
        }

        [Fact]
        public void AnExportFolderThatCannotBeCreatedLeavesTheDialogOnTheDefaultFolder()
        {
            WithMap(true, 1, () =>
            {
                // A plain file where a folder is expected makes creating the export path beneath
                // it fail.
                File.WriteAllText(Path.Combine(Folder, "a file"), "");
                SetInternal("ExportPath", Path.Combine(Folder, "a file", "maps"));
                Run("call MainMenu.ExportImageClick");
                Host.Program.Frames(1);
                Assert.True(Dialog.IsVisible.Value);
                Assert.EndsWith("/My Map Images", Dialog.ExportDirectory);
                Run("key Escape");
            });
        }

        [Fact]
        public void AMapLargerThanTheTextureLimitIsExportedInSlicesStitchedAndCroppedToTheScaledMap()
        {
            // The export renders the full 16:9 view: a zoom area of 1422 x 800 for the map and its
            // padding. Limit 11585 / 50 = 231 px: at half scale that takes 4 x 4 slices of 355 x 200
            // map units; the fourth column starts right of the map and half its padding.
            WithMap(true, 50, () =>
            {
                Export("big", "50");

                var slices = Directory.GetFiles(Path.Combine(Folder, "split exports")).Select(Path.GetFileName).OrderBy(n => n);
                // Only three columns are written per row, making 12 files named with 1-based row
                // and column.
                Assert.Equal(new[] { 1, 2, 3, 4 }.SelectMany(r => new[] { 1, 2, 3 }.Select(c => $"big (row {r}, column {c}).png")), slices);
                // The last slice is half of 355 x 200 map units, rounded down: 177 x 100.
                Assert.StartsWith("177 100 ", Identify(Path.Combine(Folder, "split exports", "big (row 4, column 3).png")));
                // Half the map plus 5 px on each side.
                Assert.Equal("460 310 300", Identify(Path.Combine(Folder, "big.png")));
            });
        }

        [Fact]
        public void StitchingLaysTheSlicesOutRowByRowAndCropsFromTheTopLeft()
        {
            var path = Environment.GetEnvironmentVariable("PATH");
            var folder = Path.Combine(TestApp.Folder, "stitch");
            Directory.CreateDirectory(folder);
            try
            {
                Environment.SetEnvironmentVariable("PATH", Stubs + ":" + path);
                var magick = new CommandLineMagickWrapper();
                magick.Reset();
                // Each slice is one flat colour, with red at 100 per row and green at 100 per
                // column, so a pixel's colour tells which slice it came from.
                for (int row = 0; row < 2; row++)
                    for (int column = 0; column < 3; column++)
                    {
                        var slice = new Texture2D(40, 30, TextureFormat.RGB24, false);
                        for (int x = 0; x < 40; x++)
                            for (int y = 0; y < 30; y++)
                                slice.SetPixel(x, y, new Color32((byte)(row * 100), (byte)(column * 100), 50, 255));
                        magick.StoreSlice(slice.EncodeToPNG(), folder, "tiles", row, column);
                    }
                var file = Path.Combine(folder, "tiles.png");
                // The asserts below fit a 120 x 60 mosaic of 2 rows by 3 columns, cropped to 50 x
                // 20 from 35 px in and 25 px down. In that crop, x 0 to 4 lie in column 0, x 10
                // (mosaic x 45) in column 1 and x 49 (mosaic x 84) in column 2. Likewise y 4
                // (mosaic y 29) is still row 0 and y 5 (mosaic y 30) is row 1.
                magick.FinalizeAndSaveSlicedImage(file, 35, 25, 50, 20, 2, 3);

                Assert.Equal("50 20 300", Identify(file));
                var image = new Texture2D(1, 1);
                image.LoadImage(File.ReadAllBytes(file));
                // Pixel rows count from the bottom: y 19 is the top row of the image.
                Color32 At(int x, int y) => image.GetPixel(x, 19 - y);
                Assert.Equal(new Color32(0, 0, 50, 255), At(0, 0));
                Assert.Equal(new Color32(0, 100, 50, 255), At(10, 0));
                Assert.Equal(new Color32(0, 200, 50, 255), At(49, 0));
                Assert.Equal(new Color32(0, 0, 50, 255), At(0, 4));
                Assert.Equal(new Color32(100, 0, 50, 255), At(0, 5));
                Assert.Equal(new Color32(100, 200, 50, 255), At(49, 19));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        [Fact]
        public void AShellCommandEndsThoughItFillsTheErrorPipeBeforeItsOutputEnds()
        {
            // 70000 bytes to standard error, more than a pipe holds, then a line to standard output.
            var run = System.Threading.Tasks.Task.Run(() => ShellHelper.RunCommand("printf '%070000d' 0 >&2; echo done"));
            Assert.True(run.Wait(20000));
            Assert.Equal("done", run.Result.Trim());
        }

        [Fact]
        public void WithoutImageMagickASplitExportKeepsTheSlicesAndShowsTheInstallPromptOnce()
        {
            WithMap(false, 50, () =>
            {
                // As the manager starts: a wrapper that has not yet found ImageMagick.
                var manager = EngineLoop.Behaviours.OfType<ImageExportManager>().First();
                // A fresh wrapper and a cleared flag put the manager back in its starting state,
                // whatever earlier tests left behind.
                typeof(ImageExportManager).GetField("_magick", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, new CommandLineMagickWrapper());
                var shown = typeof(ImageExportManager).GetField("_magickInstallPromptShownAlready", BindingFlags.NonPublic | BindingFlags.Instance);
                shown.SetValue(manager, false);
                Assert.False(Prompt.IsActive.Value);

                Export("big", "50");

                Assert.True(Prompt.IsActive.Value);
                Assert.Equal("ImageMagick needed", Prompt.LabelImageMagickHeader.Value);
                // The 12 slices stay in "split exports" and no stitched image is made.
                Assert.Equal(12, Directory.GetFiles(Path.Combine(Folder, "split exports")).Length);
                Assert.False(File.Exists(Path.Combine(Folder, "big.png")));
                Run("call InstallImageMagickPrompt.OkClicked");
                Assert.False(Prompt.IsActive.Value);

                // A second split export in the same session does not raise the prompt again.
                Export("big", "50");
                Assert.False(Prompt.IsActive.Value);
            });
        }

        [Fact]
        public void WithoutImageMagickASingleSliceExportWritesTheImageOnceAndEnds()
        {
            WithMap(false, 1, () =>
            {
                Export("plain");

                // Only width and height are checked here; the density is not asserted.
                Assert.StartsWith("900 600 ", Identify(Path.Combine(Folder, "plain.png")));
                Assert.False(Prompt.IsActive.Value);
            });
        }
    }
}
