// Stand-in for the Unity engine (UnityEngine): AndroidJavaObject and AndroidJavaClass. There is no Java VM: each
// call is printed and answers a plain value (0, false, null, or a stand-in object for an object result), except
// android.os.StatFs, which answers from this machine's drive (block size 4096).
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private const long StatFsBlockSize = 4096;
        private readonly string m_ClassName;
        private readonly object[] m_Args;

        public AndroidJavaObject(string className, params object[] args) : this(className, args, true) { }

        internal AndroidJavaObject(string className, object[] args, bool print)
        {
            m_ClassName = className;
            m_Args = args ?? new object[0];
            if (print) Debug.Log("AndroidJavaObject new " + className + "(" + Describe(m_Args) + ")");
        }

        public T Call<T>(string methodName, params object[] args) { return Answer<T>(methodName, args, true); }

        public T Get<T>(string fieldName) { return Answer<T>(fieldName, null, true); }

        public T GetStatic<T>(string fieldName) { return Answer<T>(fieldName, null, false); }

        public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(methodName, args, false); }

        public void Dispose() { }

        private T Answer<T>(string member, object[] args, bool onInstance)
        {
            string call = m_ClassName + "." + member + (args == null ? "" : "(" + Describe(args) + ")");
            Debug.Log((onInstance ? "AndroidJavaObject " : "AndroidJavaClass ") + call);
            object answer;
            if (m_ClassName == "android.os.StatFs" && TryStatFs(member, out answer)) return (T)Convert.ChangeType(answer, typeof(T));
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(call, null, false);
            return default(T);
        }

        /// <summary>StatFs(path): the blocks of the drive that holds the path.</summary>
        private bool TryStatFs(string member, out object answer)
        {
            answer = null;
            string path = m_Args.Length > 0 ? m_Args[0] as string : null;
            if (path == null) return false;
            DriveInfo drive;
            try { drive = new DriveInfo(path); if (!drive.IsReady) return false; }
            catch (ArgumentException) { return false; }
            if (member == "getBlockSize") answer = (int)StatFsBlockSize;
            else if (member == "getAvailableBlocks") answer = (int)Math.Min(drive.AvailableFreeSpace / StatFsBlockSize, int.MaxValue);
            else return false;
            return true;
        }

        private static string Describe(object[] args)
        {
            return string.Join(", ", args.Select(a => a is string ? "\"" + a + "\"" : a is AndroidJavaObject ? ((AndroidJavaObject)a).m_ClassName : a == null ? "null" : a.ToString()));
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, null, false) { }
    }
}
