// Stand-in for the Unity engine (UnityEngine): WWWForm, a form of text fields and binary parts (a file's bytes), kept as
// they were added for the code that sends the form.
using System.Collections.Generic;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly Dictionary<string, string> Fields = new Dictionary<string, string>();
        internal readonly Dictionary<string, byte[]> BinaryData = new Dictionary<string, byte[]>();

        public void AddField(string fieldName, string value)
        {
            Fields[fieldName] = value;
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            BinaryData[fieldName] = contents;
        }
    }
}
