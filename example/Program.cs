// The host's part, standing in for the Unity player: runs the player loop at 60 frames a second and
// takes a player's commands from standard input, one a line: wait <s> | click <path> | down <x> <y> |
// move <x> <y> | up | key <KeyCode> | scroll <path> <value> | dump [path] | quit ("#" starts a comment).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Reported by Execute as "[Host] message" with no stack trace, apart from other exceptions,
    /// which are printed whole; Arg, Num, Get, Find and Run throw it for bad commands.
    /// </summary>
    class HostError : Exception { public HostError(string m) : base(m) { } }

    public static class Program
    {
        static int Main()
        {
            Start();
            string line;
            // The loop ends on "quit", at the end of input, or when the game itself has asked to
            // quit.
            while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null && Execute(line)) { }
            Stop();
            return 0;
        }

        public static void Start()
        {
            Scene.Build();
            // One frame runs before the first command is read, so the scene has been started once.
            Frames(1);
        }

        // Runs one command line; false once it is "quit".
        public static bool Execute(string line)
        {
            // A null separator array splits on any whitespace, and empty entries are dropped, so
            // runs of spaces between arguments are harmless.
            var a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // Blank and comment lines are skipped without echoing and keep the session going.
            if (a.Length == 0 || a[0].StartsWith("#")) return true;
            Console.WriteLine("> " + string.Join(" ", a));
            if (a[0] == "quit") return false;
            // A failing command is only printed; the session goes on with the next line.
            try { Run(a); }
            catch (HostError e) { Console.WriteLine("[Host] " + e.Message); }
            catch (Exception e) { Console.WriteLine("[Exception] " + e); }
            return true;
        }

        public static void Stop()
        {
            // When the game quit on its own it is only reported; otherwise the host quits the
            // application itself.
            if (EngineHost.QuitRequested) Console.WriteLine("[Host] the game quit");
            else Application.Quit();
        }

        static void Frames(int n)
        {
            // Each frame is 1/60 s; the loop stops early once the game quits, and an exception
            // inside a frame is printed without stopping the next frames.
            for (int i = 0; i < n && !EngineHost.QuitRequested; i++)
                try { EngineHost.RunFrame(1f / 60); } catch (Exception e) { Console.WriteLine("[Exception] " + e); }
        }

        static string Arg(string[] a, int i) { if (i < a.Length) return a[i]; throw new HostError(a[0] + ": missing argument"); }

        static float Num(string[] a, int i)
        {
            float f;
            // Invariant culture, so "0.5" parses the same whatever the machine's locale.
            if (float.TryParse(Arg(a, i), NumberStyles.Float, CultureInfo.InvariantCulture, out f)) return f;
            throw new HostError(a[0] + ": not a number: " + a[i]);
        }

        static T Get<T>(string path) where T : Component
        {
            var c = Find(path).GetComponent<T>();
            if (c == null) throw new HostError(path + " has no " + typeof(T).Name);
            return c;
        }

        static void Run(string[] a)
        {
            switch (a[0])
            {
                // Seconds become whole frames: "wait 0.5" runs 30, and a value under 1/120 s
                // rounds to 0 and runs none. Like "dump", it returns before the two frames at the
                // end.
                case "wait": Frames(Mathf.RoundToInt(Num(a, 1) * 60)); return;
                case "dump": Dump(a.Length > 1 ? a[1] : null); return;
                case "click":
                    var b = Get<Button>(Arg(a, 1));
                    // A click is refused where a player could not click either: the button must be
                    // active in the hierarchy, enabled and interactable.
                    if (!b.gameObject.activeInHierarchy) throw new HostError(a[1] + " is not active");
                    if (!b.enabled || !b.IsInteractable()) throw new HostError(a[1] + " is not interactable");
                    b.onClick.Invoke();
                    break;
                // Button 0 stays held until "up", so down, move and up make a drag.
                case "down": Input.SetMousePosition(new Vector3(Num(a, 1), Num(a, 2))); Input.SetMouseButton(0, true); break;
                case "move": Input.SetMousePosition(new Vector3(Num(a, 1), Num(a, 2))); break;
                case "up": Input.SetMouseButton(0, false); break;
                case "key":
                    KeyCode k;
                    if (!Enum.TryParse(Arg(a, 1), true, out k)) throw new HostError("no KeyCode " + a[1]);
                    // The key is down for exactly one frame, then released before Run's two
                    // closing frames.
                    Input.SetKey(k, true);
                    Frames(1);
                    Input.SetKey(k, false);
                    break;
                case "scroll": Get<Scrollbar>(Arg(a, 1)).value = Num(a, 2); break;
                default: throw new HostError("unknown command " + a[0]);
            }
            // Two frames after each input command let the game react before the next line is read.
            Frames(2);
        }

        static IEnumerable<Transform> Roots() { return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null); }

        static IEnumerable<Transform> All(Transform t)
        {
            // Depth-first: the node itself, then each child's subtree in child order.
            return new[] { t }.Concat(Enumerable.Range(0, t.childCount).SelectMany(i => All(t.GetChild(i))));
        }

        // "/Root/A/B" from an active scene root; "A/B" from the first object named A anywhere (inactive ones included).
        static GameObject Find(string path)
        {
            // Leading and trailing slashes are dropped and only the first name is split off, e.g.
            // "/Root/A/B" gives ["Root", "A/B"].
            var p = path.Trim('/').Split(new[] { '/' }, 2);
            foreach (var t in path.StartsWith("/") ? Roots() : Roots().SelectMany(All))
            {
                // The first name must match exactly; the rest is resolved below it as a relative
                // Transform.Find path.
                var r = t.name != p[0] ? null : p.Length > 1 ? t.Find(p[1]) : t;
                if (r != null) return r.gameObject;
            }
            throw new HostError("no object at " + path);
        }

        static void Dump(string path)
        {
            var sb = new StringBuilder();
            var go = path == null ? null : Find(path);
            // An inactive object is only noted: the per-object Dump prints nothing for it.
            if (go != null && !go.activeInHierarchy) sb.AppendLine("[Host] " + path + " is not active");
            foreach (var r in go == null ? Roots() : new[] { go.transform }) Dump(r, 0, sb);
            // A GUI pass runs before GUI.Labels is read, and the labels follow the object tree.
            EngineHost.DrawGUI();
            foreach (var l in GUI.Labels) sb.Append("GUI ").AppendLine(l.Replace("\n", "\\n"));
            Console.Write(sb.ToString());
        }

        // One line an active object: name, Text, Image sprite, Button, and for a block "block <tag> at (<x>,<y>)" on screen.
        static void Dump(Transform t, int depth, StringBuilder sb)
        {
            var go = t.gameObject;
            // Skipping an inactive object also skips all its children.
            if (!go.activeInHierarchy) return;
            sb.Append(' ', depth * 2).Append(t.name);
            var text = go.GetComponent<Text>();
            if (text != null && text.enabled) sb.Append(" text=\"").Append((text.text ?? "").Replace("\n", "\\n")).Append('"');
            var image = go.GetComponent<Image>();
            if (image != null && image.sprite != null) sb.Append(" sprite=").Append(image.sprite.name);
            var b = go.GetComponent<Button>();
            if (b != null) sb.Append(b.enabled && b.IsInteractable() ? " [Button]" : " [Button off]");
            var col = go.GetComponent<Collider>();
            int tag;
            // Only objects with an enabled collider and a tag that parses to 0–7 count as blocks.
            if (col != null && col.enabled && int.TryParse(go.tag, out tag) && tag >= 0 && tag < 8)
            {
                // The position is in screen pixels, rounded, so it can be fed straight to "down"
                // and "move".
                var s = Camera.main.WorldToScreenPoint(t.position);
                sb.AppendFormat(" block {0} at ({1},{2})", tag, Mathf.RoundToInt(s.x), Mathf.RoundToInt(s.y));
            }
            sb.AppendLine();
            // Children follow, indented two more spaces per level.
            for (int i = 0; i < t.childCount; i++) Dump(t.GetChild(i), depth + 1, sb);
        }
    }
}
