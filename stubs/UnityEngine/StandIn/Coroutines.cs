// Stand-in for the Unity engine's coroutine scheduler (not a UnityEngine type): runs an IEnumerator up to its first
// yield at once, then resumes it as Unity does: null after next frame's Update, WaitForSeconds once game time has
// passed, WaitForEndOfFrame at the end of the frame, a Coroutine or a nested IEnumerator when it has finished, and
// a WWW when it is done.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.StandIn
{
    internal static class Coroutines
    {
        private static readonly List<Coroutine> s_Running = new List<Coroutine>();

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName = null)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner, root = routine, methodName = methodName };
            co.stack.Push(routine);
            s_Running.Add(co);
            Advance(co);
            return co;
        }

        public static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in s_Running.Where(c => c.owner == owner && c.root == routine).ToList()) Finish(co);
        }

        public static void Stop(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && routine.owner == owner) Finish(routine);
        }

        public static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in s_Running.Where(c => c.owner == owner && c.methodName == methodName).ToList()) Finish(co);
        }

        public static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_Running.Where(c => ReferenceEquals(c.owner, owner)).ToList()) Finish(co);
        }

        private static void Finish(Coroutine co)
        {
            co.done = true;
            s_Running.Remove(co);
        }

        /// <summary>Runs the coroutine until its next yield, or its end.</summary>
        private static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (System.Exception e) { Messages.Report(e); Finish(co); return; }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object yielded = top.Current;
                IEnumerator nested = yielded as IEnumerator;
                if (nested != null) { co.stack.Push(nested); continue; }
                Wait(co, yielded);
                return;
            }
        }

        private static void Wait(Coroutine co, object yielded)
        {
            co.waitingOn = yielded;
            co.readyFrame = Time.frameCount + 1;
            WaitForSeconds seconds = yielded as WaitForSeconds;
            if (seconds != null) co.resumeAt = Time.time + seconds.m_Seconds;
            if (yielded is WaitForEndOfFrame)
                co.readyFrame = Engine.InFrame && !Engine.InEndOfFrame ? Time.frameCount : Time.frameCount + 1;
        }

        private static bool Ready(Coroutine co)
        {
            object w = co.waitingOn;
            if (w is WaitForEndOfFrame) return false;
            if (Time.frameCount < co.readyFrame) return false;
            if (w is WaitForSeconds) return Time.time >= co.resumeAt - 1e-5f;
            Coroutine other = w as Coroutine;
            if (other != null) return other.done;
            WWW www = w as WWW;
            if (www != null) return www.isDone;
            return true;
        }

        public static void RunUpdatePhase()
        {
            foreach (Coroutine co in s_Running.ToList())
                if (!co.done && Alive(co) && Ready(co)) Advance(co);
        }

        public static void RunEndOfFramePhase()
        {
            foreach (Coroutine co in s_Running.ToList())
                if (!co.done && Alive(co) && co.waitingOn is WaitForEndOfFrame && Time.frameCount >= co.readyFrame) Advance(co);
        }

        private static bool Alive(Coroutine co)
        {
            if (co.owner == null) { Finish(co); return false; }
            return true;
        }
    }
}
