// Stand-in for UnityEngine.PlayerPrefs: typed key/values saved to DataPath/playerprefs.json on every change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        /// <summary>
        /// Unity keeps these values in a platform store such as the Windows registry, not in a JSON
        /// file under the data folder.
        /// </summary>
        static string FilePath { get { return Path.Combine(EngineHost.DataPath, "playerprefs.json"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, object>();
                    if (File.Exists(FilePath)) Read(File.ReadAllText(FilePath));
                }
                return values;
            }
        }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }

        /// <summary>
        /// Each Set writes the whole file at once; Unity keeps changes in memory and writes them on
        /// Save or on quit.
        /// </summary>
        static void Set(string key, object value) { Values[key] = value; Save(); }

        /// File form: {"key": {"int": 1}, "key2": {"float": 0.5}, "key3": {"string": "text"}}
        public static void Save()
        {
            var sb = new StringBuilder("{");
            foreach (var kv in Values)
            {
                if (sb.Length > 1) sb.Append(",");
                sb.Append("\n  ").Append(Quote(kv.Key)).Append(": {");
                if (kv.Value is int i) sb.Append("\"int\": ").Append(i.ToString(CultureInfo.InvariantCulture));
                else if (kv.Value is float f) sb.Append("\"float\": ").Append(f.ToString("R", CultureInfo.InvariantCulture));
                else sb.Append("\"string\": ").Append(Quote((string)kv.Value));
                sb.Append("}");
            }
            sb.Append("\n}\n");
            Directory.CreateDirectory(EngineHost.DataPath);
            File.WriteAllText(FilePath, sb.ToString());
        }

        static string Quote(string s)
        {
            var sb = new StringBuilder("\"");
            foreach (var ch in s)
            {
                if (ch == '"' || ch == '\\') sb.Append('\\').Append(ch);
                else if (ch < ' ') sb.Append("\\u").Append(((int)ch).ToString("x4"));
                else sb.Append(ch);
            }
            return sb.Append('"').ToString();
        }

        // Reader for exactly the form written by Save.
        static void Read(string text)
        {
            int p = 0;
            Expect(text, ref p, '{');
            while (Peek(text, ref p) == '"')
            {
                var key = ReadString(text, ref p);
                Expect(text, ref p, ':');
                Expect(text, ref p, '{');
                var kind = ReadString(text, ref p);
                Expect(text, ref p, ':');
                if (kind == "string") values[key] = ReadString(text, ref p);
                else
                {
                    Peek(text, ref p);
                    int start = p;
                    while (p < text.Length && "-+.0123456789eE".IndexOf(text[p]) >= 0) p++;
                    var num = text.Substring(start, p - start);
                    if (kind == "int") values[key] = int.Parse(num, CultureInfo.InvariantCulture);
                    else values[key] = float.Parse(num, CultureInfo.InvariantCulture);
                }
                Expect(text, ref p, '}');
                if (Peek(text, ref p) == ',') p++;
            }
        }
        static char Peek(string s, ref int p)
        {
            while (p < s.Length && char.IsWhiteSpace(s[p])) p++;
            return p < s.Length ? s[p] : '\0';
        }
        static void Expect(string s, ref int p, char c)
        {
            if (Peek(s, ref p) != c) throw new FormatException("playerprefs.json: expected '" + c + "' at " + p);
            p++;
        }
        static string ReadString(string s, ref int p)
        {
            Expect(s, ref p, '"');
            var sb = new StringBuilder();
            while (s[p] != '"')
            {
                if (s[p] == '\\')
                {
                    p++;
                    if (s[p] == 'u') { sb.Append((char)Convert.ToInt32(s.Substring(p + 1, 4), 16)); p += 4; }
                    else sb.Append(s[p]);
                }
                else sb.Append(s[p]);
                p++;
            }
            p++;
            return sb.ToString();
        }
    }
}
