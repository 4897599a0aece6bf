/*
 * Stand-in for UnityEngine.SceneManagement. Scenes are not written, so a loaded scene starts
 * empty: LoadScene takes effect at the end of the current frame (or of the next one, when called
 * between frames), as in the engine: every root object that is not DontDestroyOnLoad is destroyed,
 * the named scene becomes the active one and sceneLoaded is raised. A scene is named after the
 * last part of the path it was loaded by ("AgentAliens/MapScreen" gives "MapScreen"); build
 * indexes are given in the order that scenes are first loaded, the first scene being 0.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal int m_Handle;

        public string name { get { return SceneManager.Path(m_Handle, true); } }

        public string path { get { return SceneManager.Path(m_Handle, false); } }

        public int buildIndex { get { return SceneManager.BuildIndex(m_Handle); } }

        public bool isLoaded { get { return SceneManager.IsLoaded(m_Handle); } }

        public bool IsValid() { return m_Handle > 0; }

        /// <summary>The live root objects made in this scene, DontDestroyOnLoad ones and prefabs left out.</summary>
        public GameObject[] GetRootGameObjects()
        {
            var list = new List<GameObject>();
            foreach (var go in Engine.AllGameObjects())
                if ((object)go.transform.parent == null && go.m_Scene == m_Handle && !go.m_DontDestroyOnLoad && !go.m_Asset) list.Add(go);
            return list.ToArray();
        }

        public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }

        public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }

        public override bool Equals(object other) { return other is Scene s && s.m_Handle == m_Handle; }

        public override int GetHashCode() { return m_Handle; }
    }

    public static class SceneManager
    {
        static readonly List<string> s_Paths = new List<string>();
        static readonly List<string> s_BuildOrder = new List<string>();
        static readonly List<string> s_Pending = new List<string>();
        static int s_Active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return new Scene { m_Handle = ActiveHandle }; }

        public static void LoadScene(string sceneName) { s_Pending.Add(sceneName); }

        internal static int ActiveHandle
        {
            get
            {
                if (s_Active == 0) s_Active = Open("");
                return s_Active;
            }
        }

        internal static string Path(int handle, bool nameOnly)
        {
            if (handle <= 0 || handle > s_Paths.Count) return null;
            string p = s_Paths[handle - 1];
            return nameOnly ? p.Substring(p.LastIndexOf('/') + 1) : p;
        }

        internal static int BuildIndex(int handle)
        {
            string p = Path(handle, false);
            return p == null ? -1 : s_BuildOrder.IndexOf(p);
        }

        internal static bool IsLoaded(int handle) { return handle == s_Active && handle != 0; }

        static int Open(string path)
        {
            s_Paths.Add(path);
            if (!s_BuildOrder.Contains(path)) s_BuildOrder.Add(path);
            return s_Paths.Count;
        }

        /// <summary>Called by the Engine at the end of each frame: carries out the loads asked for.</summary>
        internal static void FinishLoads()
        {
            while (s_Pending.Count > 0)
            {
                string path = s_Pending[0];
                s_Pending.RemoveAt(0);
                foreach (var go in Engine.AllGameObjects())
                    if (!go.m_Destroyed && (object)go.transform.parent == null && !go.m_DontDestroyOnLoad && !go.m_Asset) Engine.DestroyNow(go);
                s_Active = Open(path);
                Time.levelLoadTime = Time.time;
                var handler = sceneLoaded;
                if (handler != null) handler(GetActiveScene(), LoadSceneMode.Single);
            }
        }

        /// <summary>Forgets every scene; the next object made is in a fresh first scene named sceneName.</summary>
        internal static void Reset(string sceneName)
        {
            s_Paths.Clear();
            s_BuildOrder.Clear();
            s_Pending.Clear();
            s_Active = Open(sceneName);
        }
    }
}
