using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The account jobs. The login window's jobs run in their own program (host/ in a fresh copy of app/ with its
    /// own config folder, driven by commands as a person types them), since logging in changes process-wide state.
    /// </summary>
    public class AccountTests
    {
        /// <summary>
        /// The window shows this exact text after a session check comes back expired.
        /// </summary>
        const string Expired = "Your session has expired. Please log in again.";

        /// <summary>
        /// Show answers "" for an empty value, and the program may print null, so a message counts
        /// as shown only when it is neither.
        /// </summary>
        static bool Shown(string message) => message != "" && message != "null";

        [Fact]
        public void OnlineLoginIsRefusedEmptyUsernameDisablesItAndTheDemoUserIsAdmittedInDemoMode()
        {
            // The server is up before the program starts, so the program finds it reachable and
            // hides the offline path.
            using (var server = new StandIn())
            using (var app = new HostRun(server.Port))
            {
                Assert.Equal("False", app.Show("LogIn.ShowOfflineMode"));
                Assert.Equal("Log In", app.Show("LogIn.LabelLogIn"));
                // The two frames let the window update LogInAllowed from the typed fields before
                // the value is read.
                app.Send("set LogIn.Username alice", "set LogIn.Password secret", "frames 2");
                Assert.Equal("True", app.Show("LogIn.LogInAllowed"));
                app.Send("call LogIn.LogInClicked");
                Assert.Equal("This account does not own the product.", app.Until("LogIn.Message", Shown));
                Assert.Single(server.Requests("/api/login"));

                // A set with no value empties the username.
                app.Send("set LogIn.Username", "frames 2");
                Assert.Equal("False", app.Show("LogIn.LogInAllowed"));

                app.Send("set LogIn.Username demo", "call LogIn.LogInClicked");
                app.Until("LogIn.IsVisible", v => v == "False");
                Assert.Equal("Version 1.4.4 - Limited demo", app.Show("About.Version"));
                // The demo login also goes to the server, so the count rises from one to two.
                Assert.Equal(2, server.Requests("/api/login").Count);
                // The refused user's name is remembered; the demo user's is not.
                Assert.Equal("alice", app.ReadCache().Username);
            }
        }

        [Fact]
        public void OfflineTryTheDemoAdmitsInDemoMode()
        {
            // Nothing listens on a fresh free port, so the program finds no server and offers the
            // demo.
            using (var app = new HostRun(StandIn.FreePort()))
            {
                Assert.Equal("True", app.Show("LogIn.ShowOfflineMode"));
                Assert.Equal("Try the Demo", app.Show("LogIn.LabelLogIn"));
                app.Send("call LogIn.LogInClicked");
                app.Until("LogIn.IsVisible", v => v == "False");
                Assert.Equal("Version 1.4.4 - Limited demo", app.Show("About.Version"));
            }
        }

        [Fact]
        public void OfflineCachedLoginAdmitsWithoutDemoMode()
        {
            // The callback gives the cache a token, and HostRun saves it before the program
            // starts.
            using (var app = new HostRun(StandIn.FreePort(), cache => cache.AuthenticationToken = Guid.NewGuid()))
            {
                Assert.Equal("True", app.Show("LogIn.ShowOfflineMode"));
                Assert.Equal("True", app.Show("LogIn.CacheIsValid"));
                Assert.Equal("Log In", app.Show("LogIn.LabelLogIn"));
                app.Send("call LogIn.LogInClicked");
                // The window first shows this message and then closes.
                Assert.Equal("Could not connect to the server. You can continue with your cached login.", app.Until("LogIn.Message", Shown));
                app.Until("LogIn.IsVisible", v => v == "False");
                Assert.Equal("Version 1.4.4", app.Show("About.Version"));
            }
        }

        [Fact]
        public void ExpiredSessionShowsTheLoginWindowAgainAndQuitSendsNoLogout()
        {
            var port = StandIn.FreePort();
            using (var app = new HostRun(port, cache => cache.AuthenticationToken = Guid.NewGuid()))
            using (var server = new StandIn(port))
            {
                app.Send("call LogIn.LogInClicked");
                Assert.Equal(Expired, app.Until("LogIn.Message", Shown));
                Assert.Equal("True", app.Show("LogIn.IsVisible"));
                Assert.Single(server.Requests("/api/ValidateSecurityToken"));
                // The expired token is also cleared from the cache file the program wrote.
                Assert.Null(app.ReadCache().AuthenticationToken);

                var output = app.Quit();
                // Quit's list starts at the echoed "> quit", so the line after it is the program's
                // own reply.
                Assert.Equal("quit", output[1]);
                Assert.DoesNotContain(output, l => l.StartsWith("error:") || l.Contains("EXCEPTION"));
                // An expired session holds no token, so quitting sends no logout.
                Assert.Empty(server.Requests("/api/logout"));
            }
        }

        [Fact]
        public void ShutdownSendsLogoutOnlyWhileATokenIsHeld()
        {
            TestApp.Start();
            var port = StandIn.FreePort();
            var path = Path.Combine(TestApp.Folder, "shutdown-cache.xml");
            var cache = new CredentialCache(path, null, null, new TextFileTransformer());
            var token = Guid.NewGuid();
            cache.AuthenticationToken = token;
            // Twenty days back lies outside the fourteen-day window tested below, so the cache
            // does not count as recent.
            cache.UpdateSafeTimeStamp(DateTime.Now.AddDays(-20));
            // The handler is built before any server listens on the port, so the first check
            // cannot reach one.
            var handler = new AsyncCommandHandler(new AccountServerClient($"http://127.0.0.1:{port}/api"), cache);

            // The check cannot reach the server and the cache is too old to count: the session is left to log out on quit.
            Assert.Equal(LoginResult.Active, Run(handler.SyncSessionAsync(LoginResult.Pending)).Content);
            using (var server = new StandIn(port))
            {
                handler.LogOut();
                Assert.Single(server.Requests("/api/logout"));

                // Once the server ends the session the token is gone and quitting sends nothing.
                Assert.Equal(LoginResult.Cancelled, Run(handler.SyncSessionAsync(LoginResult.Pending)).Content);
                handler.LogOut();
                Assert.Single(server.Requests("/api/logout"));

                // Without a token the check does not ask the server and quitting sends nothing.
                Assert.Equal(LoginResult.Active, Run(handler.SyncSessionAsync(LoginResult.Pending)).Content);
                handler.LogOut();
                Assert.Single(server.Requests("/api/ValidateSecurityToken"));
                Assert.Single(server.Requests("/api/logout"));
            }
        }

        [Fact]
        public void DeleteCacheRemovesTheCachedLogin()
        {
            using (var app = new HostRun(StandIn.FreePort(), cache => cache.AuthenticationToken = Guid.NewGuid()))
            {
                Assert.True(File.Exists(app.CachePath));
                app.Send("call Preferences.DeleteCache");
                Assert.Equal("True", app.Show("Preferences.DeleteCacheDisabled"));
                Assert.False(File.Exists(app.CachePath));
            }
        }

        [Fact]
        public void CachedLoginRoundTripsAndCountsForFourteenDays()
        {
            // Each run gets its own temporary file, and the finally block deletes it.
            var path = Path.Combine(Path.GetTempPath(), "cache-" + Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                var token = Guid.NewGuid();
                var written = new CredentialCache(path, null, null, new TextFileTransformer()) { Username = "alice", AuthenticationToken = token };
                written.SaveSessionInfo();
                // The saved file does not hold the username as plain text.
                Assert.DoesNotContain("alice", File.ReadAllText(path));

                var read = new CredentialCache(path, null, null, new TextFileTransformer());
                read.LoadCachedInfo();
                Assert.Equal("alice", read.Username);
                Assert.Equal(token, read.AuthenticationToken);
                Assert.True(read.HasCachedLogin);
                Assert.True(read.IsRecentlySaved);
                // Saving stamps the cache with the current time, accepted here from two minutes
                // before now to one minute after.
                Assert.InRange(read.SafeTimeStamp, DateTime.Now.AddMinutes(-2), DateTime.Now.AddMinutes(1));

                // The boundary is fourteen days: a stamp fourteen days minus a minute old still
                // counts, one exactly fourteen days old does not, and a fresh stamp does not count
                // without a token.
                read.UpdateSafeTimeStamp(DateTime.Now.AddDays(-14).AddMinutes(1));
                Assert.True(read.IsRecentlySaved);
                read.UpdateSafeTimeStamp(DateTime.Now.AddDays(-14));
                Assert.False(read.IsRecentlySaved);
                read.UpdateSafeTimeStamp(DateTime.Now);
                read.AuthenticationToken = null;
                Assert.False(read.IsRecentlySaved);

                // Every writer's file reads back through the cache's reader, and every reader reads the cache writer's file.
                var files = new TextFileTransformer();
                // Each public method whose name starts with WriteTextFile is invoked with a path
                // and the text, so each must take exactly those two arguments; the newline and é
                // check that the text survives intact.
                foreach (var writer in typeof(TextFileTransformer).GetMethods().Where(m => m.Name.StartsWith("WriteTextFile")))
                {
                    writer.Invoke(files, new object[] { path, "alice\né" });
                    Assert.Equal("alice\né", files.ReadTextFile(path));
                }
                files.WriteTextFile(path, "alice\né");
                // Likewise each ReadTextFile method takes only the path.
                foreach (var reader in typeof(TextFileTransformer).GetMethods().Where(m => m.Name.StartsWith("ReadTextFile")))
                    Assert.Equal("alice\né", reader.Invoke(files, new object[] { path }));

                // A file that does not decrypt holds no login.
                File.WriteAllText(path, "not a cache");
                var broken = new CredentialCache(path, null, null, new TextFileTransformer());
                broken.LoadCachedInfo();
                // Loading a file that does not decrypt leaves the token null.
                Assert.Null(broken.AuthenticationToken);
                Assert.False(broken.IsRecentlySaved);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void LoginRefusalsShowTheirMessages()
        {
            using (var replies = new Replies())
            using (var app = new HostRun(replies.Port))
            {
                // Replies answers the version question with 200, so the program counts as online.
                Assert.Equal("False", app.Show("LogIn.ShowOfflineMode"));
                app.Send("set LogIn.Username alice");
                // Each HTTP status the server returns is matched with the message the window must
                // show for it.
                var expected = new Dictionary<int, string>
                {
                    [401] = "Wrong username, email or password.",
                    // Not a refusal: the login window treats it as a connection problem.
                    [500] = "Could not connect to the server.",
                };
                foreach (var pair in expected)
                {
                    replies.Status = pair.Key;
                    // The password holds an apostrophe, é and a backslash (the C# "\\" is one
                    // backslash); the set command takes the rest of the line as the value.
                    app.Send("set LogIn.Password it's é\\", "call LogIn.LogInClicked");
                    Assert.Equal(pair.Value, app.Until("LogIn.Message", Shown));
                    // Each round waits until logging in is allowed again before the next status is
                    // set.
                    app.Until("LogIn.LogInAllowed", v => v == "True");
                }
                Assert.Equal("True", app.Show("LogIn.IsVisible"));
                // The login goes out as JSON in UTF-8, whatever the password holds.
                Assert.Equal("it's é\\", Newtonsoft.Json.Linq.JObject.Parse(replies.Body("/api/login"))["password"].ToString());
            }
        }

        [Fact]
        public void SessionRepliesMapToResultsAndAnOfflineLoginSendsNothing()
        {
            TestApp.Start();
            using (var replies = new Replies())
            {
                var api = new AccountServerClient(replies.Url);
                // Session-check statuses and their results: 404 is Expired, 408 is Cancelled, and
                // 500 leaves the session Active.
                var expected = new Dictionary<int, LoginResult> { [404] = LoginResult.Expired, [408] = LoginResult.Cancelled, [500] = LoginResult.Active };
                foreach (var pair in expected)
                {
                    replies.Status = pair.Key;
                    Assert.Equal(pair.Value, Run(api.CheckSessionToken(Guid.NewGuid(), "id", "name")).Item);
                }
                // The test program started without the version answer, so it is offline: a login is refused unsent.
                Assert.Null(MapSettingsController.StatusMessage);
                var before = replies.Count;
                Assert.Equal(LoginResult.Idle, Run(api.LoginAsync("alice", "secret")).Item);
                // The request count is unchanged, so the refused login never reached the server.
                Assert.Equal(before, replies.Count);
            }
        }

        [Fact]
        public void WebLoadersWaitForTheReplyAndAFailureKeepsItsStatus()
        {
            TestApp.Start();
            using (var replies = new Replies())
            {
                var loader = new WebDataLoader();
                // Replies always answers this path with 200 and a body that names version 1.4.4.
                var product = replies.Url + "/getProduct";
                // Each loader finds the reply not yet in at its first look, so it waits for it (this one's own header fails it).
                Assert.NotNull(Run(loader.RunFetchWithLogging(product, null)));
                // Every loader must return a Label that contains the version from the reply body.
                foreach (var fetch in new Func<string, Dictionary<string, string>, Task<LabeledTarget>>[] { loader.RunFetchSynchronousMaterial, loader.RunFetchLocalized, loader.RunFetchFontAsset })
                    Assert.Contains("1.4.4", Run(fetch(product, null)).Label);
                // Any other path gets the default status of 500, which must come back as the
                // fault's ErrorCode.
                Assert.Equal(500, Run(loader.RunFetchLocalized(replies.Url + "/login", null)).Fault.ErrorCode);
            }
        }

        /// <summary>
        /// Runs the in-process program one frame at a time, five milliseconds apart, so that work
        /// it does on frames can advance, until the task completes or 20 seconds pass; Result then
        /// blocks until the task completes, or rethrows its fault inside an AggregateException.
        /// </summary>
        static T Run<T>(Task<T> task)
        {
            var until = DateTime.Now.AddSeconds(20);
            while (!task.IsCompleted && DateTime.Now < until)
            {
                Host.Program.Frames(1);
                Thread.Sleep(5);
            }
            return task.Result;
        }
    }

    /// <summary>The account server stand-in (stubs/AccountServer) in its own process; records what it was asked.</summary>
    sealed class StandIn : IDisposable
    {
        public readonly int Port;
        readonly Process process;
        readonly List<string> lines = new List<string>();

        /// <summary>
        /// A port of 0 means a free one is picked; the server is given the port and the version
        /// 1.4.4 as arguments.
        /// </summary>
        public StandIn(int port = 0)
        {
            Port = port == 0 ? FreePort() : port;
            process = Process.Start(new ProcessStartInfo("mono", $"\"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AccountServer.exe")}\" {Port} 1.4.4")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Output arrives on another thread, so every access to lines locks it.
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
            process.BeginOutputReadLine();
            var until = DateTime.Now.AddSeconds(10);
            // The first printed line is taken as the sign that the server is ready; after 10
            // seconds without one the constructor returns anyway.
            while (DateTime.Now < until && !Lines().Any())
                Thread.Sleep(20);
        }

        /// <summary>
        /// Binding to port 0 makes the system pick a free port; the port is read and then released
        /// for the caller to use.
        /// </summary>
        public static int FreePort()
        {
            var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        string[] Lines() { lock (lines) return lines.ToArray(); }

        /// <summary>
        /// The spaces around the path keep /api/login from also matching /api/logout or a longer
        /// path beginning with it.
        /// </summary>
        public List<string> Requests(string path) => Lines().Where(l => l.Contains(" " + path + " ")).ToList();

        public void Dispose()
        {
            // Kill throws InvalidOperationException when the process has already exited, so that
            // case is ignored.
            try { process.Kill(); } catch (InvalidOperationException) { }
            process.WaitForExit(5000);
            process.Dispose();
        }
    }

    /// <summary>
    /// The program as a person runs it: host/ in a fresh copy of app/ whose ApiUrl names the given port, with its own
    /// config folder (and cache, written beforehand through CredentialCache's own save path when asked), fed commands.
    /// </summary>
    sealed class HostRun : IDisposable
    {
        /// <summary>
        /// Each run gets its own folder, so runs share no files.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "hostrun-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The cache lies under the config folder that the program receives as XDG_CONFIG_HOME.
        /// </summary>
        public string CachePath => Path.Combine(Folder, "config", "Dortetra", "DungeonBuilder", "cache.xml");
        readonly Process process;
        readonly List<string> lines = new List<string>();

        public HostRun(int port, Action<CredentialCache> cache = null)
        {
            // The repository root is four levels above the test binaries' folder.
            var root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
            var app = Path.Combine(root, "app");
            var work = Path.Combine(Folder, "app");
            foreach (var file in Directory.GetFiles(app, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(work, file.Substring(app.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            var cfg = Path.Combine(work, "dungeonbuilder_system.cfg");
            // Only the ApiUrl line is rewritten, to point at the given port; every other setting
            // is kept.
            File.WriteAllLines(cfg, File.ReadAllLines(cfg).Select(l => l.StartsWith("ApiUrl:") ? $"ApiUrl: http://127.0.0.1:{port}/api" : l));
            Directory.CreateDirectory(Path.GetDirectoryName(CachePath));
            // The cache is saved before the program starts, so the program finds it already there
            // when it launches.
            if (cache != null)
            {
                var written = new CredentialCache(CachePath, null, null, new TextFileTransformer());
                cache(written);
                written.SaveSessionInfo();
            }
            var start = new ProcessStartInfo("mono", $"\"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "host.exe")}\"")
            {
                UseShellExecute = false,
                WorkingDirectory = work,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            start.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(Folder, "config");
            // The stubs folder goes first on PATH, so programs found there take precedence; the
            // colon separator is the Unix form.
            start.EnvironmentVariables["PATH"] = Path.Combine(root, "stubs") + ":" + Environment.GetEnvironmentVariable("PATH");
            process = Process.Start(start);
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
            process.BeginOutputReadLine();
            // Callers get the instance only once the window shows Welcome.
            Until("LogIn.LabelWelcome", v => v == "Welcome");
        }

        public void Send(params string[] commands)
        {
            foreach (var command in commands)
                process.StandardInput.WriteLine(command);
            process.StandardInput.Flush();
        }

        string[] Lines() { lock (lines) return lines.ToArray(); }

        /// <summary>What the program prints for `show path` ("" for an empty value).</summary>
        public string Show(string path)
        {
            // Only output printed after this point is searched.
            var from = Lines().Length;
            Send("show " + path, "frames 1");
            var until = DateTime.Now.AddSeconds(20);
            while (DateTime.Now < until)
            {
                var seen = Lines().Skip(from).ToList();
                var echo = seen.IndexOf("> show " + path);
                // The answer is the line right after the echoed command, and it counts only once
                // the echo of frames 1 has also appeared; when the next line is itself an echo,
                // the value was empty: ["> show X", "> frames 1"] gives "".
                if (echo >= 0 && seen.Skip(echo).Contains("> frames 1"))
                    return seen[echo + 1].StartsWith("> ") ? "" : seen[echo + 1];
                Thread.Sleep(10);
            }
            throw new TimeoutException("no answer to show " + path);
        }

        /// <summary>Runs frames (with real time passing, as for a person) until the shown value passes the test.</summary>
        public string Until(string path, Func<string, bool> test)
        {
            // Each round runs five frames, waits 30 ms and reads the value; after 20 seconds the
            // last value fails the assertion with its path.
            var until = DateTime.Now.AddSeconds(20);
            string value;
            do
            {
                Send("frames 5");
                Thread.Sleep(30);
                value = Show(path);
            }
            while (!test(value) && DateTime.Now < until);
            Assert.True(test(value), path + " stayed " + value);
            return value;
        }

        public CredentialCache ReadCache()
        {
            // A fresh cache reads the file the program wrote, not the instance HostRun saved.
            var cache = new CredentialCache(CachePath, null, null, new TextFileTransformer());
            cache.LoadCachedInfo();
            return cache;
        }

        /// <summary>Quits and returns what the program printed from then on.</summary>
        public List<string> Quit()
        {
            Send("quit");
            // Closing input leaves the program no further commands.
            process.StandardInput.Close();
            Assert.True(process.WaitForExit(20000));
            // After the timed wait succeeds, the untimed WaitForExit also waits until the
            // redirected output has been read, so lines is complete.
            process.WaitForExit();
            return Lines().SkipWhile(l => l != "> quit").ToList();
        }

        public void Dispose()
        {
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit(5000);
            process.Dispose();
            // The folder may still be in use; an IOException leaves it behind rather than failing
            // the test.
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// A loopback server for the reply mapping: answers the version question, and every other path with the status
    /// set (a refusal or an error, never a login or session that passes).
    /// </summary>
    sealed class Replies : IDisposable
    {
        public readonly int Port = StandIn.FreePort();
        public string Url => $"http://127.0.0.1:{Port}/api";
        /// <summary>
        /// The test sets this while the serving thread reads it, hence volatile.
        /// </summary>
        public volatile int Status = 500;
        readonly List<string> paths = new List<string>();
        /// <summary>
        /// Only the first body per path is kept; every request's path is added to paths.
        /// </summary>
        readonly Dictionary<string, string> bodies = new Dictionary<string, string>();
        readonly HttpListener listener = new HttpListener();

        public Replies()
        {
            listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
            listener.Start();
            // As a background thread it does not keep the test process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // GetContext throws once the listener is closed, which ends the thread.
                try { context = listener.GetContext(); } catch (Exception) { return; }
                var path = context.Request.Url.AbsolutePath;
                string request;
                using (var reader = new StreamReader(context.Request.InputStream))
                    request = reader.ReadToEnd();
                lock (paths) { paths.Add(path); if (!bodies.ContainsKey(path)) bodies[path] = request; }
                var version = path == "/api/getProduct";
                var body = Encoding.UTF8.GetBytes(version ? "{\"LatestVersion\": \"1.4.4\"}" : "{\"error\": \"refused\"}");
                context.Response.StatusCode = version ? 200 : Status;
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public int Count { get { lock (paths) return paths.Count; } }

        /// <summary>The body of the first request to the path.</summary>
        public string Body(string path) { lock (paths) return bodies[path]; }

        /// <summary>
        /// Closing the listener ends Serve through the exception GetContext then throws.
        /// </summary>
        public void Dispose() => listener.Close();
    }
}
