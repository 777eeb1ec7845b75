// Stand-in for Unity's PlayerPrefs (a file under Application.persistentDataPath) and JsonUtility (public fields, infinity kept).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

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

        static void Reload()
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

        // Kept in memory until Save, which the player also calls when it ends, as Unity saves on quit.
        public static void SetInt(string key, int value)
        {
            Values[key] = value;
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
        // Public fields only; infinity goes out as "Infinity" and comes back.
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals };

        public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), options); }

        // As Unity does, the object is made without running a constructor that takes arguments.
        public static object FromJson(string json, Type type)
        {
            var obj = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
            using (var doc = JsonDocument.Parse(json))
                foreach (var p in doc.RootElement.EnumerateObject())
                {
                    var f = type.GetField(p.Name);
                    if (f != null) f.SetValue(obj, p.Value.Deserialize(f.FieldType, options));
                }
            return obj;
        }
    }
}
