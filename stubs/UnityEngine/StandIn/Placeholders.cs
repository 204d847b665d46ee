// Stand-in for the Unity engine's scene data (not a UnityEngine type). Scenes and prefabs are not written, so when a
// component is created each null field that Unity would serialise gets what a scene would give it: a blank
// placeholder for a UnityEngine.Object reference (a component of that type already on the owner's object, else a
// component on its own child named after the field, or a blank asset), "" for a string, an empty array or list, and a new instance of a [Serializable] class. A placeholder for
// one of the game's own components starts inactive, as a scene's popups and panels usually do until the game shows
// them; the parts the game builds its screens from (engine components, NGUI widgets and tweens, plain GameObjects
// and Transforms such as tile templates) start active under their owner. A placeholder object also holds what the code looks for in it: a component asked for with
// GetComponent, or a child asked for by name, is added blank.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal static class Placeholders
    {
        /// <summary>How many placeholders deep a chain of owners may go.</summary>
        private const int MaxDepth = 4;
        private static readonly Stack<Type> s_Chain = new Stack<Type>();

        /// <summary>A concrete type for an abstract engine type a field may name.</summary>
        public static Type Concrete(Type t)
        {
            if (t == typeof(Renderer)) return typeof(MeshRenderer);
            if (t == typeof(Collider)) return typeof(BoxCollider);
            return t;
        }

        public static bool IsEngineType(Type t) { return t.Namespace != null && t.Namespace.StartsWith("UnityEngine"); }

        /// <summary>The fields of a type that Unity serialises, declared below the engine's own classes.</summary>
        public static IEnumerable<FieldInfo> SerialisedFields(Type type)
        {
            for (Type t = type; t != null && !IsEngineType(t) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialised(f)) yield return f;
        }

        public static bool IsSerialised(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
            return !typeof(Delegate).IsAssignableFrom(f.FieldType);
        }

        public static void Fill(Component owner)
        {
            if (IsEngineType(owner.GetType()) || s_Chain.Count >= MaxDepth) return;
            s_Chain.Push(owner.GetType());
            try { FillFields(owner, owner, 0); }
            finally { s_Chain.Pop(); }
        }

        private static void FillFields(object target, Component owner, int nesting)
        {
            foreach (FieldInfo f in SerialisedFields(target.GetType()).ToList())
            {
                if (f.GetValue(target) != null) continue;
                object value = Make(f.FieldType, f.Name, owner, nesting);
                if (value != null) f.SetValue(target, value);
            }
        }

        private static object Make(Type t, string fieldName, Component owner, int nesting)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            if (typeof(Object).IsAssignableFrom(t)) return Blank(t, fieldName, owner);
            if (t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition && t.IsDefined(typeof(SerializableAttribute), false)
                && nesting < 5 && t.GetConstructor(Type.EmptyTypes) != null)
            {
                object o = Activator.CreateInstance(t);
                FillFields(o, owner, nesting + 1);
                return o;
            }
            return null;
        }

        /// <summary>"m_LoadingScreen" names the object "LoadingScreen", as it would be called in the scene.</summary>
        private static string ObjectName(string fieldName)
        {
            string n = fieldName.StartsWith("m_") ? fieldName.Substring(2) : fieldName.TrimStart('_');
            return n.Length == 0 ? fieldName : char.ToUpperInvariant(n[0]) + n.Substring(1);
        }

        /// <summary>NGUI's widgets, panels, layouts and tweens: the parts a screen is made of.</summary>
        private static readonly HashSet<string> s_ToolkitParts = new HashSet<string>
        {
            "UIWidget", "UIPanel", "UIRoot", "UIGrid", "UITable", "UIScrollView", "UIDragScrollView", "UIProgressBar",
            "UIButton", "UIEventTrigger", "UISpriteAnimation", "UITweener", "SpringPanel"
        };

        private static readonly HashSet<string> s_Layouts = new HashSet<string> { "UIGrid", "UITable" };

        private static bool IsPart(Type t)
        {
            for (Type b = t; b != null && b != typeof(MonoBehaviour) && b != typeof(Behaviour) && b != typeof(Component); b = b.BaseType)
                if (IsEngineType(b) || s_ToolkitParts.Contains(b.Name)) return true;
            return false;
        }

        /// <summary>A component the code asks a placeholder object for: added blank, as the scene would have held it.</summary>
        public static Component Missing(GameObject go, Type type)
        {
            if (!go.m_IsPlaceholder || go.m_Destroyed || !typeof(Component).IsAssignableFrom(type)) return null;
            Type concrete = Concrete(type);
            return concrete.IsAbstract ? null : go.FindComponent(concrete) ?? go.AddComponent(concrete);
        }

        /// <summary>A child the code asks a placeholder object for by name: added blank. A layout's (grid's or table's)
        /// children are the ones the code puts in it, so none is made up for it.</summary>
        public static Transform MissingChild(Transform parent, string name)
        {
            if (!parent.gameObject.m_IsPlaceholder || parent.gameObject.m_Components.Any(c => c is MonoBehaviour && s_Layouts.Contains(c.GetType().Name))) return null;
            GameObject child = new GameObject(name, parent.gameObject.m_IsAsset);
            child.m_IsPlaceholder = true;
            child.transform.AttachTo(parent);
            return child.transform;
        }

        private static Object Blank(Type t, string fieldName, Component owner)
        {
            string name = ObjectName(fieldName);
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                // A component of that type beside the owner (a prefab's collider, say) is the one the reference names.
                Component beside = typeof(Component).IsAssignableFrom(t) && t != typeof(Transform) ? owner.gameObject.FindComponent(t) : null;
                if (beside != null && beside != owner) return beside;
                Type concrete = Concrete(t);
                if (concrete.IsAbstract || s_Chain.Contains(concrete)) return null;
                GameObject go = new GameObject(name, owner.gameObject.m_IsAsset);
                go.m_IsPlaceholder = true;
                go.m_ActiveSelf = t == typeof(GameObject) || IsPart(concrete);
                go.transform.AttachTo(owner.transform);
                if (t == typeof(GameObject)) return go;
                if (t == typeof(Transform)) return go.transform;
                return go.AddComponent(concrete);
            }
            if (t.IsAbstract) return null;
            Object asset = (Object)Activator.CreateInstance(t, true);
            asset.name = name;
            return asset;
        }
    }
}
