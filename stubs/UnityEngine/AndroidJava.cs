/*
 * Stand-ins for UnityEngine.AndroidJavaObject and AndroidJavaClass. There is no JVM: a call that
 * returns a Java object gives an empty AndroidJavaObject named after that call, any other call gives
 * the type's default; a static field that holds a Java object (UnityPlayer.currentActivity) is the
 * same object at every read. Each object records the calls made on it (Calls), so that what reached
 * the device can be seen; an object passed as an argument shows as its name and its own calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        internal string className { get; private set; }

        /// <summary>Not in the engine: the calls made on this object, in order, as "method(arg, ...)".</summary>
        public readonly List<string> Calls = new List<string>();

        public void Call(string methodName, params object[] args) { Record(methodName, args); }

        public T Call<T>(string methodName, params object[] args)
        {
            return Default<T>(Record(methodName, args));
        }

        public void CallStatic(string methodName, params object[] args) { Record(methodName, args); }

        public T CallStatic<T>(string methodName, params object[] args) { return Default<T>(Record(methodName, args)); }

        public T Get<T>(string fieldName) { return Default<T>(fieldName); }

        public void Set<T>(string fieldName, T val) { }

        public T GetStatic<T>(string fieldName)
        {
            object value;
            string key = className + "." + fieldName;
            if (!typeof(AndroidJavaObject).IsAssignableFrom(typeof(T))) return default(T);
            if (!s_StaticObjects.TryGetValue(key, out value)) s_StaticObjects[key] = value = new AndroidJavaObject(key);
            return (T)value;
        }

        public void SetStatic<T>(string fieldName, T val) { }

        public void Dispose() { }

        static readonly Dictionary<string, object> s_StaticObjects = new Dictionary<string, object>();

        string Record(string methodName, object[] args)
        {
            string call = methodName + "(" + string.Join(", ", (args ?? new object[0]).Select(Show)) + ")";
            Calls.Add(call);
            return call;
        }

        static string Show(object arg)
        {
            var obj = arg as AndroidJavaObject;
            if (obj != null) return obj.className + (obj.Calls.Count == 0 ? "" : "{" + string.Join("; ", obj.Calls) + "}");
            var list = arg as IEnumerable;
            if (list == null || arg is string) return arg == null ? "null" : arg.ToString();
            return "[" + string.Join(", ", list.Cast<object>()) + "]";
        }

        T Default<T>(string member)
        {
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T))) return (T)(object)new AndroidJavaObject(className + "." + member);
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
