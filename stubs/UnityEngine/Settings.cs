// Stands in for Unity's screen, quality and player-prefs parts: resolutions, quality levels and saved preferences.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public struct Resolution
    {
        public int width, height;
    }

    public static class Screen
    {
        private static readonly Resolution initial = new Resolution { width = 1920, height = 1080 };
        private static Resolution current = initial;

        public static Resolution[] resolutions
        {
            get
            {
                // A fixed list of five modes here, unlike Unity, which lists the modes the display
                // supports.
                return new[]
                {
                    new Resolution { width = 640, height = 480 },
                    new Resolution { width = 800, height = 600 },
                    new Resolution { width = 1024, height = 768 },
                    new Resolution { width = 1280, height = 720 },
                    new Resolution { width = 1920, height = 1080 },
                };
            }
        }

        public static Resolution currentResolution
        {
            get { return current; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // The change takes effect at once and fullscreen is ignored here, unlike Unity, which
            // applies a new resolution when the current frame ends.
            current = new Resolution { width = width, height = height };
        }

        internal static void HostReset()
        {
            current = initial;
        }
    }

    public static class QualitySettings
    {
        private static int level = 3;

        public static string[] names
        {
            get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; }
        }

        public static int GetQualityLevel()
        {
            return level;
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            level = index;
        }

        internal static void HostReset()
        {
            level = 3;
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Prefs live in a tab-separated text file in the temp folder here, unlike Unity, which
        /// keeps them in a store for each platform, such as the registry on Windows.
        /// </summary>
        internal static string FilePath = Path.Combine(Path.GetTempPath(), "unity-standin-playerprefs.txt");

        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private static bool loaded;

        public static void SetInt(string key, int value)
        {
            Load();
            values[key] = value;
        }

        public static int GetInt(string key)
        {
            Load();
            object stored;
            return values.TryGetValue(key, out stored) && stored is int ? (int)stored : 0;
        }

        public static void SetString(string key, string value)
        {
            Load();
            values[key] = value;
        }

        public static bool HasKey(string key)
        {
            Load();
            return values.ContainsKey(key);
        }

        public static void Save()
        {
            Load();
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> pair in values)
            {
                sb.Append(Escape(pair.Key)).Append('\t');
                if (pair.Value is int)
                    sb.Append("i\t").Append(((int)pair.Value).ToString(CultureInfo.InvariantCulture));
                else
                    sb.Append("s\t").Append(Escape((string)pair.Value));
                sb.Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString());
        }

        internal static void HostReset()
        {
            values.Clear();
            loaded = true;
        }

        private static void Load()
        {
            if (loaded)
                return;
            loaded = true;
            if (!File.Exists(FilePath))
                return;
            foreach (string line in File.ReadAllLines(FilePath))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3)
                    continue;
                string key = Unescape(parts[0]);
                int number;
                if (parts[1] == "i" && int.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                    values[key] = number;
                else if (parts[1] == "s")
                    values[key] = Unescape(parts[2]);
            }
        }

        private static string Escape(string text)
        {
            if (text == null)
                return "";
            return text.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string text)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c != '\\' || i + 1 >= text.Length)
                {
                    sb.Append(c);
                    continue;
                }
                char next = text[++i];
                sb.Append(next == 't' ? '\t' : next == 'n' ? '\n' : next == 'r' ? '\r' : next);
            }
            return sb.ToString();
        }
    }
}
