// Stand-in for Unity's scene management (UnityEngine.SceneManagement, UnityEngine.AsyncOperation), written for this project.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal Action run;
        internal int frame;
        Action<AsyncOperation> onDone;

        public bool isDone { get; private set; }
        /// <summary>
        /// This reads 0.9 from the moment the operation is queued until it finishes; in Unity,
        /// progress climbs from 0 during loading and stays at 0.9 while activation is held.
        /// </summary>
        public float progress => isDone ? 1f : 0.9f;
        public bool allowSceneActivation { get; set; } = true;

        // A handler added after completion is called at once, as in Unity.
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else onDone += value; }
            remove { onDone -= value; }
        }

        internal void Finish()
        {
            isDone = true;
            Engine.Try(() => onDone?.Invoke(this));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }
    public enum UnloadSceneOptions { None = 0, UnloadAllEmbeddedSceneObjects = 1 }

    internal sealed class SceneData
    {
        internal string name;
        internal int buildIndex;
        internal bool loaded;
    }

    public struct Scene
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }

        public string name => data?.name;
        public int buildIndex => data == null ? -1 : data.buildIndex;
        public bool isLoaded => data != null && data.loaded;

        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
        public override bool Equals(object o) => o is Scene s && s.data == data;
        public override int GetHashCode() => data == null ? 0 : data.GetHashCode();
    }

    // Loads and unloads finish in the frame loop, in the order asked, at a frame after the call.
    public static class SceneManager
    {
        internal static readonly List<(string name, Action build)> registered = new List<(string, Action)>();
        internal static readonly List<SceneData> loaded = new List<SceneData>();
        internal static readonly List<AsyncOperation> queue = new List<AsyncOperation>();
        internal static SceneData active, building, kept;

        internal static SceneData Current => building ?? active;
        internal static SceneData Kept => kept ??= new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, loaded = true };

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;

        public static int sceneCount => loaded.Count;

        public static Scene GetActiveScene() => new Scene(active);
        public static Scene GetSceneByName(string name) => new Scene(loaded.Find(s => s.name == name));

        public static bool SetActiveScene(Scene scene)
        {
            if (!loaded.Contains(scene.data)) return false;
            active = scene.data;
            return true;
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(sceneName, mode);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(sceneBuildIndex, mode);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            int index = registered.FindIndex(r => r.name == sceneName);
            // A name that is not registered throws here; Unity logs an error and returns null.
            if (index < 0) throw new ArgumentException("Scene '" + sceneName + "' is not registered");
            return LoadSceneAsync(index, mode);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            // An index outside the registered list throws the list's out-of-range exception here;
            // Unity logs an error and returns null.
            var entry = registered[sceneBuildIndex];
            return Queue(() => Load(entry.name, sceneBuildIndex, entry.build, mode));
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(Scene scene) => UnloadSceneAsync(scene, UnloadSceneOptions.None);

        // A scene that is not loaded gives null, as in Unity.
        public static AsyncOperation UnloadSceneAsync(Scene scene, UnloadSceneOptions options)
        {
            SceneData d = scene.data;
            // Unloading the only loaded scene is allowed here; Unity refuses it.
            if (!loaded.Contains(d)) return null;
            // The options argument is not used in this stub; in Unity,
            // UnloadAllEmbeddedSceneObjects also unloads the scene's embedded objects.
            return Queue(() => { if (d.loaded) Unload(d); });
        }

        static AsyncOperation Queue(Action run)
        {
            var op = new AsyncOperation { run = run, frame = Time.frameCount };
            queue.Add(op);
            return op;
        }

        // A load held by allowSceneActivation = false holds the ones after it too.
        internal static void Process()
        {
            while (queue.Count > 0 && queue[0].frame < Time.frameCount && queue[0].allowSceneActivation)
            {
                AsyncOperation op = queue[0];
                queue.RemoveAt(0);
                op.run();
                op.Finish();
            }
        }

        static void Load(string name, int index, Action build, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var s in loaded.ToArray()) Unload(s);
                foreach (var g in GameObject.all.ToArray())
                    if (!g.destroyed && g.transform.parentT is null && g.ownScene != kept) Object.DestroyNow(g);
            }
            var d = new SceneData { name = name, buildIndex = index, loaded = true };
            loaded.Add(d);
            building = d;
            Engine.suspend++;
            try { build(); }
            finally { building = null; Engine.suspend--; }
            Engine.Flush();
            if (active == null) active = d;
            Engine.Try(() => sceneLoaded?.Invoke(new Scene(d), mode));
        }

        static void Unload(SceneData d)
        {
            foreach (var g in GameObject.all.ToArray())
                if (!g.destroyed && g.transform.parentT is null && g.ownScene == d) Object.DestroyNow(g);
            d.loaded = false;
            loaded.Remove(d);
            if (active == d) active = loaded.Count > 0 ? loaded[0] : null;
            Engine.Try(() => sceneUnloaded?.Invoke(new Scene(d)));
        }

        internal static void Reset()
        {
            registered.Clear();
            loaded.Clear();
            queue.Clear();
            active = building = kept = null;
            sceneLoaded = null;
            sceneUnloaded = null;
        }
    }
}
