// Stand-in for UnityEngine (engine not available here): immediate-mode GUI; nothing is drawn, label texts are recorded.
using System.Collections.Generic;
namespace UnityEngine
{
    public static class GUI
    {
        public static readonly List<string> Labels = new List<string>();
        public static Color color = Color.white, contentColor = Color.white, backgroundColor = Color.white;
        public static void Label(Rect position, string text) { Labels.Add(text); }
    }

    public sealed class GUILayoutOption { }

    public static class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options) { GUI.Labels.Add(text); }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
        public static void EndScrollView() { }
    }
}
