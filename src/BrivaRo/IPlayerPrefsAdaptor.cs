namespace BrivaRo
{
    /// <summary>
    /// A typed key/value store shaped like PlayerPrefs, so code can save settings without knowing
    /// where they are kept (ObscuredPrefs, or a UserBase through SyteNix.UserBasePlayerPrefsAdaptor).
    /// The getters without a default give a zero value (false, 0, or an empty or null string) when
    /// the key is missing.
    /// </summary>
    public interface IPlayerPrefsAdaptor
    {
        bool HasKey(string key);
        void DeleteKey(string key);
        void DeleteAll();
        void Save();

        void SetBool(string key, bool value);
        bool GetBool(string key);
        bool GetBool(string key, bool defaultValue);

        void SetInt(string key, int value);
        int GetInt(string key);
        int GetInt(string key, int defaultValue);

        void SetLong(string key, long value);
        long GetLong(string key);
        long GetLong(string key, long defaultValue);

        void SetFloat(string key, float value);
        float GetFloat(string key);
        float GetFloat(string key, float defaultValue);

        void SetDouble(string key, double value);
        double GetDouble(string key);
        double GetDouble(string key, double defaultValue);

        void SetString(string key, string value);
        string GetString(string key);
        string GetString(string key, string defaultValue);
    }
}
