// Host hooks of the headless engine stand-in (not Unity API): paths, frame loop, scene loading, lifecycle bookkeeping.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static string ResourcesRoot { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "src", "Resources");
        public static string ScenesRoot { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "src", "Scenes");
        public static string DataPath { get; set; } = Path.Combine(Path.GetTempPath(), "cranegame-data");
        public static string DeviceId { get; set; } = "headless-device-0001";
        public static bool QuitRequested { get; set; }

        internal static int buildDepth;
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();

        internal sealed class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float at, rate;
        }

        // ---- scene roots ----
        /// Live root objects: the active scene's plus those kept by DontDestroyOnLoad.
        public static IEnumerable<GameObject> RootObjects { get { return roots.Where(r => !r.destroyed).ToArray(); } }
        internal static void AddRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
        internal static void RemoveRoot(GameObject go) { roots.Remove(go); }
        internal static int RootIndex(GameObject go) { return roots.IndexOf(go); }

        /// A tree built while buildDepth > 0 (scene, prefab, clone) becomes part of the scene and is awakened.
        internal static void Publish(GameObject root)
        {
            foreach (var go in root.transform.SelfAndDescendants()) go.isAsset = false;
            if (root.transform.parent == null) AddRoot(root);
            RefreshActive(root);
        }

        // ---- lifecycle ----
        internal static void RefreshActive(GameObject go)
        {
            if (go.isAsset || go.destroyed) return;
            foreach (var c in go.components.ToArray()) RefreshComponent(c);
            foreach (var child in go.transform.children.ToArray()) RefreshActive(child.gameObject);
        }

        internal static void RefreshComponent(Component c)
        {
            var mb = c as MonoBehaviour;
            var go = c.gameObject;
            if (mb == null || mb.destroyed || go.isAsset) return;
            bool goLive = go.Live;
            if (goLive && !mb.awoken)
            {
                mb.awoken = true;
                Messages.Send(mb, "Awake");
                if (mb.destroyed) return;
                goLive = go.Live;
            }
            bool want = goLive && mb.enabled;
            if (want && !mb.live)
            {
                mb.live = true;
                live.Add(mb);
                if (!mb.started && !pendingStart.Contains(mb)) pendingStart.Add(mb);
                Messages.Send(mb, "OnEnable");
            }
            else if (!want && mb.live)
            {
                mb.live = false;
                live.Remove(mb);
                Messages.Send(mb, "OnDisable");
            }
            if (!go.Live) StopCoroutines(mb);
        }

        static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (var co in coroutines.ToArray())
                if (ReferenceEquals(co.owner, mb)) co.Stop();
        }

        internal static void QueueDestroy(Object obj, float at) { destroyQueue.Add(new KeyValuePair<Object, float>(obj, at)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go) DestroyTree(go);
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb) Retire(mb, true);
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            var all = go.transform.SelfAndDescendants().ToList();
            var behaviours = all.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
            foreach (var mb in behaviours) Retire(mb, false);
            foreach (var mb in behaviours) Retire(mb, true);
            foreach (var g in all)
            {
                g.destroyed = true;
                foreach (var c in g.components) c.destroyed = true;
            }
            var p = go.transform.parentTransform;
            if (p != null) p.children.Remove(go.transform);
            roots.Remove(go);
        }

        /// Sends OnDisable (first pass) or stops its work and sends OnDestroy (second pass).
        static void Retire(MonoBehaviour mb, bool destroy)
        {
            if (mb.live)
            {
                mb.live = false;
                live.Remove(mb);
                Messages.Send(mb, "OnDisable");
            }
            if (!destroy) return;
            StopCoroutines(mb);
            invokes.RemoveAll(i => ReferenceEquals(i.owner, mb));
            pendingStart.Remove(mb);
            if (mb.awoken && !mb.destroyed) Messages.Send(mb, "OnDestroy");
        }

        // ---- scenes ----
        static readonly List<string> sceneOrder = new List<string> { "InitScene", "ContentsScene", "NetworkGameScene_rebuild" };
        static string pendingScene;
        internal static string activeScene = "";

        internal static List<string> SceneList()
        {
            if (Directory.Exists(ScenesRoot))
                foreach (var f in Directory.GetFiles(ScenesRoot, "*.scene").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n, StringComparer.Ordinal))
                    if (!sceneOrder.Contains(f)) sceneOrder.Add(f);
            return sceneOrder;
        }
        internal static int SceneIndex(string name) { return SceneList().IndexOf(name); }
        internal static void RequestScene(string name) { pendingScene = name; }
        internal static void RequestScene(int index)
        {
            var list = SceneList();
            if (index < 0 || index >= list.Count) Debug.LogError("Scene with build index " + index + " couldn't be loaded.");
            else pendingScene = list[index];
        }

        /// Loads the first scene at once (Awake/OnEnable now, Start on the first frame).
        public static void LoadFirstScene(string name) { LoadSceneNow(name); }

        static void LoadSceneNow(string name)
        {
            var file = Path.Combine(ScenesRoot, name + ".scene");
            if (!File.Exists(file))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            var survivors = new List<GameObject>();
            foreach (var root in roots.ToArray())
                if (root.dontDestroy) survivors.Add(root);
                else DestroyNow(root);
            activeScene = name;
            SceneText.LoadScene(file);
            int index = SceneIndex(name);
            foreach (var root in survivors)
                foreach (var go in root.transform.SelfAndDescendants(false).ToList())
                    foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
                        if (mb.live) Messages.Send(mb, "OnLevelWasLoaded", index);
        }

        // ---- frame loop ----
        public static void RunFrame()
        {
            Time.BeginFrame();
            if (pendingScene != null) { var s = pendingScene; pendingScene = null; LoadSceneNow(s); }
            RunStarts();
            int steps = Time.FixedSteps();
            for (int i = 0; i < steps; i++)
            {
                Time.BeginFixed();
                Broadcast("FixedUpdate");
                ResumeCoroutines(Coroutine.Wait.Fixed);
                Time.EndFixed();
            }
            Broadcast("Update");
            ResumeCoroutines(Coroutine.Wait.Frame);
            RunInvokes();
            Broadcast("LateUpdate");
            ResumeCoroutines(Coroutine.Wait.EndOfFrame);
            AudioSource.Hear();
            // Queued destroys that are due run only here, after the end-of-frame coroutines. Unity
            // destroys such objects before rendering, so in Unity a WaitForEndOfFrame coroutine no
            // longer sees them alive.
            foreach (var d in destroyQueue.ToArray())
                if (d.Value <= Time.time) { destroyQueue.Remove(d); DestroyNow(d.Key); }
            if (pendingScene != null) { var s = pendingScene; pendingScene = null; LoadSceneNow(s); }
        }

        /// Runs frames in real time, about 60 a second, for the given number of seconds.
        public static void RunFor(float seconds)
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            long frame = 0;
            while (sw.Elapsed.TotalSeconds < seconds && !QuitRequested)
            {
                RunFrame();
                frame++;
                double wait = frame / 60.0 - sw.Elapsed.TotalSeconds;
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(Math.Max(0, Math.Min(wait, seconds - sw.Elapsed.TotalSeconds + 0.001))));
            }
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 10 && pendingStart.Count > 0; pass++)
            {
                bool any = false;
                foreach (var mb in pendingStart.ToArray())
                {
                    if (mb.destroyed) { pendingStart.Remove(mb); continue; }
                    if (!mb.live || Dying(mb)) continue;
                    pendingStart.Remove(mb);
                    mb.started = true;
                    any = true;
                    Messages.Send(mb, "Start");
                }
                if (!any) break;
            }
        }

        /// Destroyed later this frame: Unity never starts such a behaviour.
        static bool Dying(MonoBehaviour mb)
        {
            foreach (var d in destroyQueue)
            {
                if (d.Value > Time.time) continue;
                if (ReferenceEquals(d.Key, mb)) return true;
                for (var t = mb.transform; t != null; t = t.parentTransform)
                    if (ReferenceEquals(t.gameObject, d.Key)) return true;
            }
            return false;
        }

        static void Broadcast(string message)
        {
            foreach (var mb in live.ToArray())
                if (mb.live && mb.started && !mb.destroyed && Messages.Has(mb, message)) Messages.Send(mb, message);
        }

        static void ResumeCoroutines(Coroutine.Wait phase)
        {
            foreach (var co in coroutines.ToArray())
                if (co.Ready(phase)) co.Step();
        }

        static void RunInvokes()
        {
            foreach (var inv in invokes.ToArray())
            {
                if (inv.at > Time.time || !invokes.Contains(inv)) continue;
                if (inv.owner.destroyed) { invokes.Remove(inv); continue; }
                if (inv.rate > 0) inv.at += inv.rate; else invokes.Remove(inv);
                if (!Messages.Send(inv.owner, inv.method))
                    Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
            }
        }

        /// Sends a message to every live behaviour (used for OnApplicationQuit/OnApplicationPause).
        internal static void SendToAll(string message, object arg = null, bool hasArg = false)
        {
            foreach (var mb in live.ToArray())
                if (mb.live && !mb.destroyed) Messages.Send(mb, message, arg, hasArg);
        }

        // ---- types ----
        static bool referencesLoaded;
        /// Loads the game's assemblies beside the program (the game's code need not be referenced by the player).
        static void LoadReferencedAssemblies()
        {
            if (referencesLoaded) return;
            referencesLoaded = true;
            var loaded = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
            foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
            {
                var name = Path.GetFileNameWithoutExtension(file);
                if (loaded.Contains(name) || name.StartsWith("System.") || name.StartsWith("Microsoft.")) continue;
                try { Assembly.Load(AssemblyName.GetAssemblyName(file)); }
                catch (Exception) { }
            }
        }

        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        /// A component type by short name over the loaded assemblies (a Component-derived type is preferred).
        public static Type FindType(string shortName)
        {
            if (typeCache.TryGetValue(shortName, out var found)) return found;
            LoadReferencedAssemblies();
            Type fallback = null;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types)
                {
                    if (t.Name != shortName && t.FullName != shortName) continue;
                    if (typeof(Component).IsAssignableFrom(t)) { found = t; break; }
                    if (fallback == null) fallback = t;
                }
                if (found != null) break;
            }
            found = found ?? fallback;
            typeCache[shortName] = found;
            return found;
        }
    }
}
