// Stand-in for the Android classes the game reaches through the bridge: com.unity3d.player.UnityPlayer, android.os.Build$VERSION, android.content.Intent, android.net.Uri.
using System.Collections.Generic;
using UnityEngine;

namespace AndroidSdk
{
    /// <summary>
    /// UnitySendMessage only queues each message. Deliver empties the queue at each EngineHost
    /// frame start and sends every message to the named object, or logs a warning if no such object
    /// exists.
    /// </summary>
    [JavaClass("com.unity3d.player.UnityPlayer")]
    public static class UnityPlayer
    {
        public static SdkActivity currentActivity = new SdkActivity();
        static List<string[]> queue = new List<string[]>();

        static UnityPlayer() { EngineHost.FrameStarted += Deliver; }

        public static void UnitySendMessage(string obj, string method, string arg)
        {
            lock (queue) queue.Add(new[] { obj, method, arg });
        }

        static void Deliver()
        {
            string[][] now;
            lock (queue) { now = queue.ToArray(); queue.Clear(); }
            foreach (var m in now)
            {
                var go = GameObject.Find(m[0]);
                if (go != null) go.SendMessage(m[1], m[2]);
                else Debug.LogWarning("UnitySendMessage: no object " + m[0] + " for " + m[1]);
            }
        }
    }

    [JavaClass("android.os.Build$VERSION")]
    public static class BuildVersion
    {
        /// <summary>
        /// SDK_INT is 28 unless set, and each read is printed; on Android it is the device's API
        /// level.
        /// </summary>
        static int sdkInt = 28;
        public static int SDK_INT { get { System.Console.WriteLine("[SDK] Build$VERSION.SDK_INT = " + sdkInt); return sdkInt; } set { sdkInt = value; } }
    }

    [JavaClass("android.content.Intent")]
    public class Intent
    {
        public const string ACTION_VIEW = "android.intent.action.VIEW";
        public string action, package;
        public AndroidUri data;
        public Intent setAction(string a) { action = a; return this; }
        public Intent setData(AndroidUri u) { data = u; return this; }
        public Intent setPackage(string p) { package = p; return this; }
    }

    [JavaClass("android.net.Uri")]
    public class AndroidUri
    {
        readonly string uri;
        AndroidUri(string s) { uri = s; }
        public static AndroidUri parse(string s) { return new AndroidUri(s); }
        public override string ToString() { return uri; }
    }
}
