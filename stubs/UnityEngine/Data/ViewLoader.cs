// Stand-in for Unity's prefab loading: builds an asset GameObject from a view file (plain text outline of nodes and components).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    internal static class ViewLoader
    {
        class Field { public Component comp; public string name, value; public int line; }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static string file;

        internal static GameObject Load(string path, string assetName)
        {
            string prev = file;
            file = Path.GetFileName(path);
            try { return Build(path, assetName); } finally { file = prev; }
        }

        static GameObject Build(string path, string assetName)
        {
            var stack = new List<GameObject>();
            var fields = new List<Field>();
            var inactive = new List<GameObject>();
            GameObject root = null;
            string[] lines = File.ReadAllLines(path);
            for (int n = 0; n < lines.Length; n++)
            {
                string line = lines[n].Replace("\t", "  ");
                string body = line.TrimStart();
                if (body.Length == 0 || body[0] == '#') continue;
                int depth = (line.Length - body.Length) / 2;
                if ((line.Length - body.Length) % 2 != 0) { Err(n, "indentation is not a multiple of 2 spaces"); continue; }
                if (root != null && (depth < 1 || depth > stack.Count)) { Err(n, "bad indentation"); continue; }
                if (root == null && depth != 0) { Err(n, "the first node must not be indented"); depth = 0; }
                var parts = Split(body, '|', false);
                var head = Split(parts[0], ' ', false);
                var go = GameObject.CreateAsset(head.Count > 0 ? head[0] : "");
                if (head.Contains("[inactive]")) inactive.Add(go);
                if (root == null) root = go;
                else go.transform.SetParent(stack[depth - 1].transform, false);
                if (stack.Count > depth) stack.RemoveRange(depth, stack.Count - depth);
                stack.Add(go);
                for (int i = 1; i < parts.Count; i++)
                {
                    var toks = Split(parts[i], ' ', true);
                    if (toks.Count == 0) continue;
                    Type t = FindType(toks[0]);
                    if (t == null) { Err(n, "unknown component " + toks[0]); continue; }
                    Component c = typeof(Transform).IsAssignableFrom(t) && t.IsInstanceOfType(go.transform) ? go.transform : go.AddComponent(t);
                    if (c == null) { Err(n, "can't add " + toks[0]); continue; }
                    for (int k = 1; k < toks.Count; k++)
                    {
                        int eq = toks[k].IndexOf('=');
                        if (eq <= 0) { Err(n, "expected field=value: " + toks[k]); continue; }
                        fields.Add(new Field { comp = c, name = toks[k].Substring(0, eq), value = toks[k].Substring(eq + 1), line = n });
                    }
                }
            }
            if (root == null) return null;
            foreach (var f in fields)
            {
                try { Set(f); }
                catch (Exception e) { Err(f.line, f.comp.GetType().Name + "." + f.name + ": " + (e is TargetInvocationException ? e.InnerException : e).Message); }
            }
            foreach (var go in inactive) go.SetActive(false);
            root.name = assetName;
            return root;
        }

        static void Err(int line, string msg) { Debug.LogError("View " + file + " line " + (line + 1) + ": " + msg); }

        static List<string> Split(string s, char sep, bool joinCommas)
        {
            var res = new List<string>();
            var sb = new StringBuilder();
            int depth = 0;
            bool quote = false;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (quote)
                {
                    if (c == '\\' && i + 1 < s.Length) { sb.Append(c).Append(s[++i]); continue; }
                    if (c == '"') quote = false;
                }
                else if (c == '"') quote = true;
                else if (c == '(' || c == '{' || c == '[') depth++;
                else if (c == ')' || c == '}' || c == ']') depth--;
                else if (depth == 0 && (c == sep || (sep == ' ' && c == '\t')))
                {
                    if (joinCommas && (sb.ToString().EndsWith(",") || NextNonSpace(s, i) == ',')) continue;
                    if (sep != ' ' || sb.Length > 0) res.Add(sep == ' ' ? sb.ToString() : sb.ToString().Trim());
                    sb.Length = 0;
                    continue;
                }
                sb.Append(c);
            }
            if (sep != ' ' || sb.Length > 0) res.Add(sep == ' ' ? sb.ToString() : sb.ToString().Trim());
            return res;
        }

        static char NextNonSpace(string s, int i)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
            return i < s.Length ? s[i] : '\0';
        }

        internal static Type FindType(string name)
        {
            Type t;
            if (types.TryGetValue(name, out t)) return t;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] all;
                try { all = a.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types; }
                foreach (var x in all)
                {
                    if (x == null || !typeof(Component).IsAssignableFrom(x) || (x.Name != name && x.FullName != name)) continue;
                    if (t == null || x.FullName == name || x.Namespace == "UnityEngine") t = x;
                }
            }
            if (t != null) types[name] = t;
            return t;
        }

        static void Set(Field f)
        {
            const BindingFlags bf = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (var t = f.comp.GetType(); t != null; t = t.BaseType)
            {
                var fi = t.GetField(f.name, bf | BindingFlags.DeclaredOnly);
                if (fi != null)
                {
                    // Only public or [SerializeField] fields pass this check, but a public field
                    // marked [NonSerialized] or readonly is still assigned here. Unity's
                    // serialization never stores such fields.
                    if (!fi.IsPublic && !fi.IsDefined(typeof(SerializeField), true)) throw new Exception("field is neither public nor [SerializeField]");
                    fi.SetValue(f.comp, Convert(f.value, fi.FieldType, f.comp));
                    return;
                }
                // Public properties with a setter are also assigned, which runs the setter at load
                // time, whereas Unity's serialization restores fields only and never calls
                // property setters.
                var pi = t.GetProperty(f.name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (pi != null && pi.GetSetMethod() != null)
                {
                    pi.SetValue(f.comp, Convert(f.value, pi.PropertyType, f.comp), null);
                    return;
                }
            }
            throw new Exception("no such field or settable property");
        }

        static object Convert(string v, Type t, Component c)
        {
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = v.Trim().Length == 0 ? new List<string>() : Split(v, ',', false);
                IList list = t.IsArray ? (IList)Array.CreateInstance(et, items.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Count; i++)
                {
                    object o = Convert(items[i], et, c);
                    if (t.IsArray) list[i] = o; else list.Add(o);
                }
                return list;
            }
            if (v == "null" && !t.IsValueType) return null;
            if (v.Length > 1 && v[0] == '"' && v[v.Length - 1] == '"')
            {
                string s = Unescape(v.Substring(1, v.Length - 2));
                if (t == typeof(string) || t == typeof(object)) return s;
                v = s;
            }
            if (t == typeof(string)) return v;
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (v.StartsWith("@"))
                {
                    var a = Resources.Load(v.Substring(1), t == typeof(Object) ? typeof(GameObject) : t);
                    if (a == null) throw new Exception("no asset " + v.Substring(1) + " of type " + t.Name);
                    return a;
                }
                var tr = Node(c.transform, v);
                if (tr == null) throw new Exception("no node " + v);
                if (t.IsAssignableFrom(typeof(GameObject))) return tr.gameObject;
                var comp = tr.GetComponent(t);
                if (comp == null) throw new Exception("node " + v + " has no " + t.Name);
                return comp;
            }
            if (t.IsEnum) return Enum.Parse(t, v.Trim(), true);
            if (t == typeof(bool)) return bool.Parse(v.Trim());
            if (t.IsPrimitive || t == typeof(decimal)) return System.Convert.ChangeType(v.Trim(), t, CultureInfo.InvariantCulture);
            v = v.Trim();
            if (v.StartsWith("{") || v.StartsWith("[")) return JsonUtility.FromJson(v, t);
            if (v.StartsWith("(") && v.EndsWith(")"))
            {
                var nums = v.Substring(1, v.Length - 2).Split(',');
                foreach (var ctor in t.GetConstructors())
                {
                    var ps = ctor.GetParameters();
                    if (ps.Length != nums.Length) continue;
                    var args = new object[ps.Length];
                    try { for (int i = 0; i < ps.Length; i++) args[i] = System.Convert.ChangeType(nums[i].Trim(), ps[i].ParameterType, CultureInfo.InvariantCulture); }
                    catch (Exception) { continue; }
                    return ctor.Invoke(args);
                }
            }
            throw new Exception("can't read '" + v + "' as " + t.Name);
        }

        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char e = s[++i];
                    sb.Append(e == 'n' ? '\n' : e == 't' ? '\t' : e);
                }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }

        static Transform Node(Transform from, string path)
        {
            path = path.Trim();
            if (path.StartsWith("/")) { while (from.parent != null) from = from.parent; path = path.Substring(1); }
            foreach (var seg in path.Split('/'))
            {
                if (from == null) return null;
                if (seg == "" || seg == ".") continue;
                from = seg == ".." ? from.parent : from.Find(seg);
            }
            return from;
        }
    }
}
