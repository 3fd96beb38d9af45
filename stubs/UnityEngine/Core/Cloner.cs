// Stand-in for Unity's Instantiate: deep clone of a GameObject tree, copying serialized fields and re-pointing
// references into the cloned tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engine = typeof(Object).Assembly;

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null) return original.ShallowCopy();

            var map = new Dictionary<object, object>(RefComparer<object>.Instance);
            GameObject clone;
            EngineHost.buildDepth++;
            try
            {
                clone = CloneTree(srcGo, map);
                foreach (var pair in new List<KeyValuePair<object, object>>(map))
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
            }
            finally { EngineHost.buildDepth--; }
            clone.name = srcGo.name + "(Clone)";

            var src = srcGo.transform;
            var t = clone.transform;
            if (parent == null && src.parent != null) { t.localPosition = src.position; t.localRotation = src.rotation; t.localScale = src.lossyScale; }
            if (parent != null)
            {
                t.AttachRaw(parent);
                if (worldStays && !pos.HasValue) { t.position = src.position; t.rotation = src.rotation; }
            }
            if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
            if (parent == null || !parent.gameObject.isAsset) EngineHost.Publish(clone);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go.activeSelfFlag = src.activeSelfFlag;
            map[src] = go;
            ((RectTransform)go.transform).CopyFrom((RectTransform)src.transform);
            map[src.transform] = go.transform;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(go);
                if (c is Behaviour b) ((Behaviour)copy).enabledFlag = b.enabledFlag;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in src.transform.children)
                CloneTree(child.gameObject, map).transform.AttachRaw(go.transform);
            return go;
        }

        /// Copies what Unity would serialize: public and [SerializeField] fields of game types, all fields of engine types.
        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth = 0)
        {
            for (var t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == engine;
                foreach (var f in t.GetFields(Declared))
                {
                    if (f.IsLiteral || f.IsNotSerialized) continue;
                    if (!engineType && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))) continue;
                    if (CloneValue(f.GetValue(src), engineType, map, depth, out var v)) f.SetValue(dst, v);
                }
            }
        }

        static bool CloneValue(object v, bool engineOwner, Dictionary<object, object> map, int depth, out object result)
        {
            result = v;
            // A struct is copied whole here, so its private and non-serialized fields come along
            // with it. Object and list references inside the struct are neither remapped to the
            // cloned tree nor given copies of their own. Unity instead serializes a [Serializable]
            // struct field by field, so the clone gets only the serialized fields, with its own
            // lists and with references remapped.
            if (v == null || v is string || v is ValueType) return true;
            if (v is Object o)
            {
                if (map.TryGetValue(o, out var mapped)) result = mapped;
                return true;
            }
            if (v is Delegate || v is IDictionary || depth > 6) return false;
            var type = v.GetType();
            var cloneMethod = type.GetMethod("CloneForInstantiate", BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
            if (cloneMethod != null)
            {
                result = cloneMethod.Invoke(v, null);
                if (result is Events.UnityEventBase e) e.RemapTargets(o => map.TryGetValue(o, out var m) ? (Object)m : o);
                return true;
            }
            if (v is Array arr)
            {
                var copy = Array.CreateInstance(type.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++)
                    copy.SetValue(CloneValue(arr.GetValue(i), engineOwner, map, depth + 1, out var e) ? e : arr.GetValue(i), i);
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)v)
                    list.Add(CloneValue(item, engineOwner, map, depth + 1, out var e) ? e : item);
                result = list;
                return true;
            }
            bool systemType = type.Assembly == typeof(object).Assembly || (type.Namespace ?? "").StartsWith("System");
            if (type.IsSerializable && !systemType && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                var copy = Activator.CreateInstance(type, true);
                CopyFields(v, copy, map, depth + 1);
                result = copy;
                return true;
            }
            return engineOwner;
        }
    }
}
