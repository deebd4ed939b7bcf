/*
 * Runs a shell command through cmd.exe on Windows players and editors or /bin/bash elsewhere, logs
 * the command, and returns what it printed to standard output. Standard output is drained on a
 * background task while standard error is drained on the calling thread, and both finish before
 * the process exit is awaited.
 */
using System;
using System.Diagnostics;
using UnityEngine;

public static class ShellHelper
{
    public static string RunCommand(string Command, bool isCreateNoWindow = true)
    {
        // Double quotes become single quotes so the command can sit inside bash's double-quoted -c
        // argument; for example echo "hi" runs as echo 'hi'. The Windows branch passes the
        // original command unchanged.
        var escapedArgs = Command.Replace("\"", "'");
        DebugLogger.LogInfoFormattedBlock("ShellHelper running command:\n" + Command);
        DebugLogger.LogInfoFormattedBlock("as:\n" + escapedArgs);
        var output = new System.Text.StringBuilder();
        var error = new System.Text.StringBuilder();

        using (var process = System.Diagnostics.Process.Start(new ProcessStartInfo
        {
            FileName = Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor ? "cmd.exe" : "/bin/bash",
            Arguments = Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor ? "/C " + Command : "-c \"" + escapedArgs + "\"",
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
            CreateNoWindow = isCreateNoWindow,
        }))
        {
            // Standard output is read on another thread while standard error is read here, so a
            // command that fills one pipe while the other is waited on cannot block.
            var outputReading = System.Threading.Tasks.Task.Run(() =>
            {
                while (!process.StandardOutput.EndOfStream)
                {
                    var line = process.StandardOutput.ReadLine();
                    output.AppendLine(line);
                }
            });

            while (!process.StandardError.EndOfStream)
            {
                var line = process.StandardError.ReadLine();
                error.AppendLine(line);
            }

            // Waiting on the task first makes sure every output line has been appended before the
            // text is read.
            outputReading.Wait();
            process.WaitForExit();
        }


        var outStr = output.ToString();
        if (!string.IsNullOrEmpty(outStr))
        {
            DebugLogger.LogInfoFormattedBlock(outStr);
        }

        var errorStr = error.ToString();
        // Error text is only logged; it does not change the return value, and the exit code is not
        // checked.
        if (!string.IsNullOrEmpty(errorStr))
        {
            DebugLogger.LogErrorFormattedBlock("ShellHelper got the following errors: " + errorStr);
        }

        // Each captured line ends with a newline, so no output yields an empty string.
        return outStr;
    }
}
