// Stand-in for Anti-Cheat Toolkit's ObscuredPrefs: int preferences kept as plain JSON in a file
// under Application.persistentDataPath, so they are found again after a restart.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "ObscuredPrefs.json"); }
        }

        public static bool HasKey(string key)
        {
            return Load().ContainsKey(key);
        }

        public static int GetInt(string key)
        {
            int value;
            return Load().TryGetValue(key, out value) ? value : 0;
        }

        public static void SetInt(string key, int value)
        {
            Dictionary<string, int> prefs = Load();
            prefs[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            // Each set writes the file at once, unlike the real class, whose values go through
            // PlayerPrefs and reach disk on quit or Save.
            File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs));
        }

        private static Dictionary<string, int> Load()
        {
            if (!File.Exists(FilePath))
            {
                return new Dictionary<string, int>();
            }
            return JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(FilePath));
        }
    }
}
