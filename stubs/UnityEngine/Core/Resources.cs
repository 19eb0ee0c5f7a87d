// Stand-in for Unity's Resources, TextAsset and AssetBundle: assets read from files under Assets/ (a bundle is a folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Resources.Load and AssetBundle.LoadAsset both cache by type and lower-cased name and fall
    /// back to AssetFiles, which turns a .view file into a template GameObject through ViewLoader,
    /// other files into TextAssets, and any other asset type into a blank instance.
    /// </summary>
    public class TextAsset : Object
    {
        private readonly byte[] mBytes;

        internal TextAsset(byte[] bytes)
        {
            mBytes = bytes;
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(mBytes); }
        }

        public byte[] bytes
        {
            get { return mBytes; }
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> sCache = new Dictionary<string, Object>();

        internal static void Reset()
        {
            sCache.Clear();
        }

        internal static string Folder
        {
            get { return Path.Combine(Application.sAssetsPath, "Resources"); }
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        private static Object Load(string path, Type type)
        {
            string key = type.FullName + ":" + (path ?? "").ToLowerInvariant();
            Object cached;
            if (sCache.TryGetValue(key, out cached) && cached != null)
            {
                return cached;
            }
            Object asset = AssetFiles.Load(Folder, path, type);
            if (asset != null)
            {
                sCache[key] = asset;
            }
            return asset;
        }

        /// <summary>
        /// This does nothing here, whereas Unity unloads assets that are no longer referenced and
        /// returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets()
        {
        }

        /// <summary>
        /// Only the cache entry is dropped, so a later Load builds a new object; Unity instead
        /// frees the asset and refuses GameObjects and components.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (KeyValuePair<string, Object> pair in new List<KeyValuePair<string, Object>>(sCache))
            {
                if (ReferenceEquals(pair.Value, assetToUnload))
                {
                    sCache.Remove(pair.Key);
                }
            }
        }

        // Built-in assets (such as the default font) are blank placeholders.
        public static Object GetBuiltinResource(Type type, string path)
        {
            return AssetFiles.Blank(type, path);
        }
    }

    public class AssetBundle : Object
    {
        private readonly string mFolder;
        private readonly Dictionary<string, Object> mLoaded = new Dictionary<string, Object>();

        internal AssetBundle(string folder)
        {
            mFolder = folder;
            name = Path.GetFileName(folder);
        }

        // The bytes hold the bundle's folder path as text, absolute or relative to the Assets folder.
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            if (binary == null)
            {
                return null;
            }
            string text = Encoding.UTF8.GetString(binary).Trim();
            if (text.Length == 0 || text.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                return null;
            }
            string folder = Path.Combine(Application.sAssetsPath, text);
            return Directory.Exists(folder) ? new AssetBundle(Path.GetFullPath(folder)) : null;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            string key = typeof(T).FullName + ":" + (name ?? "").ToLowerInvariant();
            Object asset;
            if (!mLoaded.TryGetValue(key, out asset))
            {
                asset = AssetFiles.Load(mFolder, name, typeof(T));
                mLoaded[key] = asset;
            }
            return asset as T;
        }

        /// <summary>
        /// The argument is ignored and only the cache is cleared, so the bundle still loads
        /// afterwards; in Unity an unloaded bundle can load no more assets, and true also destroys
        /// objects already loaded from it.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            mLoaded.Clear();
        }
    }

    // Finds asset files by path without extension, matching names without regard to case as bundles do.
    internal static class AssetFiles
    {
        internal static Object Load(string folder, string path, Type type)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                string view = Find(folder, path, ".view");
                if (view == null)
                {
                    return null;
                }
                GameObject template = ViewLoader.LoadTemplate(view);
                return type == typeof(GameObject) ? (Object)template : template.GetComponent(type);
            }
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                string file = Find(folder, path, null);
                if (file == null)
                {
                    return null;
                }
                if (file.EndsWith(".view", StringComparison.OrdinalIgnoreCase))
                {
                    return type == typeof(Object) ? ViewLoader.LoadTemplate(file) : null;
                }
                TextAsset text = new TextAsset(File.ReadAllBytes(file));
                text.name = Path.GetFileNameWithoutExtension(file);
                return text;
            }
            return Blank(type, path);
        }

        // A blank art or sound asset named after the last part of its path.
        internal static Object Blank(Type type, string path)
        {
            if (type.IsAbstract || type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
            {
                return null;
            }
            Object asset = (Object)Activator.CreateInstance(type, true);
            asset.name = Path.GetFileNameWithoutExtension(path);
            return asset;
        }

        // The file at folder/path with any extension (or the given one), ignoring .meta files and letter case.
        private static string Find(string folder, string path, string extension)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            string[] parts = path.Replace('\\', '/').Trim('/').Split('/');
            string dir = folder;
            for (int i = 0; i < parts.Length; i++)
            {
                if (!Directory.Exists(dir))
                {
                    return null;
                }
                bool last = i == parts.Length - 1;
                string[] entries = last ? Directory.GetFiles(dir) : Directory.GetDirectories(dir);
                string next = null;
                foreach (string entry in entries)
                {
                    string entryName = Path.GetFileName(entry);
                    string ext = Path.GetExtension(entry);
                    if (last)
                    {
                        if (ext == ".meta" || (extension != null && !string.Equals(ext, extension, StringComparison.OrdinalIgnoreCase)))
                        {
                            continue;
                        }
                        if (!string.Equals(Path.GetFileNameWithoutExtension(entry), parts[i], StringComparison.OrdinalIgnoreCase)
                            && !string.Equals(entryName, parts[i], StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                    }
                    else if (!string.Equals(entryName, parts[i], StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    next = entry;
                    break;
                }
                if (next == null)
                {
                    return null;
                }
                dir = next;
            }
            return dir;
        }
    }
}
