// Stand-in for the engine's scene management: scenes the host registers by name and builds over frames.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal sealed class SceneData
    {
        internal string name;
        internal bool loaded;
    }

    public struct Scene
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public string name => data?.name;
        public bool isLoaded => data != null && data.loaded;
        public GameObject[] GetRootGameObjects()
        {
            var d = data;
            return GameObject.all.Where(g => g.transform.parentT == null && g.sceneData == d).ToArray();
        }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<SceneData> scenes = new List<SceneData> { new SceneData { name = "Untitled", loaded = true } };
        static readonly List<(SceneData scene, AsyncOperation op, LoadSceneMode mode, Action build)> loads = new List<(SceneData, AsyncOperation, LoadSceneMode, Action)>();
        static SceneData active = scenes[0], building;

        internal static SceneData Current => building ?? active;

        public static void RegisterScene(string name, Action build) => builders[name] = build;

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!builders.TryGetValue(sceneName, out var build))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation();
            var data = new SceneData { name = sceneName };
            scenes.Add(data);
            loads.Add((data, op, mode, build));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.isLoaded || scenes.Count(s => s.loaded) < 2) return null;
            var op = new AsyncOperation();
            // The scene's root objects are queued for destruction and the operation finishes
            // before this returns, while Unity's unload completes over later frames.
            Unload(scene.data, false);
            op.Finish();
            return op;
        }

        public static Scene GetSceneByName(string name) => new Scene(scenes.LastOrDefault(s => s.name == name));
        public static Scene GetActiveScene() => new Scene(active);

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            active = scene.data;
            return true;
        }

        static void Unload(SceneData data, bool now)
        {
            foreach (var g in new Scene(data).GetRootGameObjects())
                if (now) EngineLoop.DestroyNow(g); else Object.Destroy(g);
            data.loaded = false;
            scenes.Remove(data);
            if (active == data) active = scenes.FirstOrDefault(s => s.loaded);
        }

        // Called once a frame: progress rises to 0.9, then (with allowSceneActivation) the scene is built and the operation finishes.
        internal static void Advance()
        {
            foreach (var l in loads.ToArray())
            {
                l.op.progress = Math.Min(0.9f, l.op.progress + 0.5f);
                if (l.op.progress < 0.9f || !l.op.allowSceneActivation) continue;
                loads.Remove(l);
                if (l.mode == LoadSceneMode.Single)
                    foreach (var s in scenes.Where(s => s.loaded).ToArray()) Unload(s, true);
                building = l.scene;
                EngineLoop.deferDepth++;
                try { l.build(); }
                catch (Exception e) { Debug.LogError(e); }
                finally { building = null; }
                l.scene.loaded = true;
                if (l.mode == LoadSceneMode.Single || active == null) active = l.scene;
                EngineLoop.EndDefer();
                l.op.Finish();
            }
        }
    }
}
