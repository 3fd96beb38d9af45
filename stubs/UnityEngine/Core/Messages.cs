// Stand-in for Unity's message dispatch: finds Awake/Update/... by name on the runtime type, any accessibility.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        /// The most-derived method with that name taking argCount parameters (argCount 1 also accepts 0).
        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (cache.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == argCount || (argCount == 1 && n == 0)) { found = m; break; }
                }
                if (found != null) break;
            }
            cache[key] = found;
            return found;
        }

        /// Calls the message if the behaviour has it (an IEnumerator result runs as a coroutine); an exception is logged. Returns whether a receiver existed.
        internal static bool Send(MonoBehaviour target, string name, object arg = null, bool hasArg = false)
        {
            var m = Find(target.GetType(), name, arg != null || hasArg ? 1 : 0);
            if (m == null) return false;
            try
            {
                var result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (result is System.Collections.IEnumerator routine) target.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return true;
        }

        internal static bool Has(MonoBehaviour target, string name) { return Find(target.GetType(), name, 0) != null; }
    }
}
