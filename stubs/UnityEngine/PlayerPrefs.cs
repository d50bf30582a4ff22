// Stand-in for the Unity engine's PlayerPrefs: string values kept in one JSON file whose path is a
// stand-in setting; read on first use, written on Save and on every change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static readonly object s_Lock = new object();
        private static Dictionary<string, string> s_Values;
        private static string s_FilePath = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");

        /// <summary>Stand-in setting: the file that holds the values. Setting it forgets the ones in memory.</summary>
        public static string FilePath
        {
            get { return s_FilePath; }
            set
            {
                lock (s_Lock)
                {
                    s_FilePath = value;
                    s_Values = null;
                }
            }
        }

        /// <summary>Stand-in: forgets the values in memory, as a restart does; the next call reads the file.</summary>
        public static void Reset()
        {
            lock (s_Lock) s_Values = null;
        }

        public static bool HasKey(string key) { lock (s_Lock) return Values.ContainsKey(key); }

        public static string GetString(string key, string defaultValue = "")
        {
            lock (s_Lock) return Values.TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            lock (s_Lock)
            {
                Values[key] = value ?? "";
                Write();
            }
        }

        public static void DeleteKey(string key)
        {
            lock (s_Lock)
            {
                Values.Remove(key);
                Write();
            }
        }

        public static void Save()
        {
            lock (s_Lock) Write();
        }

        private sealed class FileContent
        {
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, string>();
                if (!File.Exists(s_FilePath)) return s_Values;
                FileContent content = JsonSerializer.Deserialize<FileContent>(File.ReadAllText(s_FilePath)) ?? new FileContent();
                foreach (var pair in content.strings) s_Values[pair.Key] = pair.Value;
                return s_Values;
            }
        }

        private static void Write()
        {
            var content = new FileContent();
            foreach (var pair in Values) content.strings[pair.Key] = pair.Value;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(s_FilePath)));
            File.WriteAllText(s_FilePath, JsonSerializer.Serialize(content, new JsonSerializerOptions { WriteIndented = true }));
        }
    }
}
