// Stand-in for Unity's scene and prefab files: reader of the plain text form (DESIGN.md "Prefabs and scenes in plain
// text"): one object a line, 2 spaces of indent per level, "!" = starts inactive, "name: Comp1 Comp2",
// ".field = value" / "Comp.field = value" lines set a member on the object above, "#" + space starts a comment;
// an event's value "PATH Comp.Method" is the inspector's call of a public method on a component at PATH.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    internal static class SceneText
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Regex fieldLine = new Regex(@"^(?:([A-Za-z_]\w*))?\.([A-Za-z_]\w*)\s*=\s*(.*)$");

        sealed class Assign
        {
            public GameObject go;
            public string comp, member, value, where;
        }

        internal static void LoadScene(string file)
        {
            List<GameObject> roots;
            EngineHost.buildDepth++;
            try { roots = Build(File.ReadAllText(file), file, null); }
            finally { EngineHost.buildDepth--; }
            foreach (var root in roots) EngineHost.Publish(root);
        }

        internal static GameObject LoadPrefab(string file, Action<GameObject> cache)
        {
            return ParsePrefab(File.ReadAllText(file), file, cache);
        }

        /// Builds an inactive template (never awakened, not in the scene); the text must have one root object.
        internal static GameObject ParsePrefab(string text, string source, Action<GameObject> cache)
        {
            EngineHost.buildDepth++;
            try
            {
                var roots = Build(text, source, cache);
                if (roots.Count != 1) Debug.LogWarning(source + ": a prefab needs exactly one root object, found " + roots.Count);
                return roots.FirstOrDefault();
            }
            finally { EngineHost.buildDepth--; }
        }

        static List<GameObject> Build(string text, string source, Action<GameObject> cache)
        {
            var roots = new List<GameObject>();
            var stack = new List<GameObject>();
            var assigns = new List<Assign>();
            GameObject last = null;
            var lines = text.Replace("\r", "").Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                var where = source + ":" + (i + 1);
                var raw = StripComment(lines[i]);
                var content = raw.Trim();
                if (content.Length == 0) continue;
                var m = fieldLine.Match(content);
                if (m.Success)
                {
                    if (last == null) { Debug.LogError(where + ": field line before any object"); continue; }
                    assigns.Add(new Assign { go = last, comp = m.Groups[1].Success ? m.Groups[1].Value : null, member = m.Groups[2].Value, value = m.Groups[3].Value, where = where });
                    continue;
                }
                int level = (raw.Length - raw.TrimStart(' ').Length) / 2;
                if (level > stack.Count) { Debug.LogError(where + ": indent deeper than one level below the object above"); level = stack.Count; }
                bool inactive = content.StartsWith("!");
                if (inactive) content = content.Substring(1);
                int colon = content.IndexOf(':');
                var name = (colon < 0 ? content : content.Substring(0, colon)).Trim();
                var go = new GameObject(name);
                go.activeSelfFlag = !inactive;
                if (level == 0) roots.Add(go);
                else go.transform.AttachRaw(stack[level - 1].transform);
                stack.RemoveRange(level, stack.Count - level);
                stack.Add(go);
                last = go;
                if (colon < 0) continue;
                foreach (var compName in content.Substring(colon + 1).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var type = EngineHost.FindType(compName);
                    // An unknown component name is dropped with an error, whereas Unity keeps a
                    // missing-script entry in its place on the object.
                    if (type == null || !typeof(Component).IsAssignableFrom(type)) { Debug.LogError(where + ": unknown component " + compName); continue; }
                    // A second component of a type already on the object is skipped, unlike Unity,
                    // which allows several components of one type unless the class forbids it.
                    if (go.components.Any(c => c.GetType() == type)) continue;
                    try { go.AddComponent(type); }
                    catch (Exception e) { Debug.LogError(where + ": " + compName + ": " + (e.InnerException ?? e).Message); }
                }
            }
            if (cache != null && roots.Count > 0) cache(roots[0]);
            var assigned = new HashSet<string>();
            foreach (var a in assigns)
            {
                try { Apply(a, assigned); }
                catch (Exception e) { Debug.LogError(a.where + ": ." + a.member + " = " + a.value + ": " + (e.InnerException ?? e).Message); }
            }
            foreach (var root in roots) BindByName(root, assigned);
            return roots;
        }

        /// "#" at the line start or after a blank, followed by a blank or the line end, outside quotes.
        static string StripComment(string line)
        {
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (c == '\\' && quoted) { i++; continue; }
                if (c == '"') quoted = !quoted;
                else if (c == '#' && !quoted && (i == 0 || char.IsWhiteSpace(line[i - 1])) && (i + 1 == line.Length || char.IsWhiteSpace(line[i + 1])))
                    return line.Substring(0, i);
            }
            return line;
        }

        static string Key(object target, string member) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(target) + "." + member; }

        static void Apply(Assign a, HashSet<string> assigned)
        {
            IEnumerable<object> targets = a.comp == null
                ? a.go.components.Cast<object>().Concat(new object[] { a.go })
                : a.go.components.Where(c => IsNamed(c.GetType(), a.comp));
            foreach (var target in targets)
            {
                var member = FindMember(target.GetType(), a.member);
                if (member == null) continue;
                if (member is FieldInfo f) f.SetValue(target, Convert(a.value, f.FieldType, a.go, a.where));
                else
                {
                    var p = (PropertyInfo)member;
                    p.SetValue(target, Convert(a.value, p.PropertyType, a.go, a.where));
                }
                assigned.Add(Key(target, a.member));
                return;
            }
            Debug.LogError(a.where + ": no component of '" + a.go.name + "' has a member " + (a.comp != null ? a.comp + "." : ".") + a.member);
        }

        static bool IsNamed(Type t, string name)
        {
            for (; t != null; t = t.BaseType) if (t.Name == name) return true;
            return false;
        }

        static MemberInfo FindMember(Type type, string name)
        {
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                var f = t.GetField(name, Declared);
                if (f != null && !f.IsInitOnly && !f.IsLiteral) return f;
                var p = t.GetProperty(name, Declared);
                if (p != null && p.GetIndexParameters().Length == 0 && p.GetSetMethod(true) != null) return p;
            }
            return null;
        }

        // ---- values ----
        static object Convert(string text, Type type, GameObject at, string where)
        {
            text = text.Trim();
            if (text == "null") return null;
            var elem = type.IsArray ? type.GetElementType()
                : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            if (elem != null)
            {
                var parts = text.StartsWith("[") && text.EndsWith("]") ? SplitTop(text.Substring(1, text.Length - 2)) : new List<string> { text };
                var items = parts.Select(p => Convert(p, elem, at, where)).ToList();
                if (type.IsArray)
                {
                    var arr = Array.CreateInstance(elem, items.Count);
                    for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                    return arr;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in items) list.Add(item);
                return list;
            }
            if (text.StartsWith("\"") && text.EndsWith("\"") && text.Length >= 2)
            {
                var s = Unquote(text);
                if (type == typeof(string) || type == typeof(object)) return s;
                text = s;
            }
            if (text.StartsWith("@"))
            {
                var asset = Resources.Load(text.Substring(1), typeof(Object).IsAssignableFrom(type) ? type : typeof(Object));
                if (asset == null) Debug.LogError(where + ": no asset " + text);
                return asset;
            }
            if (type == typeof(string) || type == typeof(object)) return text;
            if (type == typeof(bool)) return bool.Parse(text);
            if (type.IsEnum) return Enum.Parse(type, text.Replace('|', ','), true);
            if (type.IsPrimitive || type == typeof(decimal))
                return System.Convert.ChangeType(text.TrimEnd('f', 'F'), type, CultureInfo.InvariantCulture);
            if (type == typeof(Color) || type == typeof(Color32))
            {
                var c = text.StartsWith("#") ? HexColor(text) : ToColor(Numbers(text));
                return type == typeof(Color) ? (object)c : (Color32)c;
            }
            if (type == typeof(Vector2)) { var n = Numbers(text); return new Vector2(n[0], n[1]); }
            if (type == typeof(Vector3)) { var n = Numbers(text); return new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0); }
            if (type == typeof(Quaternion))
            {
                var n = Numbers(text);
                return n.Length == 4 ? new Quaternion(n[0], n[1], n[2], n[3]) : Quaternion.Euler(n[0], n[1], n[2]);
            }
            if (type == typeof(Rect)) { var n = Numbers(text); return new Rect(n[0], n[1], n[2], n[3]); }
            if (typeof(Events.UnityEventBase).IsAssignableFrom(type))
            {
                int space = text.LastIndexOf(' '), dot = text.LastIndexOf('.');
                if (space < 0 || dot < space) throw new ArgumentException("an event takes PATH Component.Method");
                var path = text.Substring(0, space).Trim();
                var t = path.StartsWith("/") ? FindFromRoot(at, path) : at.transform.Find(path);
                if (t == null) throw new ArgumentException("no object at path " + path);
                var compName = text.Substring(space + 1, dot - space - 1);
                var target = t.gameObject.components.FirstOrDefault(c => IsNamed(c.GetType(), compName));
                if (target == null) throw new ArgumentException("'" + t.name + "' has no " + compName);
                var ev = (Events.UnityEventBase)Activator.CreateInstance(type);
                ev.AddPersistentCall(target, text.Substring(dot + 1));
                return ev;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                var t = text.StartsWith("/") ? FindFromRoot(at, text) : at.transform.Find(text);
                if (t == null) throw new ArgumentException("no object at path " + text);
                if (type.IsAssignableFrom(typeof(GameObject))) return t.gameObject;
                var comp = t.gameObject.GetComponent(type);
                if (comp == null) throw new ArgumentException("'" + t.name + "' has no " + type.Name);
                return comp;
            }
            throw new ArgumentException("cannot read a " + type.Name);
        }

        static Transform FindFromRoot(GameObject at, string path)
        {
            var root = at.transform.root;
            var parts = path.TrimStart('/').Split(new[] { '/' }, 2);
            if (root.name != parts[0]) return null;
            return parts.Length == 1 ? root : root.Find(parts[1]);
        }

        static float[] Numbers(string text)
        {
            return text.Trim('(', ')', ' ').Split(',').Select(s => float.Parse(s.Trim().TrimEnd('f', 'F'), CultureInfo.InvariantCulture)).ToArray();
        }
        static Color ToColor(float[] n) { return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1f); }
        static Color HexColor(string text)
        {
            var h = text.Substring(1);
            Func<int, float> at = i => System.Convert.ToInt32(h.Substring(i, 2), 16) / 255f;
            return new Color(at(0), at(2), at(4), h.Length >= 8 ? at(6) : 1f);
        }

        static string Unquote(string text)
        {
            var sb = new StringBuilder();
            for (int i = 1; i < text.Length - 1; i++)
            {
                char c = text[i];
                if (c == '\\' && i + 1 < text.Length - 1)
                {
                    c = text[++i];
                    sb.Append(c == 'n' ? '\n' : c == 't' ? '\t' : c);
                }
                else sb.Append(c);
            }
            return sb.ToString();
        }

        /// Splits at commas outside quotes, parentheses and brackets.
        static List<string> SplitTop(string s)
        {
            var parts = new List<string>();
            int depth = 0, start = 0;
            bool quoted = false;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (quoted) { if (c == '\\') i++; else if (c == '"') quoted = false; continue; }
                if (c == '"') quoted = true;
                else if (c == '(' || c == '[') depth++;
                else if (c == ')' || c == ']') depth--;
                else if (c == ',' && depth == 0) { parts.Add(s.Substring(start, i - start)); start = i + 1; }
            }
            var lastPart = s.Substring(start);
            if (lastPart.Trim().Length > 0 || parts.Count > 0) parts.Add(lastPart);
            return parts;
        }

        // ---- binding by name ----
        /// A null public or [SerializeField] GameObject/Component field without a line of its own takes the
        /// descendant named like the field (also without a leading '_').
        static void BindByName(GameObject root, HashSet<string> assigned)
        {
            // Unity has no such binding: a serialized reference the scene leaves empty stays null
            // there. Here a null field with no field line of its own takes the first match found
            // breadth-first among the descendants by name. For example, a field _door takes a
            // child named _door that has the field's type, else one named door.
            foreach (var go in root.transform.SelfAndDescendants())
                foreach (var comp in go.components)
                {
                    if (comp is Transform) continue;
                    for (var t = comp.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                        foreach (var f in t.GetFields(Declared))
                        {
                            var ft = f.FieldType;
                            if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                            if (ft != typeof(GameObject) && !typeof(Component).IsAssignableFrom(ft)) continue;
                            if (assigned.Contains(Key(comp, f.Name)) || (f.GetValue(comp) as Object) != null) continue;
                            var value = FindNamed(go, f.Name, ft) ?? (f.Name.StartsWith("_") ? FindNamed(go, f.Name.TrimStart('_'), ft) : null);
                            if (value != null) f.SetValue(comp, value);
                        }
                }
        }

        static Object FindNamed(GameObject go, string name, Type type)
        {
            var queue = new Queue<Transform>(go.transform.children);
            while (queue.Count > 0)
            {
                var t = queue.Dequeue();
                if (t.gameObject.name == name)
                {
                    Object v = type == typeof(GameObject) ? t.gameObject : (Object)t.gameObject.GetComponent(type);
                    if (v != null) return v;
                }
                foreach (var c in t.children) queue.Enqueue(c);
            }
            return null;
        }
    }
}
