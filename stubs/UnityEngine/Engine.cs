/*
 * The stand-in's player loop: what Unity itself does between the game's scripts. It keeps every
 * live GameObject, wakes components, and each call of Step runs one frame: queued main-thread
 * work, Start for new behaviours, FixedUpdate, Update, coroutines and Invoke, LateUpdate,
 * end-of-frame coroutines, then the destroys that are due and the scene loads asked for. A host or
 * a test drives time by calling Step; Reset empties the world.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Engine
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
        static readonly ConcurrentQueue<Action> s_MainThread = new ConcurrentQueue<Action>();
        static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
        static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        static double s_LastStep;

        class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
            public float repeat;
        }

        /// <summary>Runs one frame with the real time passed since the last frame (at most Time.maximumDeltaTime).</summary>
        public static void Step()
        {
            double now = s_Clock.Elapsed.TotalSeconds;
            float dt = (float)Math.Min(now - s_LastStep, Time.maximumDeltaTime);
            Step(dt);
        }

        /// <summary>Runs one frame that lasts deltaTime seconds of unscaled time.</summary>
        public static void Step(float deltaTime)
        {
            s_LastStep = s_Clock.Elapsed.TotalSeconds;
            Time.Advance(deltaTime);
            Action work;
            while (s_MainThread.TryDequeue(out work)) Guard(work);

            foreach (var b in Behaviours())
            {
                if (b.m_Started || !b.isActiveAndEnabled) continue;
                b.m_Started = true;
                var start = FindMethod(b.GetType(), "Start");
                if (start == null) continue;
                var r = Call(b, start, null) as IEnumerator;
                if (r != null) StartCoroutine((MonoBehaviour)b, r, null);
            }

            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics2D.Simulate(Time.fixedDeltaTime);
                if (FixedStep != null) Guard(FixedStep);
            }
            Broadcast("Update");
            RunCoroutines(false);
            RunInvokes();
            Broadcast("LateUpdate");
            RunCoroutines(true);
            RunDestroys();
            SceneManagement.SceneManager.FinishLoads();
        }

        /// <summary>Hook for parts of the stand-in that work on the fixed step (physics).</summary>
        public static event Action FixedStep;

        /// <summary>Queues work, from any thread, for the start of the next frame on the main thread.</summary>
        public static void Post(Action work) { s_MainThread.Enqueue(work); }

        /// <summary>Destroys every object at once and forgets all coroutines, invokes, time, scenes,
        /// registered prefabs and the PlayerPrefs in memory (the next use reads their file again).</summary>
        public static void Reset() { Reset(""); }

        /// <summary>Reset, with the fresh first scene named sceneName.</summary>
        public static void Reset(string sceneName)
        {
            // The scene's objects go first, while the registered prefabs that their OnDestroy may use still stand.
            foreach (var go in s_Objects.ToArray())
                if ((object)go.transform.parent == null && !go.m_Asset) DestroyNow(go);
            foreach (var go in s_Objects.ToArray())
                if ((object)go.transform.parent == null) DestroyNow(go);
            s_Objects.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_Destroys.Clear();
            Action ignored;
            while (s_MainThread.TryDequeue(out ignored)) { }
            Time.Reset();
            PlayerPrefs.Forget();
            Resources.Forget();
            Physics2D.Forget();
            SceneManagement.SceneManager.Reset(sceneName);
            // The outside SDKs' stand-ins start again too, as in a new process.
            FuseSDK.Forget();
            Advertisements.Advertisement.Forget();
            GooglePlayGames.PlayGamesPlatform.Forget();
            Social.Forget();
            LocalNotification.Sent.Clear();
            LocalNotification.Cancelled.Clear();
            UniAndroidPermission.Forget();
        }

        internal static IEnumerable<GameObject> AllGameObjects() { return s_Objects.ToArray(); }

        internal static void Register(GameObject go) { s_Objects.Add(go); }

        static List<Behaviour> Behaviours()
        {
            var list = new List<Behaviour>();
            foreach (var go in s_Objects.ToArray())
                foreach (var c in go.m_Components)
                    if (c is MonoBehaviour b && !b.m_Destroyed) list.Add(b);
            return list;
        }

        static void Broadcast(string message)
        {
            foreach (var b in Behaviours())
            {
                if (!b.m_Started || !b.isActiveAndEnabled) continue;
                var m = FindMethod(b.GetType(), message);
                if (m != null) Call(b, m, null);
            }
        }

        static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static object Call(Object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return null;
        }

        internal static void CallMessage(Object target, string message)
        {
            var m = FindMethod(target.GetType(), message);
            if (m != null) Call(target, m, null);
        }

        /// <summary>Finds a parameterless instance method by name, private ones of base classes included.</summary>
        internal static MethodInfo FindMethod(Type type, string name) { return FindMessage(type, name, null, true); }

        /// <summary>Finds a method by name taking no parameter or the one value given.</summary>
        internal static MethodInfo FindMessage(Type type, string name, object value) { return FindMessage(type, name, value, false); }

        static MethodInfo FindMessage(Type type, string name, object value, bool noArgs)
        {
            string key = type.FullName + ":" + name + ":" + (noArgs ? "-" : value == null ? "null" : value.GetType().FullName);
            MethodInfo found;
            if (s_Methods.TryGetValue(key, out found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 0) { found = m; break; }
                    if (!noArgs && ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                    {
                        found = m;
                        break;
                    }
                }
            }
            s_Methods[key] = found;
            return found;
        }

        /// <summary>Awake, then OnEnable, for a component added to an active object.</summary>
        internal static void Wake(Component c)
        {
            var b = c as Behaviour;
            if ((object)b == null || b.m_Awoken) return;
            b.m_Awoken = true;
            CallMessage(b, "Awake");
            if (b.enabled && !b.m_Destroyed && b.gameObject.activeInHierarchy) CallMessage(b, "OnEnable");
        }

        /// <summary>Called when an object's activeInHierarchy changed: wakes, enables or disables its tree.</summary>
        internal static void ActiveChanged(GameObject go, bool active)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                var b = c as Behaviour;
                if ((object)b == null || b.m_Destroyed) continue;
                if (active)
                {
                    if (!b.m_Awoken) Wake(b);
                    else if (b.enabled) CallMessage(b, "OnEnable");
                }
                else if (b.m_Awoken)
                {
                    if (b.enabled) CallMessage(b, "OnDisable");
                    if (b is MonoBehaviour mb) StopCoroutines(mb, x => true);
                }
            }
            foreach (var child in go.transform.m_Children.ToArray())
                if (child.gameObject.m_ActiveSelf) ActiveChanged(child.gameObject, active);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName, m_StartFrame = Time.frameCount };
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (var co in s_Coroutines.ToArray())
            {
                if (co.m_Owner != (object)owner || !which(co)) continue;
                co.m_Done = true;
                s_Coroutines.Remove(co);
            }
        }

        static void Advance(Coroutine co)
        {
            bool more;
            try { more = co.m_Routine.MoveNext(); }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more || co.m_Done)
            {
                co.m_Done = true;
                s_Coroutines.Remove(co);
                return;
            }
            object y = co.m_Routine.Current;
            co.m_Wait = y;
            if (y is WaitForSeconds ws) co.m_WakeTime = Time.time + ws.m_Seconds;
            else if (y is IEnumerator nested) co.m_Wait = StartCoroutine(co.m_Owner, nested, null);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in s_Coroutines.ToArray())
            {
                if (co.m_Done || co.m_StartFrame == Time.frameCount && !endOfFrame) continue;
                if (co.m_Owner.m_Destroyed)
                {
                    co.m_Done = true;
                    s_Coroutines.Remove(co);
                    continue;
                }
                // Here a yielded WaitForFixedUpdate falls to the last case like any unknown object
                // and resumes at the next frame's Update pass, whereas Unity resumes it after the
                // next fixed step.
                object w = co.m_Wait;
                bool ready;
                if (w is WaitForEndOfFrame) ready = endOfFrame;
                else if (endOfFrame) ready = false;
                else if (w is WaitForSeconds) ready = Time.time >= co.m_WakeTime;
                else if (w is Coroutine inner) ready = inner.m_Done;
                else ready = true;
                if (ready) Advance(co);
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            s_Invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_Invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_Invokes.Exists(i => i.owner == (object)owner && (method == null || i.method == method));
        }

        static void RunInvokes()
        {
            foreach (var i in s_Invokes.ToArray())
            {
                if (i.owner.m_Destroyed) { s_Invokes.Remove(i); continue; }
                if (Time.time < i.time || !s_Invokes.Contains(i)) continue;
                if (i.repeat > 0f) i.time += i.repeat;
                else s_Invokes.Remove(i);
                var m = FindMethod(i.owner.GetType(), i.method);
                if (m != null) Call(i.owner, m, null);
            }
        }

        internal static void QueueDestroy(Object obj, float t)
        {
            s_Destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        static void RunDestroys()
        {
            foreach (var d in s_Destroys.ToArray())
            {
                if (d.Value > Time.time) continue;
                s_Destroys.Remove(d);
                if (!d.Key.m_Destroyed) DestroyNow(d.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            var go = obj as GameObject;
            if ((object)go != null)
            {
                bool active = go.activeInHierarchy;
                foreach (var child in go.transform.m_Children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in go.m_Components.ToArray()) DestroyComponent(c, active);
                var parent = go.transform.parent;
                if ((object)parent != null) parent.m_Children.Remove(go.transform);
                go.m_Destroyed = true;
                s_Objects.Remove(go);
                return;
            }
            var comp = obj as Component;
            if ((object)comp != null)
            {
                // Destroying a Transform here destroys its whole GameObject, whereas Unity refuses
                // to destroy a Transform, logs an error and leaves the object in place.
                if (comp is Transform) { DestroyNow(comp.gameObject); return; }
                DestroyComponent(comp, comp.gameObject.activeInHierarchy);
                comp.gameObject.m_Components.Remove(comp);
                return;
            }
            obj.m_Destroyed = true;
        }

        static void DestroyComponent(Component c, bool active)
        {
            var b = c as Behaviour;
            if ((object)b != null && b.m_Awoken)
            {
                if (active && b.enabled) CallMessage(b, "OnDisable");
                CallMessage(b, "OnDestroy");
            }
            if (b is MonoBehaviour mb)
            {
                StopCoroutines(mb, x => true);
                CancelInvoke(mb, null);
            }
            c.m_Destroyed = true;
        }
    }
}
