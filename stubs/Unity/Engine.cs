// Stand-in for the engine's player loop and runtime services: EngineLoop (host-facing), Time, Application, QualitySettings, coroutines, AsyncOperation, the main thread's synchronisation context.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Drives simulated frames: RunFrame installs the main-thread context and then advances Time,
    /// starts new live behaviours (a Start returning IEnumerator becomes a coroutine), sends
    /// Update, steps coroutines on active objects, sends LateUpdate, advances scene loading, runs
    /// actions posted from any thread, destroys queued objects until none remain and handles a
    /// requested quit. Messages are found by reflection and cached per type and name. A throwing
    /// message or posted action is logged, and the frame goes on.
    /// </summary>
    public static class EngineLoop
    {
        static readonly List<MonoBehaviour> all = new List<MonoBehaviour>();
        static readonly List<Action> posted = new List<Action>();
        static readonly List<Object> doomed = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static int deferDepth;
        internal static readonly List<MonoBehaviour> deferred = new List<MonoBehaviour>();
        static bool quitDone;

        public static bool QuitRequested { get; internal set; }
        public static IEnumerable<MonoBehaviour> Behaviours => all.Where(b => !b.destroyed).ToList();

        /// <summary>The main thread's synchronisation context: an await in script code resumes on the
        /// thread running the frames, in the next frame, as the engine's own context does.</summary>
        public static readonly SynchronizationContext Context = new MainThreadContext();

        sealed class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => EngineLoop.Post(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }

        /// <summary>Runs engine work with the main thread's context in place.</summary>
        public static void OnMainThread(Action work)
        {
            var outer = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(Context);
            try { work(); }
            finally { SynchronizationContext.SetSynchronizationContext(outer); }
        }

        public static void RunFrame() => OnMainThread(Frame);

        static void Frame()
        {
            Time.frameCount++;
            // deltaTime is always 1/30 here and time is frameCount divided by 30, whatever real
            // time passes; the engine measures the real elapsed time.
            Time.deltaTime = 1f / 30f;
            Time.time = (float)(Time.frameCount / 30.0);
            Input.BeginFrame();
            foreach (var b in all.ToArray())
                if (b.live && !b.started && !b.destroyed)
                {
                    b.started = true;
                    if (Send(b, "Start") is IEnumerator routine) b.StartCoroutine(routine);
                }
            Each("Update");
            foreach (var b in all.ToArray())
                if (!b.destroyed && b.go.activeInHierarchy)
                    foreach (var c in b.routines.ToArray()) c.Step();
            Each("LateUpdate");
            SceneManager.Advance();
            Action[] actions;
            lock (posted) { actions = posted.ToArray(); posted.Clear(); }
            foreach (var a in actions)
                try { a(); } catch (Exception e) { Debug.LogError(e); }
            while (doomed.Count > 0)
            {
                var list = doomed.ToArray();
                doomed.Clear();
                foreach (var o in list) DestroyNow(o);
            }
            Input.EndFrame();
            if (QuitRequested) Quit();
        }

        public static void Quit()
        {
            QuitRequested = true;
            if (quitDone) return;
            quitDone = true;
            foreach (var b in Behaviours) Send(b, "OnApplicationQuit");
        }

        internal static void Post(Action a) { lock (posted) posted.Add(a); }
        internal static void Register(MonoBehaviour b) => all.Add(b);
        internal static void QueueDestroy(Object o) { if (o != null) doomed.Add(o); }

        internal static void EndDefer()
        {
            if (--deferDepth > 0) return;
            var list = deferred.ToArray();
            deferred.Clear();
            foreach (var b in list) b.Refresh();
        }

        static void Each(string message)
        {
            foreach (var b in all.ToArray())
                if (b.live && b.started && !b.destroyed) Send(b, message);
        }

        // Engine messages: found by name on the runtime type or its bases (most-derived first), parameterless.
        internal static object Send(MonoBehaviour b, string message)
        {
            var key = (b.GetType(), message);
            if (!messages.TryGetValue(key, out var m))
            {
                for (var t = b.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[key] = m;
            }
            if (m == null) return null;
            try { return m.Invoke(b, null); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); return null; }
        }

        internal static void DestroyNow(Object o)
        {
            if (o == null) return;
            switch (o)
            {
                case GameObject g:
                    foreach (Transform child in g.transform) DestroyNow(child.gameObject);
                    foreach (var c in g.components.ToArray()) Kill(c);
                    g.transform.parentT?.children.Remove(g.transform);
                    g.destroyed = true;
                    GameObject.all.Remove(g);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not allowed.");
                    break;
                case Component c:
                    Kill(c);
                    c.go.components.Remove(c);
                    break;
                default:
                    o.destroyed = true;
                    break;
            }
        }

        static void Kill(Component c)
        {
            if (c is MonoBehaviour b)
            {
                if (b.live) { b.live = false; Send(b, "OnDisable"); }
                if (b.awoken) Send(b, "OnDestroy");
                b.StopAllCoroutines();
                all.Remove(b);
            }
            c.destroyed = true;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; } = 1f / 30f;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Application
    {
        /// <summary>
        /// These values are fixed in this stub: platform is always LinuxPlayer, isEditor is always
        /// false and version is a constant string, whereas the engine reports the player actually
        /// running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static int targetFrameRate { get; set; } = -1;
        public static string version => "1.4.4";
        /// <summary>
        /// Only sets QuitRequested; OnApplicationQuit is sent at the end of the frame that sees the
        /// flag, whereas Unity's Application.Quit shuts the player down itself.
        /// </summary>
        public static void Quit() => EngineLoop.QuitRequested = true;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        int frame;
        float until;
        Coroutine waitFor;
        AsyncOperation operation;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

        bool Ready => Time.frameCount >= frame && Time.time + 1e-4f >= until && (waitFor == null || waitFor.done) && (operation == null || operation.isDone);

        // Runs the routine to its next yield; null/0 resume next frame, WaitForSeconds by Time.time, nested IEnumerators run inline.
        internal void Step()
        {
            if (done || !Ready) return;
            waitFor = null;
            operation = null;
            until = 0f;
            while (true)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogError(e); Finish(); return; }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Finish(); return; }
                    continue;
                }
                frame = Time.frameCount + 1;
                switch (top.Current)
                {
                    case IEnumerator nested: stack.Push(nested); continue;
                    case WaitForSeconds w: until = Time.time + w.seconds; return;
                    case Coroutine c: waitFor = c; return;
                    case AsyncOperation op: operation = op; return;
                    default: return;
                }
            }
        }

        void Finish()
        {
            done = true;
            owner.routines.Remove(this);
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        readonly TaskCompletionSource<bool> source = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        Action<AsyncOperation> handlers;
        bool fired;
        volatile bool done;

        public bool isDone => done;
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        internal Task Task => source.Task;

        public event Action<AsyncOperation> completed
        {
            add
            {
                lock (source)
                    if (!fired) { handlers += value; return; }
                value(this);
            }
            remove { lock (source) handlers -= value; }
        }

        internal void Finish()
        {
            progress = 1f;
            done = true;
            EngineLoop.Post(() =>
            {
                Action<AsyncOperation> h;
                lock (source) { fired = true; h = handlers; handlers = null; }
                h?.Invoke(this);
            });
            source.TrySetResult(true);
        }
    }

    public static class AsyncOperationAwaitableExtensions
    {
        public static TaskAwaiter GetAwaiter(this AsyncOperation operation) => operation.Task.GetAwaiter();
    }
}
