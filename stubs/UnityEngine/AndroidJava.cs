/*
 * Stand-ins for UnityEngine.AndroidJavaObject and AndroidJavaClass. There is no JVM: a call that
 * returns a Java object gives an empty AndroidJavaObject, any other call gives the type's default.
 * Each object records the calls made on it (Calls), so that what reached the device can be seen.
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
            Record(methodName, args);
            return Default<T>();
        }

        public void CallStatic(string methodName, params object[] args) { }

        public T CallStatic<T>(string methodName, params object[] args) { return Default<T>(); }

        public T Get<T>(string fieldName) { return Default<T>(); }

        public void Set<T>(string fieldName, T val) { }

        public T GetStatic<T>(string fieldName) { return Default<T>(); }

        public void SetStatic<T>(string fieldName, T val) { }

        public void Dispose() { }

        void Record(string methodName, object[] args)
        {
            Calls.Add(methodName + "(" + string.Join(", ", (args ?? new object[0]).Select(Show)) + ")");
        }

        static string Show(object arg)
        {
            var list = arg as IEnumerable;
            if (list == null || arg is string) return arg == null ? "null" : arg.ToString();
            return "[" + string.Join(", ", list.Cast<object>()) + "]";
        }

        static T Default<T>()
        {
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T))) return (T)(object)new AndroidJavaObject(null);
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
