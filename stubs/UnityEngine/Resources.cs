// Stand-in for the Unity engine (UnityEngine): Resources and TextAsset. A text file under the game's Resources folder
// (Resources/, copied to the output) loads as a TextAsset; any other asset that is asked for by type is a
// blank placeholder of that type (a prefab is an inactive-in-nothing asset GameObject holding that component), made
// once per path, since the art and prefabs are not part of the source. A prefab that the start's prefab table knows
// (Engine.PrefabContents) is built by it: the game's components and named children it holds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        public TextAsset() : this(new byte[0]) { }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

        public string text { get { return System.Text.Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF'); } }
        public byte[] bytes { get { return m_Bytes; } }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        /// <summary>The text file at that path, whatever its extension, or null.</summary>
        private static string FindFile(string path)
        {
            string full = Path.Combine(Engine.ResourcesPath, path.Replace('\\', '/'));
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            string name = Path.GetFileName(full);
            return Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == name).OrderBy(f => f).FirstOrDefault();
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.FullName + ":" + path;
            Object found;
            if (s_Loaded.TryGetValue(key, out found) && found) return found;
            string file = FindFile(path);
            if (file != null && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
                found = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
            else if (systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(TextAsset))
                return null;
            else
                found = Placeholder(systemTypeInstance, path);
            if (found != null) s_Loaded[key] = found;
            return found;
        }

        /// <summary>A blank asset of that type: a prefab GameObject (with that component), or an empty asset.</summary>
        private static Object Placeholder(Type type, string path)
        {
            string name = Path.GetFileName(path);
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                Engine.CreatingAsset = true;
                try
                {
                    GameObject prefab;
                    Object found;
                    if (!s_Loaded.TryGetValue("prefab:" + path, out found) || !(prefab = found as GameObject))
                    {
                        prefab = new GameObject(name);
                        Action<GameObject> contents = Engine.PrefabContents == null ? null : Engine.PrefabContents(path);
                        // A prefab the table describes holds just what it gives; a blank one holds what is asked of it.
                        prefab.m_IsPlaceholder = contents == null;
                        if (contents != null) contents(prefab);
                        s_Loaded["prefab:" + path] = prefab;
                    }
                    if (type == typeof(GameObject)) return prefab;
                    if (type == typeof(Transform)) return prefab.transform;
                    return prefab.GetComponent(type);
                }
                finally { Engine.CreatingAsset = false; }
            }
            if (type.IsAbstract) return null;
            Object asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }

        /// <summary>An editor-only call: a player build finds nothing at an asset path.</summary>
        public static Object LoadAssetAtPath(string assetPath, Type type) { return null; }

        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }
}
