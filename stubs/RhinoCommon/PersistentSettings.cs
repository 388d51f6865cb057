// Stand-in for the host's API (RhinoCommon): named settings that a command keeps while the host runs.
using System.Collections.Generic;

namespace Rhino
{
    public class PersistentSettings
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        T Get<T>(string key, T defaultValue) => key != null && values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;
        void Set(string key, object value) { if (key != null) values[key] = value; }

        public bool GetBool(string key, bool defaultValue) => Get(key, defaultValue);
        public int GetInteger(string key, int defaultValue) => Get(key, defaultValue);
        public double GetDouble(string key, double defaultValue) => Get(key, defaultValue);
        public string GetString(string key, string defaultValue) => Get(key, defaultValue);
        public void SetBool(string key, bool value) => Set(key, value);
        public void SetInteger(string key, int value) => Set(key, value);
        public void SetDouble(string key, double value) => Set(key, value);
        public void SetString(string key, string value) => Set(key, value);
    }
}
