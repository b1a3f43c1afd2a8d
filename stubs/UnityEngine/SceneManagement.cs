/*
 * Stand-in for Unity's SceneManager: LoadScene takes effect at the start of the next frame
 * (Engine builds the scene registered under that name), and the scene events fire on each load.
 */
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly string sceneName;
        readonly int index;

        internal Scene(string name, int buildIndex)
        {
            sceneName = name;
            index = buildIndex;
        }

        public string name { get { return sceneName; } }
        public int buildIndex { get { return sceneName == null ? -1 : index; } }
        public string path { get { return sceneName == null ? null : "Assets/Scenes/" + sceneName + ".unity"; } }
        public bool isLoaded { get { return sceneName != null; } }

        public bool IsValid()
        {
            return sceneName != null;
        }
    }

    public static class SceneManager
    {
        static Scene active;

        public static event UnityAction<Scene, Scene> activeSceneChanged;
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        /// <summary>
        /// Counts only the active scene, giving 0 or 1; Unity counts every loaded scene.
        /// </summary>
        public static int sceneCount { get { return active.IsValid() ? 1 : 0; } }

        public static Scene GetActiveScene()
        {
            return active;
        }

        /// <summary>
        /// The index is ignored and the active scene returned, whereas Unity returns the loaded
        /// scene at that index.
        /// </summary>
        public static Scene GetSceneAt(int index)
        {
            return active;
        }

        public static void LoadScene(string sceneName)
        {
            Engine.RequestLoad(sceneName);
        }

        internal static readonly List<string> buildOrder = new List<string>();

        internal static void RaiseUnloaded(Scene old)
        {
            Raise(sceneUnloaded, old);
        }

        internal static void SetActive(Scene old, Scene scene)
        {
            active = scene;
            Raise(activeSceneChanged, old, scene);
            Raise(sceneLoaded, scene, LoadSceneMode.Single);
        }

        static void Raise(System.Delegate handlers, params object[] args)
        {
            if (handlers == null)
            {
                return;
            }
            foreach (var handler in handlers.GetInvocationList())
            {
                try
                {
                    handler.DynamicInvoke(args);
                }
                catch (System.Exception e)
                {
                    Engine.LogException(e);
                }
            }
        }

        internal static void Reset()
        {
            active = new Scene();
            buildOrder.Clear();
            activeSceneChanged = null;
            sceneLoaded = null;
            sceneUnloaded = null;
        }
    }
}
