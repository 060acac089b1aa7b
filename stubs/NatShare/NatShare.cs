// Stand-in for NatShare (native sharing is not available here): prints what would be shared, then calls back.
using System;
using UnityEngine;

namespace NatShareU
{
    public static class NatShare
    {
        public static void Share(Texture2D image, string text, Action callback)
        {
            Console.WriteLine("[NatShare] Share image " + (image != null ? image.width + "x" + image.height : "none") + " text: " + text);
            callback?.Invoke();
        }

        public static void ShareTxt(string text, Action callback)
        {
            Console.WriteLine("[NatShare] Share text: " + text);
            callback?.Invoke();
        }
    }
}
