// Stand-in for UnityEngine.AssetBundle. A bundle file is a prefab text file (DESIGN.md "Prefabs and scenes in plain
// text") whose root object's direct children are the assets, each found by its object name. Art asked for by a type
// (Sprite, Texture2D, AudioClip, Material) that is not a child is a blank placeholder of that name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        GameObject root;
        AssetBundle() { }

        internal static AssetBundle FromText(string text, string url)
        {
            var b = new AssetBundle { name = Path.GetFileNameWithoutExtension(new Uri(url, UriKind.RelativeOrAbsolute).IsAbsoluteUri ? new Uri(url).AbsolutePath : url) };
            b.root = SceneText.ParsePrefab(text, url, null);
            return b;
        }

        GameObject Child(string name)
        {
            if (root == null || name == null) return null;
            var shortName = Path.GetFileNameWithoutExtension(name);
            foreach (Transform t in root.transform)
                if (string.Equals(t.gameObject.name, shortName, StringComparison.OrdinalIgnoreCase)) return t.gameObject;
            return null;
        }

        public bool Contains(string name) { return Child(name) != null; }
        public string[] GetAllAssetNames() { return root == null ? new string[0] : root.transform.children.Select(t => t.gameObject.name.ToLowerInvariant()).ToArray(); }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
        public Object LoadAsset(string name, Type type)
        {
            var go = Child(name);
            if (go != null)
            {
                if (type.IsInstanceOfType(go)) return go;
                if (typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            }
            if (Resources.IsArt(type)) return Resources.Placeholder(name, type);
            return null;
        }
        public Object[] LoadAllAssets() { return root == null ? new Object[0] : root.transform.children.Select(t => (Object)t.gameObject).ToArray(); }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects && root != null) EngineHost.DestroyNow(root);
            root = null;
            destroyed = true;
        }
    }
}
