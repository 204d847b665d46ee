// Stand-in for the Unity engine's player loop (not a UnityEngine type): keeps the live objects, calls the
// MonoBehaviour messages in Unity's order, runs frames at a fixed time step, destroys objects after the update loop of a frame
// and loads the scenes that the start registers. The start (start/) drives it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.StandIn
{
    public static class Engine
    {
        /// <summary>Seconds of game time that one frame advances.</summary>
        public const float FrameTime = 1f / 30f;

        private static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        private static readonly List<Component> s_DeferredAwake = new List<Component>();
        private static readonly List<Action> s_NextUpdate = new List<Action>();
        private static int s_Loading;
        private static string s_PendingScene;

        /// <summary>True while new GameObjects are assets (prefabs from Resources), which live outside the scene.</summary>
        internal static bool CreatingAsset;
        internal static bool InFrame;
        internal static bool InEndOfFrame;

        /// <summary>The folder that holds this device's data: PlayerPrefs and Application.persistentDataPath.</summary>
        public static string DataPath = Path.Combine(Path.GetTempPath(), "unity-standin-data");
        /// <summary>The folder that Resources.Load reads (the game's Resources/, copied to the output).</summary>
        public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static string LoadedScene { get; private set; }
        /// <summary>The start's prefab table: what a prefab at that Resources path holds (null: a blank placeholder).</summary>
        public static Func<string, Action<GameObject>> PrefabContents;
        public static bool QuitRequested { get; internal set; }

        /// <summary>The object that the touch is on (raycasts hit it while the touch lasts), or null.</summary>
        public static GameObject TapTarget { get; private set; }
        /// <summary>Frames after a touch ends that raycasts still hit its object.</summary>
        public const int AfterTouchFrames = 2;
        /// <summary>The touch's points in screen pixels, one a frame: Began at the first, Ended at the last.</summary>
        private static Vector2[] s_Touch;
        private static int s_TouchFrame = -1;
        private static KeyCode? s_Key;
        private static int s_KeyFrame = -1;

        /// <summary>1 while the touch begins, 2 while it moves, 3 when it ends; 0 without a touch.</summary>
        public static int TapPhase
        {
            get
            {
                if (s_Touch == null || s_TouchFrame < 0 || s_TouchFrame >= s_Touch.Length) return 0;
                return s_TouchFrame == 0 ? 1 : s_TouchFrame == s_Touch.Length - 1 ? 3 : 2;
            }
        }

        /// <summary>Where the touch is this frame, and how far it moved since the last one.</summary>
        public static Vector2 TouchPosition { get { return TapPhase == 0 ? new Vector2(Screen.width * 0.5f, Screen.height * 0.5f) : s_Touch[s_TouchFrame]; } }
        public static Vector2 TouchDelta { get { return TapPhase >= 2 ? s_Touch[s_TouchFrame] - s_Touch[s_TouchFrame - 1] : Vector2.zero; } }

        /// <summary>The key pressed this frame (1) or released (2), as the start's key line gives it.</summary>
        public static int KeyPhase(KeyCode key) { return s_Key == key && s_KeyFrame >= 0 && s_KeyFrame < 2 ? s_KeyFrame + 1 : 0; }

        // Scenes -------------------------------------------------------------------------------------------------

        /// <summary>Registers a scene: its builder creates the root objects the scene holds.</summary>
        public static void RegisterScene(string name, Action build) { s_Scenes[name] = build; }

        public static bool HasScene(string name) { return s_Scenes.ContainsKey(name); }

        internal static void RequestScene(string name)
        {
            if (!s_Scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            s_PendingScene = name;
        }

        /// <summary>Unloads the current scene (all but DontDestroyOnLoad roots) and builds the named one.</summary>
        public static void LoadScene(string name)
        {
            Action build;
            if (!s_Scenes.TryGetValue(name, out build)) throw new ArgumentException("No scene named " + name);
            foreach (GameObject root in SceneRoots().Where(g => !g.m_DontDestroyOnLoad).ToList()) DestroyNow(root);
            LoadedScene = name;
            Time.s_LevelLoadTime = Time.time;
            s_Loading++;
            try { build(); }
            finally { s_Loading--; }
            List<Component> deferred = new List<Component>(s_DeferredAwake);
            s_DeferredAwake.Clear();
            foreach (Component c in deferred)
                if (!c.m_Destroyed && c.gameObject.activeInHierarchy) Awaken(c);
            // What the scene's objects destroyed in their Awake (a second copy of a kept singleton) is gone before
            // anything starts.
            ProcessDestroyQueue();
            Broadcast("OnLevelWasLoaded", SceneIndex(name));
        }

        internal static int SceneIndex(string name) { return s_Scenes.Keys.ToList().IndexOf(name); }
        internal static int SceneCount { get { return s_Scenes.Count; } }

        // Registry -----------------------------------------------------------------------------------------------

        internal static void Register(GameObject go) { s_Objects.Add(go); }

        internal static IEnumerable<GameObject> SceneObjects() { return s_Objects.Where(g => !g.m_Destroyed && !g.m_IsAsset).ToList(); }

        internal static IEnumerable<GameObject> SceneRoots() { return SceneObjects().Where(g => g.transform.parent == null); }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (GameObject g in SceneObjects())
            {
                if (!includeInactive && !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (Component c in g.m_Components.ToList())
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // Components and activation ------------------------------------------------------------------------------

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + type.Name);
                return null;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { req.m_Type0, req.m_Type1 })
                    if (t != null && go.FindComponent(t) == null) AddComponent(go, Placeholders.Concrete(t));
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null) s_Behaviours.Add(mb);
            Placeholders.Fill(c);
            if (!go.m_IsAsset && go.activeInHierarchy)
            {
                if (s_Loading > 0) s_DeferredAwake.Add(c);
                else Awaken(c);
            }
            return c;
        }

        /// <summary>Adds a component made by a clone: no placeholders and no messages yet.</summary>
        internal static void AttachClone(GameObject go, Component c)
        {
            c.m_GameObject = go;
            go.m_Components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null) s_Behaviours.Add(mb);
        }

        private static void Awaken(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.m_Awoken) return;
            mb.m_Awoken = true;
            Messages.Call(mb, "Awake");
            if (!mb.m_Destroyed && mb.enabled && mb.gameObject.activeInHierarchy) Enable(mb);
        }

        private static void Enable(MonoBehaviour mb)
        {
            if (mb.m_EnabledSent) return;
            mb.m_EnabledSent = true;
            Messages.Call(mb, "OnEnable");
        }

        private static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_EnabledSent) return;
            mb.m_EnabledSent = false;
            Messages.Call(mb, "OnDisable");
        }

        internal static void OnHierarchyActivated(GameObject root)
        {
            if (root.m_IsAsset) return;
            foreach (GameObject g in root.Hierarchy(false).ToList())
                foreach (MonoBehaviour mb in g.m_Components.OfType<MonoBehaviour>().ToList())
                {
                    if (mb.m_Destroyed || !g.activeInHierarchy) continue;
                    if (!mb.m_Awoken)
                    {
                        if (s_Loading > 0) { if (!s_DeferredAwake.Contains(mb)) s_DeferredAwake.Add(mb); }
                        else Awaken(mb);
                    }
                    else if (mb.enabled) Enable(mb);
                }
        }

        internal static void OnHierarchyDeactivated(GameObject root)
        {
            foreach (GameObject g in root.Hierarchy(true).ToList())
                foreach (MonoBehaviour mb in g.m_Components.OfType<MonoBehaviour>().ToList())
                {
                    Coroutines.StopAll(mb);
                    Disable(mb);
                }
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || !mb.m_Awoken || mb.gameObject == null || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabled) Enable(mb); else Disable(mb);
        }

        internal static void OnParentChanged(GameObject go, bool wasActive)
        {
            bool isActive = go.activeInHierarchy;
            if (isActive && !wasActive) OnHierarchyActivated(go);
            else if (!isActive && wasActive) OnHierarchyDeactivated(go);
        }

        // Destruction --------------------------------------------------------------------------------------------

        internal static void QueueDestroy(Object obj, float delay)
        {
            s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (GameObject g in go.Hierarchy(true).Reverse().ToList())
                {
                    foreach (Component c in g.m_Components.ToList()) DestroyComponent(c);
                    g.m_Destroyed = true;
                    s_Objects.Remove(g);
                }
                Transform parent = go.transform.parent;
                if (parent != null) parent.RemoveChild(go.transform);
                return;
            }
            Component comp = obj as Component;
            if (comp != null)
            {
                if (comp is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
                DestroyComponent(comp);
                comp.gameObject.m_Components.Remove(comp);
                return;
            }
            obj.m_Destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                Disable(mb);
                Coroutines.StopAll(mb);
                Invokes.Cancel(mb, null);
                if (mb.m_Awoken) Messages.Call(mb, "OnDestroy");
                s_Behaviours.Remove(mb);
            }
            c.m_Destroyed = true;
        }

        private static void ProcessDestroyQueue()
        {
            List<KeyValuePair<Object, float>> due = s_DestroyQueue.Where(e => e.Value <= Time.time).ToList();
            foreach (KeyValuePair<Object, float> e in due) s_DestroyQueue.Remove(e);
            foreach (KeyValuePair<Object, float> e in due) DestroyNow(e.Key);
        }

        // Messages -----------------------------------------------------------------------------------------------

        internal static bool SendMessageTo(GameObject go, string methodName, object value)
        {
            bool received = false;
            foreach (MonoBehaviour mb in go.m_Components.OfType<MonoBehaviour>().ToList())
            {
                if (mb.m_Destroyed) continue;
                bool found;
                Messages.Invoke(mb, methodName, value, out found);
                received |= found;
            }
            return received;
        }

        /// <summary>The behaviours that run this frame: awake, enabled, in an active object.</summary>
        private static List<MonoBehaviour> Running()
        {
            return s_Behaviours.Where(mb => !mb.m_Destroyed && mb.m_Awoken && mb.enabled && mb.gameObject.activeInHierarchy).ToList();
        }

        private static void CallAll(string message, bool startedOnly)
        {
            foreach (MonoBehaviour mb in Running())
            {
                if (startedOnly && !mb.m_Started) continue;
                if (mb.m_Destroyed || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
                Messages.Call(mb, message);
            }
        }

        private static void CallStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                List<MonoBehaviour> pending = Running().Where(mb => !mb.m_Started).ToList();
                if (pending.Count == 0) return;
                foreach (MonoBehaviour mb in pending)
                {
                    if (mb.m_Started || mb.m_Destroyed) continue;
                    mb.m_Started = true;
                    Messages.Call(mb, "Start");
                }
            }
        }

        /// <summary>Sends a message with one argument to every running behaviour (OnApplicationPause and the like).</summary>
        public static void Broadcast(string message, object argument)
        {
            foreach (MonoBehaviour mb in Running())
            {
                bool found;
                Messages.Invoke(mb, message, argument, out found);
            }
        }

        // Frames -------------------------------------------------------------------------------------------------

        /// <summary>Runs one frame: Start, FixedUpdate, Update, invokes and coroutines, LateUpdate, cameras' render messages,
        /// OnGUI, end of frame.</summary>
        public static void RunFrame()
        {
            WWW.WaitForPending();
            Time.Advance(FrameTime);
            InFrame = true;
            try
            {
                CallStarts();
                CallAll("FixedUpdate", true);
                CallAll("Update", true);
                List<Action> next = new List<Action>(s_NextUpdate);
                s_NextUpdate.Clear();
                foreach (Action action in next) action();
                Invokes.Run();
                Coroutines.RunUpdatePhase();
                CallAll("LateUpdate", true);
                // Objects destroyed this frame go after the update loop, before rendering and the end of the frame.
                ProcessDestroyQueue();
                foreach (Camera camera in FindObjects(typeof(Camera), false).Cast<Camera>().Where(c => c.enabled).ToList()) camera.Render();
                CallAll("OnGUI", true);
                InEndOfFrame = true;
                Coroutines.RunEndOfFramePhase();
                InEndOfFrame = false;
                ProcessDestroyQueue();
                if (s_PendingScene != null)
                {
                    string scene = s_PendingScene;
                    s_PendingScene = null;
                    LoadScene(scene);
                }
            }
            finally
            {
                InFrame = false;
                InEndOfFrame = false;
                // Code that acts on a tap the frame after it ends still raycasts onto the touched object.
                if (s_Touch != null && ++s_TouchFrame >= s_Touch.Length + AfterTouchFrames) { s_Touch = null; TapTarget = null; }
                if (s_Key != null && ++s_KeyFrame >= 2) s_Key = null;
                PlayerPrefs.Flush();
            }
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count && !QuitRequested; i++) RunFrame();
        }

        public static void RunSeconds(float seconds)
        {
            float end = Time.time + seconds;
            while (Time.time < end - 1e-4f && !QuitRequested) RunFrame();
        }

        /// <summary>Runs an action in the next frame's Update phase (a stand-in's work that takes a moment).</summary>
        internal static void NextUpdate(Action action) { s_NextUpdate.Add(action); }

        /// <summary>A touch on this object at the screen centre: it begins next frame and ends the frame after, and
        /// raycasts hit the object.</summary>
        public static void Tap(GameObject target)
        {
            Vector2 centre = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
            Touch(new[] { centre, centre }, target);
        }

        /// <summary>A one-finger touch through these points (screen pixels), one a frame from the next frame on;
        /// while it lasts, raycasts hit the target, if one is given.</summary>
        public static void Touch(Vector2[] points, GameObject target)
        {
            s_Touch = points;
            s_TouchFrame = 0;
            TapTarget = target;
        }

        /// <summary>A key pressed in the next frame and released in the frame after.</summary>
        public static void PressKey(KeyCode key)
        {
            s_Key = key;
            s_KeyFrame = 0;
        }

        /// <summary>The application is sent to the background (true) or brought back (false).</summary>
        public static void Pause(bool paused)
        {
            Broadcast("OnApplicationPause", paused);
            PlayerPrefs.Flush();
        }

        /// <summary>Quits as the player does: OnApplicationQuit, then every object is destroyed and the prefs saved.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour mb in Running()) Messages.Call(mb, "OnApplicationQuit");
            foreach (GameObject root in SceneRoots().ToList()) DestroyNow(root);
            PlayerPrefs.Save();
            QuitRequested = true;
        }
    }
}
