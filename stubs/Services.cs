/*
 * Stand-ins for the smaller SDKs: GameAnalytics (design events are logged), Crashlytics (Crash
 * throws), Nice Vibrations' MMVibrationManager (a device with haptics that logs each haptic),
 * MF.GradientBackground (keeps its fields) and UnityEngine.Scripting's Preserve attribute; and
 * Standins.ResetAll, which Engine.Reset calls to clear the stand-ins' state.
 */
using System;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static void NewDesignEvent(string eventName)
        {
            Debug.Log("GameAnalytics: design event " + eventName);
        }
    }
}

namespace GameAnalyticsSDK.Setup
{
    public class Settings : ScriptableObject
    {
    }
}

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        public static void Crash()
        {
            throw new InvalidOperationException("Crashlytics: forced crash");
        }
    }
}

namespace MoreMountains.NiceVibrations
{
    public static class MMVibrationManager
    {
        public static bool HapticsSupported()
        {
            return true;
        }

        /// <summary>Takes the game's HapticTypes value.</summary>
        public static void Haptic(Enum type)
        {
            Debug.Log("Haptic: " + type);
        }

        public static void Vibrate()
        {
            Debug.Log("Haptic: vibrate");
        }

        public static void iOSInitializeHaptics()
        {
        }

        public static void iOSReleaseHaptics()
        {
        }
    }
}

namespace MF
{
    public enum GradientType { Linear, Radial }

    public class GradientBackground : MonoBehaviour
    {
        public Gradient Gradient;
        public GradientType GradientType;
        public bool InvertDirection;
        public float RadialOriginX;
        public float RadialOriginY;

        public void SetDirty()
        {
        }
    }
}

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
    }
}

namespace UnityEngine
{
    internal static class Standins
    {
        internal static void ResetAll()
        {
            DalmevanSauce.Reset();
            Dalmevan.Sauce.Internal.GDPR.UI.DalmevanGDPRCanvas.Reset();
            TapjoyUnity.Internal.UnityCompat.UnityDependency.Reset();
            DG.Tweening.DOTween.Reset();
            I2.Loc.Localize.MainTranslation = null;
            Social.Reset();
        }
    }
}
