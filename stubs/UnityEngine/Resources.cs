/*
 * Stand-in for UnityEngine.Resources, and the members of TextAsset. The game's Resources folder
 * on disk is the setting UNITY_RESOURCES_PATH (by default "Resources" beside the program); a file
 * is found by its path without extension. A data file comes back as a TextAsset; art (a Sprite,
 * Texture2D, AudioClip, Material, Font, RuntimeAnimatorController or any other asset type asked
 * for) comes back as a blank placeholder of that type, named after the path; prefabs are not
 * written, so a GameObject is found only when a host or a test has registered one with Register.
 * The same path and type give the same object each time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Registered = new Dictionary<string, Object>();
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        static string Folder
        {
            get
            {
                string path = System.Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
                return string.IsNullOrEmpty(path) ? Path.Combine(AppContext.BaseDirectory, "Resources") : path;
            }
        }

        /// <summary>Not in the engine: makes asset (a prefab, most often) what Load gives for path. A
        /// GameObject registered here leaves the scene and becomes an asset: register it before adding
        /// its components, so that none of them wakes; Instantiate makes live copies of it.</summary>
        public static void Register(string path, Object asset)
        {
            var go = asset as GameObject;
            if ((object)go != null) go.m_Asset = true;
            s_Registered[path] = asset;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object found;
            if (s_Registered.TryGetValue(path, out found)) return systemTypeInstance.IsInstanceOfType(found) ? found : null;
            string key = systemTypeInstance.FullName + ":" + path;
            if (s_Loaded.TryGetValue(key, out found)) return found;
            if (systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(TextAsset))
            {
                string file = FindFile(path);
                if (file == null) return null;
                found = new TextAsset { m_Bytes = File.ReadAllBytes(file) };
            }
            else if (typeof(Component).IsAssignableFrom(systemTypeInstance) || systemTypeInstance == typeof(GameObject) || systemTypeInstance.IsAbstract)
            {
                return null;
            }
            else
            {
                found = (Object)Activator.CreateInstance(systemTypeInstance, true);
            }
            found.name = path.Substring(path.LastIndexOf('/') + 1);
            s_Loaded[key] = found;
            return found;
        }

        /// <summary>The assets of type T registered under the folder or sheet at path (a sprite sheet's
        /// cells are art, so only a host or a test that registered them finds any).</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var found = new List<T>();
            foreach (var pair in s_Registered)
                if (pair.Key.StartsWith(path + "/") && pair.Value is T) found.Add((T)pair.Value);
            return found.ToArray();
        }

        static string FindFile(string path)
        {
            string full = Path.Combine(Folder, path.Replace('/', Path.DirectorySeparatorChar));
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            foreach (var f in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
                if (Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full) && !f.EndsWith(".meta")) return f;
            return null;
        }

        internal static void Forget()
        {
            s_Registered.Clear();
            s_Loaded.Clear();
        }
    }

    public partial class TextAsset
    {
        internal byte[] m_Bytes = new byte[0];

        public TextAsset() { }

        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text); }

        public string text { get { return Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF'); } }

        public byte[] bytes { get { return m_Bytes; } }

        public override string ToString() { return text; }
    }
}
