/*
 * Lists the haptic feedback kinds with fixed values, and Off is zero.
 */
namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes
    {
        Off = 0,
        Selection = 1,
        Default = 2,
        Success = 3,
        Warning = 4,
        Failure = 5,
        LightImpact = 6,
        MediumImpact = 7,
        HeavyImpact = 8,
    }
}
