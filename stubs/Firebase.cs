// Plain stand-in for the Firebase Remote Config service (old Firebase Unity SDK, static FirebaseRemoteConfig):
// nothing is ever fetched, so every value answered is the default the game set, or the empty value for an unknown key.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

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

        public static Task FetchAsync()
        {
            return Task.CompletedTask;
        }

        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            return Task.CompletedTask;
        }

        // Nothing was fetched, so there is nothing to activate.
        public static bool ActivateFetched()
        {
            return false;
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

        public double DoubleValue => StringValue.Length == 0 ? 0 : double.Parse(StringValue, CultureInfo.InvariantCulture);

        public bool BooleanValue
        {
            get
            {
                switch (StringValue.ToLowerInvariant())
                {
                    case "1": case "true": case "t": case "yes": case "y": case "on":
                        return true;
                    case "": case "0": case "false": case "f": case "no": case "n": case "off":
                        return false;
                    default:
                        throw new FormatException("Cannot convert \"" + StringValue + "\" to bool.");
                }
            }
        }
    }
}
