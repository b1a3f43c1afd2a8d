/*
 * Connects Unity scene management to the Tapjoy plugin's UnityDependency hooks, once per process,
 * on the first Awake of any instance. Scene events are forwarded as SceneCompat snapshots.
 * Scene-count and scene-lookup queries and JSON serialization are handed to UnityDependency as
 * delegates.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TapjoyUnity.Internal.UnityCompat;

namespace TapjoyUnity.Internal
{
    using UnityEngine.Scripting;

    /// <summary>
    /// This class is used to setup Unity-specific dependencies, only when the Tapjoy Unity plugin is in-use.
    /// </summary>
    public sealed class TapjoyUnityInit : MonoBehaviour
    {
        private static bool initialized = false; // Prevents double-initialization.

        private void Awake()
        {
            // The flag is static, so a later instance or scene reload never subscribes again;
            // without it each Awake would add another set of event handlers.
            if (!initialized)
            {
                initialized = true;
                ApiBindingAndroid.Install();

                SceneManager.activeSceneChanged += (oldScene, newScene) => UnityDependency.OnActiveSceneChanged(Wrap(oldScene), Wrap(newScene));
                // The load mode enum is passed as its integer value.
                SceneManager.sceneLoaded += (scene, mode) => UnityDependency.OnSceneLoaded(Wrap(scene), (int) mode);
                SceneManager.sceneUnloaded += scene => UnityDependency.OnSceneUnloaded(Wrap(scene));

                UnityDependency.sceneCount = () => SceneManager.sceneCount;
                UnityDependency.GetActiveScene = () => Wrap(SceneManager.GetActiveScene());
                UnityDependency.GetSceneAt = index => Wrap(SceneManager.GetSceneAt(index));
                UnityDependency.ToJson = JsonUtility.ToJson;
            }
        }

        /// <summary>
        /// Reads validity, build index, name and path into a new SceneCompat each time it is
        /// called.
        /// </summary>
        private static SceneCompat Wrap(Scene scene)
        {
            return new SceneCompat(scene, scene.IsValid(), scene.buildIndex, scene.name, scene.path);
        }
    }
}
