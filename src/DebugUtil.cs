using System.Diagnostics;
using System;
using UnityEngine;

/// <summary>
/// Static debug utility which can be compiled when certain preprocessor defines are used.
/// <para>
/// Preprocessor defines:
/// DEBUG - Normal debug checking
/// LOGLEVEL_INFO | LOGLEVEL_WARNING - Choose which level of Debug messages are enabled at build
/// </para>
/// </summary>
public static class DebugUtil
{
    /// <summary>
    /// Always false, so callers that check this flag skip their debug work.
    /// </summary>
    public static bool enabled
    {
        get
        {
            return false;
        }
    }

#region assertions
    /// <summary>
    /// Assertion hook; a failed condition currently has no effect.
    /// </summary>
    [Conditional("DEBUG")]
    public static void Assert(bool condition, string message = "", UnityEngine.Object context = null)
    {
        // Empty on purpose; only AssertLog and the exception overload report a failure.
        if (!condition)
        {
        }
    }

    /// <summary>
    /// If this assertion fails then it will output an error to the console.
    /// </summary>
    [Conditional("DEBUG")]
    public static void AssertLog(bool condition, string message = "", UnityEngine.Object context = null)
    {
        if (!condition)
        {
            UnityEngine.Debug.LogError("AssertLog Failed: " + message, context);
        }
    }

    /// <summary>
    /// If this assertion fails then it will throw the exception specified. This application state should not continue
    /// after this point.
    /// </summary>
    [Conditional("DEBUG")]
    public static void Assert(bool condition, Exception failureException, UnityEngine.Object context)
    {
        // failureException must not be null when the condition is false, because its Message is
        // read before it is thrown.
        if (!condition)
        {
            UnityEngine.Debug.LogError("Assert Failed: " + failureException.Message, context);
            // Compiled only under DEBUG, so release builds never throw here.
            throw failureException;
        }
    }
#endregion

    /// <summary>
    /// Logs a message to the console.
    /// </summary>
    [Conditional("LOGLEVEL_INFO")]
    public static void Log(string message, UnityEngine.Object context = null)
    {
        // Log output needs LOGLEVEL_INFO; LogWarning also compiles under LOGLEVEL_WARNING, and
        // LogError needs DEBUG.
        UnityEngine.Debug.Log(message, context);
    }

    /// <summary>
    /// Logs a message to the console.
    /// </summary>
    [Conditional("LOGLEVEL_INFO"), Conditional("LOGLEVEL_WARNING")]
    public static void LogWarning(string message, UnityEngine.Object context = null)
    {
        UnityEngine.Debug.LogWarning(message, context);
    }

    /// <summary>
    /// Logs a message to the console.
    /// </summary>
    [Conditional("DEBUG")]
    public static void LogError(string message, UnityEngine.Object context = null)
    {
        UnityEngine.Debug.LogError(message, context);
    }

#region extensions
    /// <summary>
    /// Assertion hook; a failed condition currently has no effect.
    /// </summary>
    [Conditional("DEBUG")]
    public static void Assert(this GameObject go, bool condition, string msg = "", UnityEngine.Object context = null)
    {
    }

    /// <summary>
    /// Assertion hook; a failed condition currently has no effect.
    /// </summary>
    [Conditional("DEBUG")]
    public static void Assert(this Component component, bool condition, string msg = "", UnityEngine.Object context = null)
    {
    }
#endregion extensions

    /// <summary>
    /// Leaves a runtime reminder in DEBUG builds.
    /// </summary>
    [Conditional("DEBUG")]
    public static void Todo(string message = "")
    {
        UnityEngine.Debug.LogWarning("TODO " + message);
    }
}
