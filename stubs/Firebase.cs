// Plain stand-in for the Firebase Remote Config service (old Firebase Unity SDK, static FirebaseRemoteConfig):
// nothing is ever fetched, so every value answered is the default the game set, or the empty value for an unknown key.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Firebase.RemoteConfig
{
    public static class FirebaseRemoteConfig
    {
        private static readonly Dictionary<string, string> defaults = new Dictionary<string, string>();

        public static void SetDefaults(IDictionary<string, object> defaultsMap)
        {
            defaults.Clear();
            foreach (var pair in defaultsMap)
                defaults[pair.Key] = ToConfigString(pair.Value);
        }

        public static ConfigValue GetValue(string key)
        {
            string value;
            return defaults.TryGetValue(key, out value) ? new ConfigValue(value) : new ConfigValue(string.Empty);
        }

        internal static void Reset()
        {
            defaults.Clear();
        }

        private static string ToConfigString(object value)
        {
            if (value is bool b)
                return b ? "true" : "false";
            return Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
        }
    }

    public struct ConfigValue
    {
        private readonly string value;

        internal ConfigValue(string value)
        {
            this.value = value;
        }

        public string StringValue => value ?? string.Empty;

        public long LongValue => StringValue.Length == 0 ? 0 : long.Parse(StringValue, CultureInfo.InvariantCulture);

        // The game's defaults give "true" or "false"; an unknown key gives "".
        public bool BooleanValue => StringValue == "true";
    }
}
