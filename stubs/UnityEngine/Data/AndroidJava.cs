// Stand-in for Unity's Android bridge (AndroidJavaClass/AndroidJavaObject): dispatches by reflection to C# classes marked [JavaClass].
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    internal sealed class JavaClassAttribute : Attribute
    {
        public readonly string Name;
        public JavaClassAttribute(string name) { Name = name; }
    }

    public class AndroidJavaObject : IDisposable
    {
        static Dictionary<string, Type> classes;
        internal readonly Type type;
        internal readonly object obj;

        public AndroidJavaObject(string className, params object[] args)
        {
            type = Find(className);
            var ctor = Pick(type.GetConstructors(), ref args);
            if (ctor == null) throw new MissingMethodException("java.lang.NoSuchMethodError: no constructor of " + className + " for these arguments");
            obj = Run(() => ((ConstructorInfo)ctor).Invoke(args));
        }

        internal AndroidJavaObject(Type t, object o) { type = t; obj = o; }

        internal static Type Find(string name)
        {
            if (classes == null)
                classes = typeof(JavaClassAttribute).Assembly.GetTypes()
                    .Where(t => t.IsDefined(typeof(JavaClassAttribute), false))
                    .ToDictionary(t => ((JavaClassAttribute)t.GetCustomAttributes(typeof(JavaClassAttribute), false)[0]).Name);
            Type type;
            // An unknown class name throws TypeLoadException here, while Unity reports a missing
            // Java class as an AndroidJavaException.
            if (!classes.TryGetValue(name, out type)) throw new TypeLoadException("java.lang.ClassNotFoundException: " + name);
            return type;
        }

        internal static AndroidJavaObject Wrap(object o)
        {
            return o == null ? null : o as AndroidJavaObject ?? new AndroidJavaObject(o.GetType(), o);
        }

        static object Arg(object v, Type t)
        {
            var j = v as AndroidJavaObject;
            if (j != null) v = j.obj;
            if (v == null) { if (t.IsValueType) throw new InvalidCastException(); return null; }
            if (t.IsInstanceOfType(v)) return v;
            return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// An overload is chosen among the C# methods with the same argument count, preferring the
        /// one whose parameter types exactly match the most arguments and converting the rest with
        /// Convert.ChangeType. Unity instead builds a JNI signature from the argument types.
        /// </summary>
        static MethodBase Pick(IEnumerable<MethodBase> methods, ref object[] args)
        {
            args = args ?? new object[0];
            MethodBase best = null;
            object[] bestArgs = null;
            int bestScore = -1;
            foreach (var m in methods)
            {
                var ps = m.GetParameters();
                if (ps.Length != args.Length) continue;
                var conv = new object[ps.Length];
                int score = 0;
                try
                {
                    for (int i = 0; i < ps.Length; i++)
                    {
                        conv[i] = Arg(args[i], ps[i].ParameterType);
                        if (args[i] != null && args[i].GetType() == ps[i].ParameterType) score++;
                    }
                }
                catch (Exception) { continue; }
                if (score > bestScore) { best = m; bestArgs = conv; bestScore = score; }
            }
            if (best != null) args = bestArgs;
            return best;
        }

        static object Run(Func<object> f)
        {
            try { return f(); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }

        object Invoke(string name, bool isStatic, object[] args)
        {
            var flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            var m = Pick(type.GetMethods(flags).Where(x => x.Name == name).Cast<MethodBase>(), ref args);
            if (m == null) throw new MissingMethodException("java.lang.NoSuchMethodError: no method " + name + " in " + type.Name + " for these arguments");
            return Run(() => m.Invoke(isStatic ? null : obj, args));
        }

        static T Ret<T>(object r)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)Wrap(r);
            if (r == null) return default(T);
            if (r is T) return (T)r;
            return (T)Convert.ChangeType(r, typeof(T), CultureInfo.InvariantCulture);
        }

        MemberInfo Static(string name)
        {
            var flags = BindingFlags.Public | BindingFlags.Static;
            MemberInfo m = (MemberInfo)type.GetField(name, flags) ?? type.GetProperty(name, flags);
            if (m == null) throw new MissingFieldException("java.lang.NoSuchFieldError: " + name + " in " + type.Name);
            return m;
        }

        public void Call(string methodName, params object[] args) { Invoke(methodName, false, args); }
        public T Call<T>(string methodName, params object[] args) { return Ret<T>(Invoke(methodName, false, args)); }
        public void CallStatic(string methodName, params object[] args) { Invoke(methodName, true, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return Ret<T>(Invoke(methodName, true, args)); }

        public T GetStatic<T>(string fieldName)
        {
            var m = Static(fieldName);
            return Ret<T>(m is FieldInfo ? ((FieldInfo)m).GetValue(null) : ((PropertyInfo)m).GetValue(null, null));
        }

        public void SetStatic<T>(string fieldName, T val)
        {
            var m = Static(fieldName);
            if (m is FieldInfo) ((FieldInfo)m).SetValue(null, Arg(val, ((FieldInfo)m).FieldType));
            else ((PropertyInfo)m).SetValue(null, Arg(val, ((PropertyInfo)m).PropertyType), null);
        }

        /// <summary>
        /// This does nothing here, whereas Unity's Dispose releases the underlying Java reference.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(Find(className), null) { }
    }
}
