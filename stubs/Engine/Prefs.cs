// Stand-in for Unity's PlayerPrefs (a file under Application.persistentDataPath) and JsonUtility (public fields, infinity kept).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string loadedFrom;
        static Dictionary<string, int> values;

        // Read again whenever the data folder changes (tests give each test its own).
        static Dictionary<string, int> Values
        {
            get
            {
                if (loadedFrom != Application.persistentDataPath) Reload();
                return values;
            }
        }

        static string FilePath { get { return Path.Combine(loadedFrom, "prefs.txt"); } }

        internal static void Reload()
        {
            loadedFrom = Application.persistentDataPath;
            values = new Dictionary<string, int>();
            if (!File.Exists(FilePath)) return;
            foreach (var line in File.ReadAllLines(FilePath))
            {
                int eq = line.LastIndexOf('=');
                if (eq > 0) values[line.Substring(0, eq)] = int.Parse(line.Substring(eq + 1), CultureInfo.InvariantCulture);
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out var v) ? v : defaultValue;
        }

        // Written through at once: the headless host has no application-quit save as Unity does.
        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            Save();
        }

        public static void Save()
        {
            var text = new StringBuilder();
            foreach (var kv in Values) text.Append(kv.Key).Append('=').Append(kv.Value.ToString(CultureInfo.InvariantCulture)).Append('\n');
            Directory.CreateDirectory(loadedFrom);
            File.WriteAllText(FilePath, text.ToString());
        }
    }

    public static class JsonUtility
    {
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
                if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && (f.FieldType == typeof(string) || f.FieldType == typeof(bool)
                    || f.FieldType == typeof(int) || f.FieldType == typeof(float) || f.FieldType == typeof(double)))
                    yield return f;
        }

        // Infinity and NaN are written as the bare words Infinity, -Infinity and NaN, and read back.
        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            var s = new StringBuilder("{");
            foreach (var f in Fields(obj.GetType()))
            {
                if (s.Length > 1) s.Append(',');
                s.Append('"').Append(f.Name).Append("\":");
                object v = f.GetValue(obj);
                if (f.FieldType == typeof(string)) WriteString(s, (string)v ?? "");
                else if (v is bool b) s.Append(b ? "true" : "false");
                else s.Append(((IFormattable)v).ToString(null, CultureInfo.InvariantCulture));
            }
            return s.Append('}').ToString();
        }

        static void WriteString(StringBuilder s, string v)
        {
            s.Append('"');
            foreach (char c in v)
            {
                if (c == '"' || c == '\\') s.Append('\\').Append(c);
                else if (c == '\n') s.Append("\\n");
                else if (c < ' ') s.Append("\\u").Append(((int)c).ToString("x4"));
                else s.Append(c);
            }
            s.Append('"');
        }

        public static object FromJson(string json, Type type)
        {
            var obj = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            var fields = new Dictionary<string, FieldInfo>();
            foreach (var f in Fields(type)) fields[f.Name] = f;
            var r = new Reader { text = json ?? "" };
            r.Expect('{');
            if (!r.Skip('}'))
            {
                do
                {
                    string key = r.String();
                    r.Expect(':');
                    bool quoted;
                    string value = r.Value(out quoted);
                    if (fields.TryGetValue(key, out var f)) f.SetValue(obj, Convert(value, quoted, f.FieldType));
                } while (r.Skip(','));
                r.Expect('}');
            }
            if (r.Skip('\0')) return obj;
            throw new ArgumentException("JSON parse error: text after the object.");
        }

        static object Convert(string value, bool quoted, Type t)
        {
            if (t == typeof(string) && (quoted || value == "null")) return quoted ? value : null;
            if (t == typeof(bool) && !quoted && (value == "true" || value == "false")) return value == "true";
            try
            {
                if (!quoted && t == typeof(int)) return int.Parse(value, CultureInfo.InvariantCulture);
                if (!quoted && t == typeof(float)) return float.Parse(value, CultureInfo.InvariantCulture);
                if (!quoted && t == typeof(double)) return double.Parse(value, CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is FormatException || e is OverflowException) { }
            throw new ArgumentException("JSON parse error: wrong value for a " + t.Name + " field.");
        }

        class Reader
        {
            public string text;
            int pos;

            void White() { while (pos < text.Length && char.IsWhiteSpace(text[pos])) pos++; }

            // True and consumed when the next character is c; '\0' means the end of the text.
            public bool Skip(char c)
            {
                White();
                if (c == '\0') return pos >= text.Length;
                if (pos < text.Length && text[pos] == c) { pos++; return true; }
                return false;
            }

            public void Expect(char c)
            {
                if (!Skip(c)) throw new ArgumentException("JSON parse error: expected '" + c + "' at " + pos + ".");
            }

            public string String()
            {
                Expect('"');
                var s = new StringBuilder();
                while (true)
                {
                    if (pos >= text.Length) throw new ArgumentException("JSON parse error: unterminated string.");
                    char c = text[pos++];
                    if (c == '"') return s.ToString();
                    if (c != '\\') { s.Append(c); continue; }
                    if (pos >= text.Length) throw new ArgumentException("JSON parse error: unterminated string.");
                    char e = text[pos++];
                    switch (e)
                    {
                        case 'n': s.Append('\n'); break;
                        case 't': s.Append('\t'); break;
                        case 'r': s.Append('\r'); break;
                        case 'b': s.Append('\b'); break;
                        case 'f': s.Append('\f'); break;
                        case 'u':
                            if (pos + 4 > text.Length) throw new ArgumentException("JSON parse error: bad escape.");
                            s.Append((char)int.Parse(text.Substring(pos, 4), NumberStyles.HexNumber)); pos += 4; break;
                        default: s.Append(e); break;
                    }
                }
            }

            // A quoted string's text, or the bare word: true, false, null, a number, Infinity, -Infinity, NaN.
            public string Value(out bool quoted)
            {
                White();
                quoted = pos < text.Length && text[pos] == '"';
                if (quoted) return String();
                int start = pos;
                while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || text[pos] == '-' || text[pos] == '+' || text[pos] == '.')) pos++;
                if (pos == start) throw new ArgumentException("JSON parse error: expected a value at " + start + ".");
                return text.Substring(start, pos - start);
            }
        }
    }
}
