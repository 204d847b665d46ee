// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, kept in PlayerPrefs.json in the data folder. Each value
// keeps its type, as Unity's do; changes are written at the end of each frame, on Save and at quit.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> s_Values;
        private static string s_File;
        private static bool s_Dirty;

        private static Dictionary<string, object> Values
        {
            get
            {
                string file = Path.Combine(Engine.DataPath, "PlayerPrefs.json");
                if (s_Values == null || s_File != file)
                {
                    s_File = file;
                    s_Values = new Dictionary<string, object>();
                    if (File.Exists(file))
                    {
                        using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
                            foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                            {
                                string v = p.Value.GetString();
                                string kind = v.Substring(0, 2), text = v.Substring(2);
                                s_Values[p.Name] = kind == "i:" ? int.Parse(text, CultureInfo.InvariantCulture)
                                    : kind == "f:" ? (object)float.Parse(text, CultureInfo.InvariantCulture) : text;
                            }
                    }
                }
                return s_Values;
            }
        }

        private static void Set(string key, object value) { Values[key] = value; s_Dirty = true; }

        private static T Get<T>(string key, T defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static int GetInt(string key) { return Get(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static float GetFloat(string key) { return Get(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static string GetString(string key) { return Get(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) s_Dirty = true; }
        public static void DeleteAll() { Values.Clear(); s_Dirty = true; }

        public static void Save() { s_Dirty = true; Flush(); }

        internal static void Flush()
        {
            if (!s_Dirty || s_Values == null) return;
            s_Dirty = false;
            Dictionary<string, string> encoded = new Dictionary<string, string>();
            foreach (KeyValuePair<string, object> e in s_Values)
                encoded[e.Key] = (e.Value is int ? "i:" : e.Value is float ? "f:" : "s:") + System.Convert.ToString(e.Value, CultureInfo.InvariantCulture);
            Directory.CreateDirectory(Path.GetDirectoryName(s_File));
            File.WriteAllText(s_File, JsonSerializer.Serialize(encoded, new JsonSerializerOptions { WriteIndented = true }));
        }
    }
}
