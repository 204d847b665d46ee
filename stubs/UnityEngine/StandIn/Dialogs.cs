// Stand-in for the device's own dialogs (not a UnityEngine type): a native message box, a text prompt or an SDK's
// dialog (log-in, share, app request) is the user's to answer. A stand-in opens one here; it is printed and waits
// until the start's answer line gives the user's answer (the button, and the text or choice, as words), oldest first.
using System;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
    public static class Dialogs
    {
        private static readonly Queue<KeyValuePair<string, Action<string[]>>> s_Open = new Queue<KeyValuePair<string, Action<string[]>>>();

        public static int OpenCount { get { return s_Open.Count; } }

        /// <summary>Shows a dialog; the answer is handed on when the user gives it.</summary>
        public static void Open(string description, Action<string[]> answer)
        {
            Debug.Log(description + " (waiting for an answer)");
            s_Open.Enqueue(new KeyValuePair<string, Action<string[]>>(description, answer));
        }

        /// <summary>The user answers the oldest open dialog; false when none is open.</summary>
        public static bool Answer(string[] words)
        {
            if (s_Open.Count == 0) return false;
            // The answer reaches the game as a plug-in's callback does: what it throws is logged, the app goes on.
            try { s_Open.Dequeue().Value(words); }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }
    }
}
