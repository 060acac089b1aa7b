// Stand-in for UnityEngine.TextAsset and the UnityEngine.Networking namespace (engine not available here).
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        internal TextAsset(byte[] bytes) { data = bytes; }
        public byte[] bytes { get { return (byte[])data.Clone(); } }
        public string text { get { return new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF'); } }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
    }
}
