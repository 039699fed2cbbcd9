// Stands in for Firebase Remote Config (Firebase.RemoteConfig): values come from remote_config.txt beside the program instead of the server.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Firebase.RemoteConfig
{
    public struct ConfigValue
    {
        internal string value;
        public string StringValue => value ?? "";
        public double DoubleValue => double.Parse(StringValue, CultureInfo.InvariantCulture);
    }

    public static class FirebaseRemoteConfig
    {
        static Dictionary<string, string> values;

        public static ConfigValue GetValue(string key)
        {
            if (values == null)
            {
                values = new Dictionary<string, string>();
                var path = Path.Combine(AppContext.BaseDirectory, "remote_config.txt");
                foreach (var line in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
                {
                    int i = line.IndexOf('=');
                    if (!line.StartsWith("#") && i > 0)
                        values[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim();
                }
            }
            values.TryGetValue(key, out var v);
            return new ConfigValue { value = v };
        }
    }
}
