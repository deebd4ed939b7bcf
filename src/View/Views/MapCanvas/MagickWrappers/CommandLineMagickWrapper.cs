/*
 * Implements IMagickWrapper by running the external ImageMagick "magick" executable as child
 * processes. Each slice is written as a PNG under a "split exports" subfolder and its path
 * recorded. Finalizing tiles those files into one image, crops it in place and sets its density to
 * 300 PPI, with each step waiting for the previous process to exit. ValidateInstallation has the
 * tool draw a 1x1 test image and checks that the file appears. Reset forgets the recorded paths
 * but leaves the slice files on disk.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using ImageMagick;

namespace View.Views.MapCanvas.MagickWrappers
{
    public class CommandLineMagickWrapper : IMagickWrapper
    {
        private List<string> _currentFiles = new List<string>();
        /// <summary>
        /// Per instance: once true, later validations return at once, while a failed validation is
        /// retried on every call.
        /// </summary>
        private bool _installationValid;

        /// <summary>
        /// On macOS the lookup runs only while the cached field is null. A failed lookup leaves it
        /// null, so the next access tries again, and meanwhile the usual install location is used.
        /// Other platforms rely on "magick" being on the PATH.
        /// </summary>
        private static string _magickCommand
        {
            get
            {
                if (Application.platform == RuntimePlatform.OSXPlayer)
                {
                    if (_macMagickCommand == null)
                    {
                        string outputFromConsoleCheck;
                        _macMagickCommand = GetMacMagickCommand(out outputFromConsoleCheck);
                        if (_macMagickCommand == null)
                        {
                            DebugLogger.LogWarningFormattedBlock("ImageMagick installation not found. Console command's output was:\n" + outputFromConsoleCheck);
                        }
                        else
                        {
                            DebugLogger.LogInfoFormattedBlock("ImageMagick installation path is " + _macMagickCommand + ". Console command's output was: " + outputFromConsoleCheck);
                        }
                    }

                    return _macMagickCommand ?? "/usr/local/bin/magick";
                }

                return "magick";
            }
        }

        /// <summary>
        /// Static, so once a lookup succeeds, every instance shares its path for the rest of the
        /// process.
        /// </summary>
        private static string _macMagickCommand;

        public bool ValidateInstallation()
        {
            if (_installationValid)
            {
                return true;
            }

            if (_magickCommand == null)
            {
                return false;
            }

            var testImagePath = Path.Combine(StoragePaths.ApplicationSupportDataPath, "magickBuiltInTest.png");

            DebugLogger.LogInfoFormattedBlock("ImageMagick validation path is " + testImagePath);

            // Success is judged by the file appearing, not by the exit code. CreateTestImage
            // deletes any earlier test file first, so a leftover from a past run can't make this
            // pass.
            CreateTestImage(testImagePath);

            _installationValid = File.Exists(testImagePath);
            
            if (!_installationValid)
            {
                DebugLogger.LogWarningFormattedBlock("Failed to validate ImageMagick installation. No file was written to the validation path.");
            }           

            return _installationValid;
        }
       
        public void StoreSlice(byte[] imageBytes, string exportDirectoryPath, string exportFileNameWithoutExtension, int rowIndex, int columnIndex)
        {
            if (!Directory.Exists(string.Format("{0}/split exports", exportDirectoryPath)))
            {
                Directory.CreateDirectory(string.Format("{0}/split exports", exportDirectoryPath));
            }

            // Row and column are written 1-based: export folder "out", name "map", rowIndex 0 and
            // columnIndex 2 give "out/split exports/map (row 1, column 3).png".
            var exportFilePath = string.Format("{0}/split exports/{1} (row {2}, column {3}).png",
                exportDirectoryPath, exportFileNameWithoutExtension, rowIndex + 1, columnIndex + 1);

            File.WriteAllBytes(exportFilePath, imageBytes);

            // Paths go to montage in this order, and montage fills tiles left to right, top to
            // bottom, so slices must be stored row by row.
            _currentFiles.Add(exportFilePath);
        }

        public void FinalizeAndSaveSlicedImage(string filepath, int cropStartX, int cropStartY, int width, int height, int rowCount, int columnCount)
        {            
            // Joining with "\" \"" inside the outer quotes wraps each path in quotes, e.g. paths a
            // and b become "a" "b". -geometry +0+0 keeps tiles at their own size with no gap.
            string stitchArguments = string.Format("montage -tile {0}x{1} -geometry +0+0 \"{2}\" \"{3}\"",
                columnCount, rowCount, string.Join("\" \"", _currentFiles.ConvertAll<string>(EscapeArgument).ToArray()), EscapeArgument(filepath));

            // Reads and overwrites the stitched file; width 1000, height 800 and start (10, 20)
            // give -crop 1000x800+10+20.
            string cropArguments = string.Format("\"{0}\" -crop {1}x{2}+{3}+{4}   \"{5}\"",
                EscapeArgument(filepath), width, height, cropStartX, cropStartY, EscapeArgument(filepath));

            Process stitchProcess = new Process { StartInfo = new ProcessStartInfo(_magickCommand, stitchArguments) };
            stitchProcess.Start();
            stitchProcess.WaitForExit();
            
            // Starts only after the stitch process exits, since the crop reads the file that
            // process writes.
            Process cropProcess = new Process { StartInfo = new ProcessStartInfo(_magickCommand, cropArguments) };
            cropProcess.Start();
            cropProcess.WaitForExit();

            FixImagePPI(filepath);
        }

        public void SaveSingleImage(byte[] imageBytes, string filepath)
        {
            File.WriteAllBytes(filepath, imageBytes);

            DebugLogger.LogInfoFormattedBlock(string.Format("Just saved map to {0}", filepath));

            FixImagePPI(filepath);
        }
        
        private void FixImagePPI(string filepath)
        {
            // Changes the PPI to 300 without altering the image itself.

            string ppiArguments = string.Format("convert -units PixelsPerInch \"{0}\" -density 300 \"{0}\"", EscapeArgument(filepath));

            // convert reads and writes the same path, so the file is replaced in place.
            Process ppiProcess = new Process { StartInfo = new ProcessStartInfo(_magickCommand, ppiArguments) };
            ppiProcess.Start();
            ppiProcess.WaitForExit();
        }

        public void Reset()
        {
            _currentFiles.Clear();
        }

        private static string EscapeArgument(string value)
        {
            // Backslash-escapes double quotes so a path stays inside the quotes callers put around
            // it; null passes through unchanged.
            return value == null ? null : value.Replace("\"", "\\\"");
        }

        private static string GetMacMagickCommand(out string outputFromConsoleCheck)
        {
            try
            {
                var arguments = "type magick";

                // Runs the shell builtin type, which reports where magick resolves. Output not
                // starting with "magick is " yields null, and TrimEnd drops the trailing newline.
                outputFromConsoleCheck = ShellHelper.RunCommand(arguments, true);
                // Expected output: "magick is /usr/local/Cellar/imagemagick/6.9.7-1/bin/magick"

                return outputFromConsoleCheck.StartsWith("magick is ") ? outputFromConsoleCheck.Substring("magick is ".Length).TrimEnd() : null;
            }
            catch (Exception e)
            {
                DebugLogger.LogErrorFormattedBlock("Something went wrong when checking the ImageMagick installation path. GetMacMagickCommand failed.");
                // Handed back so the getter's warning logs the exception text.
                outputFromConsoleCheck = e.Message + "\n" + e.StackTrace;
                return null;
            }
        }

        private static void CreateTestImage(string testImagePath)
        {
            if (File.Exists(testImagePath))
            {
                File.Delete(testImagePath);
            }

            try
            {
                string command = "convert -size 1x1 canvas:white \"" + EscapeArgument(testImagePath) + "\"";

                // UseShellExecute off and CreateNoWindow on let the test run without a console
                // window showing.
                var startInfo = new ProcessStartInfo
                {
                    FileName = _magickCommand,
                    Arguments = command,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                };

                var startInvisibleTestProcess = new Process { StartInfo = startInfo };

                DebugLogger.LogInfoFormattedBlock("Starting invisible ImageMagick with the command \"" + _magickCommand + "\"...");

                startInvisibleTestProcess.Start();
                startInvisibleTestProcess.WaitForExit();

                DebugLogger.LogInfoFormattedBlock(string.Format("Validation finished with ExitCode: {0}", startInvisibleTestProcess.ExitCode));
            }
            catch (Exception e)
            {
                // A failed start is only logged; no file appears, so ValidateInstallation reports
                // failure.
                DebugLogger.LogWarningFormattedBlock("Failed to validate ImageMagick installation. Got the following error while running magick:\n" + e.Message);
            }
        }
    }
}
