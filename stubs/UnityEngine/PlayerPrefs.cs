/*
 * Stand-in for UnityEngine.PlayerPrefs: int, float and string values by key, kept in memory and
 * written by Save to playerprefs.json in Application.persistentDataPath, from where the first use
 * after a start (or after Engine.Reset) reads them back. A key holds one type at a time.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null) s_Values = Read();
                return s_Values;
            }
        }

        /// <summary>The file keeps each kind apart, so that a float stays a float: {"int":{..},"float":{..},"string":{..}}.</summary>
        static Dictionary<string, object> Read()
        {
            var values = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return values;
            using (var doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
            {
                foreach (var kind in doc.RootElement.EnumerateObject())
                {
                    foreach (var p in kind.Value.EnumerateObject())
                    {
                        if (kind.Name == "int") values[p.Name] = p.Value.GetInt32();
                        else if (kind.Name == "float") values[p.Name] = p.Value.GetSingle();
                        else values[p.Name] = p.Value.GetString();
                    }
                }
            }
            return values;
        }

        public static void Save()
        {
            var file = new Dictionary<string, Dictionary<string, object>>
            {
                { "int", new Dictionary<string, object>() },
                { "float", new Dictionary<string, object>() },
                { "string", new Dictionary<string, object>() }
            };
            foreach (var kv in Values)
                file[kv.Value is int ? "int" : kv.Value is float ? "float" : "string"][kv.Key] = kv.Value;
            File.WriteAllText(FilePath, JsonSerializer.Serialize(file));
        }

        /// <summary>Forgets the values in memory, as a restart does; the next use reads the file again.</summary>
        internal static void Forget() { s_Values = null; }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteKey(string key) { Values.Remove(key); }

        public static void DeleteAll() { Values.Clear(); }

        public static void SetInt(string key, int value) { Values[key] = value; }

        public static void SetFloat(string key, float value) { Values[key] = value; }

        public static void SetString(string key, string value) { Values[key] = value ?? ""; }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is int i ? i : defaultValue;
        }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }

        public static float GetFloat(string key, float defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is float f ? f : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, ""); }

        public static string GetString(string key, string defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is string s ? s : defaultValue;
        }
    }
}
