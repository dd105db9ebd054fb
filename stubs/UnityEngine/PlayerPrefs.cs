// Stand-in for UnityEngine.PlayerPrefs: a string table kept in playerprefs.txt in Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FileName = "playerprefs.txt";

        private static Dictionary<string, string> table;

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            string value;
            return Table.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Table[key] = value ?? string.Empty;
        }

        public static bool HasKey(string key)
        {
            return Table.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Table.Remove(key);
        }

        /// <summary>
        /// Unity keeps prefs in a platform store, such as the registry on Windows or a plist on
        /// macOS. This stub writes every entry to a text file under persistentDataPath instead, as
        /// one escaped key=value line per entry, sorted by key, through a .tmp file that then
        /// replaces it. If the table was never loaded or set, nothing is written.
        /// </summary>
        public static void Save()
        {
            if (table == null)
            {
                return;
            }
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in table.OrderBy(p => p.Key, System.StringComparer.Ordinal))
            {
                sb.Append(Escape(pair.Key)).Append('=').Append(Escape(pair.Value)).Append('\n');
            }
            string path = Path.Combine(Application.persistentDataPath, FileName);
            string temp = path + ".tmp";
            File.WriteAllText(temp, sb.ToString(), new UTF8Encoding(false));
            File.Move(temp, path, true);
        }

        internal static void ResetCache()
        {
            table = null;
        }

        private static Dictionary<string, string> Table
        {
            get
            {
                if (table == null)
                {
                    table = Load();
                }
                return table;
            }
        }

        private static Dictionary<string, string> Load()
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            string path = Path.Combine(Application.persistentDataPath, FileName);
            if (!File.Exists(path))
            {
                return result;
            }
            foreach (string line in File.ReadAllText(path, Encoding.UTF8).Split('\n'))
            {
                int separator = line.IndexOf('=');
                if (separator < 0)
                {
                    continue;
                }
                result[Unescape(line.Substring(0, separator))] = Unescape(line.Substring(separator + 1));
            }
            return result;
        }

        // '\' '=' and control characters are written as \uXXXX (a backslash as \\),
        // so each entry is one line with a single '=' and any string round-trips.
        private static string Escape(string s)
        {
            StringBuilder sb = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                if (c == '\\')
                {
                    sb.Append("\\\\");
                }
                else if (c == '=' || c < ' ' || c == '\u007F')
                {
                    sb.Append("\\u").Append(((int)c).ToString("X4"));
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        private static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length && s[i + 1] == '\\')
                {
                    sb.Append('\\');
                    i++;
                }
                else if (c == '\\' && i + 5 < s.Length && s[i + 1] == 'u')
                {
                    sb.Append((char)System.Convert.ToInt32(s.Substring(i + 2, 4), 16));
                    i += 5;
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }
    }
}
