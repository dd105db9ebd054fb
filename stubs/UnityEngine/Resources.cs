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
            // Only text assets exist in this stub, so a type that a TextAsset can't be assigned to
            // gives null, unlike Unity, which loads any asset type.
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
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? string.Empty);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            string name = Path.GetFileName(path);
            return Directory.GetFiles(dir)
                .Where(p => Path.GetFileNameWithoutExtension(p) == name)
                .OrderBy(p => p, StringComparer.Ordinal)
                .FirstOrDefault();
        }
    }
}
