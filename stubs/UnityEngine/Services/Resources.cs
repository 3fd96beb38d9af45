// Stand-in for UnityEngine.Resources: prefabs from ResourcesRoot/<path>.prefab, blank placeholders for missing art.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            var type = systemTypeInstance ?? typeof(Object);
            var prefab = LoadPrefab(path);
            if (prefab != null)
            {
                if (type.IsInstanceOfType(prefab)) return prefab;
                if (typeof(Component).IsAssignableFrom(type)) return prefab.GetComponent(type);
            }
            // Missing art gives a cached blank of the asked type here, where Unity's
            // Resources.Load returns null.
            if (IsArt(type)) return Placeholder(path, type);
            if (prefab == null) Debug.LogWarning("Resources.Load missing " + path);
            return null;
        }

        /// The cached inactive template for ResourcesRoot/path.prefab, or null when there is no such file.
        internal static GameObject LoadPrefab(string path)
        {
            if (prefabs.TryGetValue(path, out var go) && go != null) return go;
            var file = Path.Combine(EngineHost.ResourcesRoot, path + ".prefab");
            if (!File.Exists(file)) return null;
            go = SceneText.LoadPrefab(file, t => prefabs[path] = t);
            return go;
        }

        internal static bool IsArt(Type t)
        {
            return typeof(Texture).IsAssignableFrom(t) || t == typeof(Sprite) || t == typeof(AudioClip) || t == typeof(Material);
        }

        /// A blank object of that type named after the path's last part.
        internal static Object Placeholder(string path, Type type)
        {
            if (type == typeof(Texture)) type = typeof(Texture2D);
            var key = type.Name + ":" + path;
            if (placeholders.TryGetValue(key, out var o)) return o;
            o = type == typeof(AudioClip) ? AudioClip.Create("", 44100, 1, 44100, false) : (Object)Activator.CreateInstance(type, true);
            o.name = path.Substring(path.LastIndexOf('/') + 1);
            if (o is Sprite sp) sp.Init(Texture2D.Blank(o.name), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            placeholders[key] = o;
            return o;
        }
    }
}
