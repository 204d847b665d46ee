// Stand-in for the Unity engine's Invoke and InvokeRepeating (not a UnityEngine type): calls a behaviour's method by
// name once its game time has come, and again at its repeat rate, until cancelled or the behaviour is destroyed.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.StandIn
{
    internal static class Invokes
    {
        private class Entry
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
            public float rate;
        }

        private static readonly List<Entry> s_Entries = new List<Entry>();

        public static void Add(MonoBehaviour owner, string method, float time, float repeatRate)
        {
            s_Entries.Add(new Entry { owner = owner, method = method, due = Time.time + time, rate = repeatRate });
        }

        public static void Cancel(MonoBehaviour owner, string method)
        {
            s_Entries.RemoveAll(e => ReferenceEquals(e.owner, owner) && (method == null || e.method == method));
        }

        public static void Run()
        {
            foreach (Entry e in s_Entries.Where(x => x.due <= Time.time + 1e-5f).OrderBy(x => x.due).ToList())
            {
                if (!s_Entries.Contains(e)) continue;
                if (e.owner == null) { s_Entries.Remove(e); continue; }
                if (e.rate > 0f) e.due += e.rate; else s_Entries.Remove(e);
                bool found;
                Messages.Invoke(e.owner, e.method, null, out found);
                if (!found) Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
            }
        }
    }
}
