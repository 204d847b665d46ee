// Stand-in for Code Stage Anti-Cheat Toolkit: CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs. Values are kept for
// real in UnityEngine.PlayerPrefs, not obscured: int, float and string as they are; uint, double, long, bool, Color32
// and byte[] (types PlayerPrefs lacks) as invariant-culture strings (a byte array as Base64). A stored value that
// does not read as the asked type gives the default.
using System;
using System.Globalization;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        public static bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        public static void DeleteKey(string key)
        {
            PlayerPrefs.DeleteKey(key);
        }

        public static void DeleteAll()
        {
            PlayerPrefs.DeleteAll();
        }

        public static void Save()
        {
            PlayerPrefs.Save();
        }

        // Types PlayerPrefs keeps ------------------------------------------------------------------------------------

        public static void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
        }

        public static int GetInt(string key)
        {
            return PlayerPrefs.GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }

        public static void SetFloat(string key, float value)
        {
            PlayerPrefs.SetFloat(key, value);
        }

        public static float GetFloat(string key)
        {
            return PlayerPrefs.GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return PlayerPrefs.GetFloat(key, defaultValue);
        }

        public static void SetString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
        }

        public static string GetString(string key)
        {
            return PlayerPrefs.GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            return PlayerPrefs.GetString(key, defaultValue);
        }

        // Types kept as strings ---------------------------------------------------------------------------------------

        private static string Stored(string key)
        {
            return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key, null) : null;
        }

        public static void SetUInt(string key, uint value)
        {
            PlayerPrefs.SetString(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public static uint GetUInt(string key)
        {
            return GetUInt(key, 0u);
        }

        public static uint GetUInt(string key, uint defaultValue)
        {
            uint value;
            string text = Stored(key);
            return text != null && uint.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static void SetDouble(string key, double value)
        {
            PlayerPrefs.SetString(key, value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static double GetDouble(string key)
        {
            return GetDouble(key, 0d);
        }

        public static double GetDouble(string key, double defaultValue)
        {
            double value;
            string text = Stored(key);
            return text != null && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static void SetLong(string key, long value)
        {
            PlayerPrefs.SetString(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public static long GetLong(string key)
        {
            return GetLong(key, 0L);
        }

        public static long GetLong(string key, long defaultValue)
        {
            long value;
            string text = Stored(key);
            return text != null && long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static void SetBool(string key, bool value)
        {
            PlayerPrefs.SetString(key, value ? "True" : "False");
        }

        public static bool GetBool(string key)
        {
            return GetBool(key, false);
        }

        public static bool GetBool(string key, bool defaultValue)
        {
            bool value;
            string text = Stored(key);
            return text != null && bool.TryParse(text, out value) ? value : defaultValue;
        }

        public static void SetColor(string key, Color32 value)
        {
            PlayerPrefs.SetString(key, value.r + "," + value.g + "," + value.b + "," + value.a);
        }

        public static Color32 GetColor(string key)
        {
            return GetColor(key, default(Color32));
        }

        public static Color32 GetColor(string key, Color32 defaultValue)
        {
            string text = Stored(key);
            if (text == null)
            {
                return defaultValue;
            }
            string[] parts = text.Split(',');
            byte r, g, b, a;
            if (parts.Length != 4
                || !byte.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out r)
                || !byte.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out g)
                || !byte.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out b)
                || !byte.TryParse(parts[3], NumberStyles.Integer, CultureInfo.InvariantCulture, out a))
            {
                return defaultValue;
            }
            return new Color32(r, g, b, a);
        }

        public static void SetByteArray(string key, byte[] value)
        {
            PlayerPrefs.SetString(key, Convert.ToBase64String(value ?? new byte[0]));
        }

        public static byte[] GetByteArray(string key)
        {
            return GetByteArray(key, 0, 0);
        }

        public static byte[] GetByteArray(string key, byte defaultValue, int defaultLength)
        {
            string text = Stored(key);
            if (text != null)
            {
                try
                {
                    return Convert.FromBase64String(text);
                }
                catch (FormatException)
                {
                }
            }
            byte[] fallback = new byte[defaultLength];
            for (int i = 0; i < defaultLength; i++)
            {
                fallback[i] = defaultValue;
            }
            return fallback;
        }
    }
}
