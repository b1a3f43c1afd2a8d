/*
 * Stand-in for the Tapjoy plugin: the runtime-callbacks base, the native-ad base, the Android
 * binding install and UnityDependency, whose scene hooks log what they get.
 */
using System;
using UnityEngine;

namespace TapjoyUnity
{
    public abstract class TapjoyRuntimeCallbacks
    {
        public virtual string GetFyberUserId()
        {
            return null;
        }
    }
}

namespace TapjoyUnity.Internal
{
    public abstract class AbstractNativeAd
    {
    }

    public static class ApiBindingAndroid
    {
        public static void Install()
        {
            Debug.Log("Tapjoy: Android API binding installed");
        }
    }
}

namespace TapjoyUnity.Internal.UnityCompat
{
    public class SceneCompat
    {
        public readonly object scene;
        public readonly bool isValid;
        public readonly int buildIndex;
        public readonly string name;
        public readonly string path;

        public SceneCompat(object scene, bool isValid, int buildIndex, string name, string path)
        {
            this.scene = scene;
            this.isValid = isValid;
            this.buildIndex = buildIndex;
            this.name = name;
            this.path = path;
        }
    }

    public static class UnityDependency
    {
        public static Func<int> sceneCount;
        public static Func<SceneCompat> GetActiveScene;
        public static Func<int, SceneCompat> GetSceneAt;
        public static Func<object, string> ToJson;

        public static void OnActiveSceneChanged(SceneCompat oldScene, SceneCompat newScene)
        {
            Debug.Log("Tapjoy: active scene changed from " + (oldScene.name ?? "none") + " to " + newScene.name);
        }

        public static void OnSceneLoaded(SceneCompat scene, int mode)
        {
            Debug.Log("Tapjoy: scene loaded " + scene.name + " (mode " + mode + ")");
        }

        public static void OnSceneUnloaded(SceneCompat scene)
        {
            Debug.Log("Tapjoy: scene unloaded " + scene.name);
        }

        internal static void Reset()
        {
            sceneCount = null;
            GetActiveScene = null;
            GetSceneAt = null;
            ToJson = null;
        }
    }
}
