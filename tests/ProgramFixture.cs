using System;
using System.IO;
using System.Reflection;
using View.Views;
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
            // Maps are saved in the test folder: the user settings name it as the save folder.
            Directory.CreateDirectory(Path.Combine(Folder, "saves"));
            File.WriteAllText(Path.Combine(Folder, "dungeonbuilder.cfg"), $"CustomSavePath: {Path.Combine(Folder, "saves")}\n");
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

        public static string Run(string line) => Host.Program.Run(line);
    }

    /// <summary>Notes who froze the canvas input; Dispose freezes it again for them if it was frozen.</summary>
    public sealed class CanvasFreeze : IDisposable
    {
        static readonly FieldInfo Freezer = typeof(CanvasManager).GetField("_freezer", BindingFlags.NonPublic | BindingFlags.Static);
        readonly bool wasFrozen = CanvasManager.Frozen;
        readonly object freezer = Freezer.GetValue(null);

        /// <summary>As after logging in: the canvas and the menu shortcuts take input.</summary>
        public void Unfreeze()
        {
            CanvasManager.Freeze(this);
            CanvasManager.UnFreeze(this);
        }

        public void Dispose()
        {
            if (wasFrozen)
                CanvasManager.Freeze(freezer);
        }
    }
}

namespace Tests
{
    /// <summary>Runs the account server stand-in in this process on a free loopback port.</summary>
    public static class AccountServer
    {
        public static string Start(string latestVersion)
        {
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            var port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            new System.Threading.Thread(() => global::Program.Main(new[] { port.ToString(), latestVersion })) { IsBackground = true }.Start();
            // Ready once the port takes connections.
            for (var until = DateTime.Now.AddSeconds(10); DateTime.Now < until; System.Threading.Thread.Sleep(20))
                try { new System.Net.Sockets.TcpClient("127.0.0.1", port).Close(); break; } catch (System.Net.Sockets.SocketException) { }
            return $"http://127.0.0.1:{port}/api";
        }
    }
}
