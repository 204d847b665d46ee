using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;

namespace Start
{
    /// <summary>
    /// The start: does what the Unity player would. It registers the scene table, loads the first scene, and then
    /// reads typed lines from stdin, each an input event the engine, NGUI or the Flash movie would deliver:
    ///   call &lt;Type&gt; &lt;Method&gt;            a button's handler (no arguments) on the active component of that type
    ///   flash &lt;Method&gt; [args...]          the Flash movie calling that ScaleformMovie callback
    ///   tap &lt;object name&gt;                a touch on that object (runs the two frames of the touch; it gets
    ///                                    NGUI's press, release and click)
    ///   swipe &lt;x1&gt; &lt;y1&gt; &lt;x2&gt; &lt;y2&gt; [frames]  a one-finger touch moving between two screen points (0-1 across)
    ///   drag &lt;object name&gt; &lt;x1&gt; &lt;y1&gt; &lt;x2&gt; &lt;y2&gt; [frames]  the same, on that object (raycasts hit it; a widget
    ///                                    gets NGUI's press, drags and release)
    ///   key &lt;KeyCode&gt;                   a key pressed and released (the device's back key is Escape)
    ///   slide &lt;object name&gt; &lt;value&gt;     the user moves that slider to a value (0 to 1)
    ///   answer &lt;button&gt; [text...]        the user's answer to the oldest open dialog (native or SDK)
    ///   frames &lt;n&gt;, wait &lt;seconds&gt;, pause, resume, quit (also at the end of input)
    /// Options: --data DIR (the device's data folder), --server HOST:PORT (the game server), --scene NAME.
    /// </summary>
    public static class Program
    {
        public const string DefaultServer = "127.0.0.1:5080";

        /// <summary>The game server's HOST:PORT; the scene's network manager is pointed at it.</summary>
        public static string Server { get; private set; }

        public static int Main(string[] args)
        {
            string data = "data", server = DefaultServer, scene = Scenes.First;
            for (int i = 0; i < args.Length; i++)
            {
                if (i + 1 < args.Length && args[i] == "--data") data = args[++i];
                else if (i + 1 < args.Length && args[i] == "--server") server = args[++i];
                else if (i + 1 < args.Length && args[i] == "--scene") scene = args[++i];
                else
                {
                    Console.Error.WriteLine("usage: start [--data DIR] [--server HOST:PORT] [--scene NAME]");
                    return 2;
                }
            }
            Engine.DataPath = Path.GetFullPath(data);
            Server = server;
            EvneDor.FuzzNetterManager.ServerAddress = server;
            Scenes.Register();
            Prefabs.Register();
            if (!Engine.HasScene(scene))
            {
                Console.Error.WriteLine("no scene named " + scene);
                return 2;
            }
            Engine.LoadScene(scene);
            string line;
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
                Console.WriteLine("> " + line.Trim());
                if (!Execute(Split(line))) break;
            }
            Engine.Quit();
            return 0;
        }

        /// <summary>Runs one typed line; false when it asks to quit.</summary>
        private static bool Execute(List<string> words)
        {
            string[] rest = words.Skip(1).ToArray();
            switch (words[0])
            {
                case "frames": Engine.RunFrames(int.Parse(rest[0], CultureInfo.InvariantCulture)); return true;
                case "wait": Engine.RunSeconds(float.Parse(rest[0], CultureInfo.InvariantCulture)); return true;
                case "quit": return false;
                case "pause": Engine.Pause(true); return true;
                case "resume": Engine.Pause(false); return true;
                case "call": if (rest.Length == 2) Call(rest[0], rest[1]); else Console.WriteLine("call: needs <Type> <Method> and takes no arguments (a button's click passes none)"); return true;
                case "flash": if (rest.Length >= 1) Flash(rest[0], rest.Skip(1).ToArray()); else Console.WriteLine("flash: needs <Method>"); return true;
                case "tap": Tap(string.Join(" ", rest)); return true;
                case "swipe": Swipe(null, rest); return true;
                case "drag": if (rest.Length >= 5) Swipe(rest[0], rest.Skip(1).ToArray()); else Console.WriteLine("drag: needs <object> <x1> <y1> <x2> <y2>"); return true;
                case "key": Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest[0], true)); Engine.RunFrames(2); return true;
                case "slide": if (rest.Length >= 2) Slide(rest[0], float.Parse(rest[1], CultureInfo.InvariantCulture)); else Console.WriteLine("slide: needs <object> <value>"); return true;
                case "answer": if (!Dialogs.Answer(rest)) Console.WriteLine("answer: no dialog is open"); return true;
                default: Console.WriteLine("unknown input: " + words[0]); return true;
            }
        }

        /// <summary>Words separated by spaces; "quoted text" is one word.</summary>
        private static List<string> Split(string line)
        {
            List<string> words = new List<string>();
            int i = 0;
            while (i < line.Length)
            {
                if (char.IsWhiteSpace(line[i])) { i++; continue; }
                if (line[i] == '"')
                {
                    int end = line.IndexOf('"', i + 1);
                    if (end < 0) end = line.Length;
                    words.Add(line.Substring(i + 1, end - i - 1));
                    i = end + 1;
                }
                else
                {
                    int end = i;
                    while (end < line.Length && !char.IsWhiteSpace(line[end])) end++;
                    words.Add(line.Substring(i, end - i));
                    i = end;
                }
            }
            return words;
        }

        /// <summary>A type of the game (or its stand-ins) by its name or full name.</summary>
        internal static Type GameType(string name)
        {
            return typeof(Engine).Assembly.GetTypes().FirstOrDefault(t => t.FullName == name)
                ?? typeof(Engine).Assembly.GetTypes().FirstOrDefault(t => t.Name == name && !t.IsNested);
        }

        private static void Call(string typeName, string methodName)
        {
            Type type = GameType(typeName);
            UnityEngine.Object target = type == null ? null : UnityEngine.Object.FindObjectOfType(type);
            if (target == null)
            {
                Console.WriteLine("call: no active " + typeName);
                return;
            }
            Invoke(target, methodName);
        }

        /// <summary>A button's click or an engine message: a method of that name that takes no arguments.</summary>
        private static void Invoke(object target, string methodName)
        {
            MethodInfo method = null;
            for (Type t = target.GetType(); t != null && method == null; t = t.BaseType)
                method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == 0);
            if (method == null)
            {
                Console.WriteLine("call: " + target.GetType().Name + " has no method " + methodName + " taking no arguments");
                return;
            }
            try
            {
                IEnumerator routine = method.Invoke(target, null) as IEnumerator;
                MonoBehaviour owner = target as MonoBehaviour;
                if (routine != null && owner != null) owner.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        private static void Flash(string method, string[] args)
        {
            Type input = GameType("Scaleform.StandIn.FlashInput");
            if (input == null) { Console.WriteLine("flash: the Scaleform stand-in is not built"); return; }
            input.GetMethod("Call").Invoke(null, new object[] { method, args });
        }

        /// <summary>A touch from one point to another (0-1 across the screen) over some frames (5 unless given). On a
        /// widget, NGUI's camera takes it: the widget gets its press, each move's drag and the release.</summary>
        private static void Swipe(string objectName, string[] args)
        {
            GameObject target = objectName == null ? null : GameObject.Find(objectName);
            if (args.Length < 4 || (objectName != null && target == null))
            {
                Console.WriteLine(args.Length < 4 ? "swipe: needs <x1> <y1> <x2> <y2> [frames]" : "drag: no active object named " + objectName);
                return;
            }
            float[] p = args.Take(4).Select(a => float.Parse(a, CultureInfo.InvariantCulture)).ToArray();
            int frames = Math.Max(2, args.Length > 4 ? int.Parse(args[4], CultureInfo.InvariantCulture) : 5);
            Vector2[] points = Enumerable.Range(0, frames).Select(i => (float)i / (frames - 1))
                .Select(t => new Vector2((p[0] + (p[2] - p[0]) * t) * Screen.width, (p[1] + (p[3] - p[1]) * t) * Screen.height)).ToArray();
            if (target == null || !IsWidget(target))
            {
                Engine.Touch(points, target);
                Engine.RunFrames(frames + Engine.AfterTouchFrames);
                return;
            }
            Engine.Touch(points, null);
            Notify(target, "OnPress", true);
            for (int i = 1; i < frames; i++)
            {
                Engine.RunFrame();
                Notify(target, "OnDrag", points[i] - points[i - 1]);
            }
            Engine.RunFrame();
            Notify(target, "OnPress", false);
            Engine.RunFrames(Engine.AfterTouchFrames);
        }

        /// <summary>The user moves a slider (NGUI's UISlider, a scroll bar) on that object to a value from 0 to 1.</summary>
        private static void Slide(string objectName, float value)
        {
            GameObject target = GameObject.Find(objectName);
            UIProgressBar bar = target == null ? null : target.GetComponent<UIProgressBar>();
            if (bar == null) { Console.WriteLine("slide: no active slider named " + objectName); return; }
            bar.value = value;
            Engine.RunFrames(1);
        }

        /// <summary>Whether NGUI's camera takes a touch on that object (a widget, a button, or anything under a UI root).</summary>
        private static bool IsWidget(GameObject target)
        {
            bool widget = target.GetComponent<UIWidget>() != null || target.GetComponent<UIButton>() != null || target.GetComponent<UIEventTrigger>() != null;
            for (Transform t = target.transform; t != null && !widget; t = t.parent) widget = t.GetComponents<UIRoot>().Length > 0;
            return widget;
        }

        /// <summary>NGUI's camera sends the touched object a message while it is active.</summary>
        private static void Notify(GameObject target, string message, object value)
        {
            if (target != null && target.activeInHierarchy) target.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
        }

        private static void Tap(string objectName)
        {
            GameObject target = GameObject.Find(objectName);
            if (target == null) { Console.WriteLine("tap: no active object named " + objectName); return; }
            // A widget's touch is taken by NGUI's camera: the game camera's raycasts find nothing under it.
            Engine.Tap(IsWidget(target) ? null : target);
            Engine.RunFrames(2 + Engine.AfterTouchFrames);
            // NGUI's camera presses, releases and clicks the touched object: its OnPress and OnClick messages and its
            // button's handlers. They come together, as a tap is over before any tween the press plays (tweens here
            // take no time).
            Notify(target, "OnPress", true);
            Notify(target, "OnPress", false);
            if (target == null || !target.activeInHierarchy) return;
            try
            {
                target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                UIButton button = target.GetComponent<UIButton>();
                if (button != null && button.isEnabled) EventDelegate.Execute(button.onClick);
                UIEventTrigger trigger = target.GetComponent<UIEventTrigger>();
                if (trigger != null) EventDelegate.Execute(trigger.onClick);
            }
            // As in the player, a handler's exception is logged and the game goes on.
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
