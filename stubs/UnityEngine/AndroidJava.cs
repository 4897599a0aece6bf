/*
 * Stand-ins for UnityEngine.AndroidJavaObject and AndroidJavaClass. There is no JVM: a call that
 * returns a Java object gives an empty AndroidJavaObject, any other call gives the type's default.
 */
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        internal string className { get; private set; }

        public void Call(string methodName, params object[] args) { }

        public T Call<T>(string methodName, params object[] args) { return Default<T>(); }

        public void CallStatic(string methodName, params object[] args) { }

        public T CallStatic<T>(string methodName, params object[] args) { return Default<T>(); }

        public T Get<T>(string fieldName) { return Default<T>(); }

        public void Set<T>(string fieldName, T val) { }

        public T GetStatic<T>(string fieldName) { return Default<T>(); }

        public void SetStatic<T>(string fieldName, T val) { }

        public void Dispose() { }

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
