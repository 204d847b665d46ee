// Stand-in for the Unity engine (UnityEngine): the device. Screen is a fixed 1280x720 landscape phone, SystemInfo a
// fixed 4-core 2 GB phone with no graphics device; full-screen movies and the on-screen keyboard are printed, not
// shown; asset bundles hold nothing; UnityException and Profiler.
using System;

namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
        public static bool fullScreen { get { return true; } }
    }

    public static class SystemInfo
    {
        public static int processorCount { get { return 4; } }
        /// <summary>Megabytes.</summary>
        public static int systemMemorySize { get { return 2048; } }
        /// <summary>Unknown (-1), as Unity reports without a graphics device.</summary>
        public static int graphicsPixelFillrate { get { return -1; } }
        public static int graphicsDeviceID { get { return 0; } }
        public static string graphicsDeviceName { get { return "Null Device"; } }
        public static string graphicsDeviceVendor { get { return "Unity Technologies"; } }
        public static int graphicsDeviceVendorID { get { return 0; } }
    }

    public enum FullScreenMovieControlMode { CancelOnInput = 2, Hidden = 3 }

    public enum FullScreenMovieScalingMode { AspectFit = 1, AspectFill = 2 }

    public static class Handheld
    {
        /// <summary>Prints the movie it was asked to play and returns, as if it had been watched to the end.</summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            Debug.Log("Handheld.PlayFullScreenMovie: " + path + " (" + controlMode + ", " + scalingMode + ")");
            return true;
        }
    }

    public enum TouchScreenKeyboardType { Default = 0 }

    /// <summary>The on-screen keyboard: no one types on it, so it keeps the text it is given and is never done.</summary>
    public class TouchScreenKeyboard
    {
        private TouchScreenKeyboard(string text) { this.text = text; }

        public static bool hideInput { get; set; }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert)
        {
            Debug.Log("TouchScreenKeyboard.Open(\"" + text + "\", " + keyboardType + ")");
            return new TouchScreenKeyboard(text);
        }

        public string text { get; set; }
        public bool done { get { return false; } }
    }

    /// <summary>The asset bundle cache: on and ready.</summary>
    public static class Caching
    {
        public static bool enabled { get { return true; } }
        public static bool ready { get { return true; } }
    }

    /// <summary>A downloaded bundle: its content is not readable here, so it holds no assets.</summary>
    public class AssetBundle : Object
    {
        internal AssetBundle() { }

        public Object mainAsset { get { return null; } }
        public Object Load(string name, Type type) { return null; }
        public Object[] LoadAll() { return new Object[0]; }
        public Object[] LoadAll(Type type) { return new Object[0]; }
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public static class Profiler
    {
        /// <summary>Bytes held by the managed heap.</summary>
        public static uint GetTotalAllocatedMemory() { return (uint)Math.Min(GC.GetTotalMemory(false), uint.MaxValue); }
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }
}
