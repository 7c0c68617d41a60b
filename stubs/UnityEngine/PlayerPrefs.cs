// Stand-in for the engine's PlayerPrefs: the keys live in PlayerPrefs.json in the working folder,
// read at first use and written by Save and when the program ends (as the engine writes them when
// the application quits), so that they outlive the process.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FILE = "PlayerPrefs.json";
        private static Dictionary<string, string> values;

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FILE)
                        ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FILE))
                        : new Dictionary<string, string>();
                    AppDomain.CurrentDomain.ProcessExit += (sender, args) => Save();
                }
                return values;
            }
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        public static int GetInt(string key, int defaultValue)
        {
            int value;
            return int.TryParse(GetString(key), out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        public static void Save()
        {
            File.WriteAllText(FILE, JsonConvert.SerializeObject(Values));
        }
    }
}
