// Stand-in of the Unity engine: PlayerPrefs, kept in PlayerPrefs.txt beside the program, so a second launch sees them.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static readonly string file = Path.Combine(System.AppContext.BaseDirectory, "PlayerPrefs.txt");
        private static Dictionary<string, string> data;

        private static Dictionary<string, string> Data
        {
            get { return data ??= File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>(); }
        }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Data.TryGetValue(key, out string v) ? v : defaultValue; }
        public static bool HasKey(string key) { return Data.ContainsKey(key); }

        public static void SetString(string key, string value)
        {
            Data[key] = value;
            // Every change is written to the file at once, whereas Unity keeps changes in memory
            // until Save or quit.
            Save();
        }

        public static void DeleteKey(string key)
        {
            Data.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            Data.Clear();
            Save();
        }

        public static void Save() { File.WriteAllText(file, JsonSerializer.Serialize(Data)); }
    }
}
