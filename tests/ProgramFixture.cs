using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The program is one process-wide state (the engine and AppBootstrap are static), so every
    /// test runs in a copy of app/ with its own config folder, and the program starts once.
    /// </summary>
    public static class TestApp
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "maptests-" + Guid.NewGuid().ToString("N"));
        static bool started;

        static TestApp()
        {
            var app = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../app"));
            foreach (var file in Directory.GetFiles(app, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(Folder, file.Substring(app.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            Directory.CreateDirectory(Path.Combine(Folder, "config"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Folder, "config"));
            Directory.SetCurrentDirectory(Folder);
        }

        /// <summary>Starts the program as host/ does and runs frames until the login window is up.</summary>
        public static void Start()
        {
            if (started)
                return;
            started = true;
            Host.Program.Start();
            Host.Program.Frames(120);
        }
    }
}
