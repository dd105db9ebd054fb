// Stand-in for UnityEngine.Resources: Load returns a TextAsset for Resources/<path>.<extension> in the output folder.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (systemTypeInstance != null && !systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                return null;
            }
            string file = Find(path);
            if (file == null)
            {
                return null;
            }
            TextAsset asset = new TextAsset(File.ReadAllBytes(file));
            asset.name = Path.GetFileNameWithoutExtension(file);
            return asset;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static void UnloadUnusedAssets()
        {
        }

        private static string Find(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            string[] parts = path.Replace('\\', '/').Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return null;
            }
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
            for (int i = 0; i < parts.Length - 1; i++)
            {
                if (!Directory.Exists(dir))
                {
                    return null;
                }
                string part = parts[i];
                dir = Pick(Directory.GetDirectories(dir), Path.GetFileName, part);
                if (dir == null)
                {
                    return null;
                }
            }
            if (!Directory.Exists(dir))
            {
                return null;
            }
            string name = parts[parts.Length - 1];
            return Pick(Directory.GetFiles(dir), Path.GetFileNameWithoutExtension, name);
        }

        private static string Pick(string[] paths, Func<string, string> nameOf, string name)
        {
            return paths
                .Where(p => string.Equals(nameOf(p), name, StringComparison.OrdinalIgnoreCase))
                .OrderBy(p => nameOf(p) == name ? 0 : 1)
                .ThenBy(p => p, StringComparer.Ordinal)
                .FirstOrDefault();
        }
    }
}
