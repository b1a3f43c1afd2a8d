/*
 * Plays haptic feedback for game events at a strength chosen by a three-step setting: high uses
 * the h-prefixed haptic types, low uses the l-prefixed ones, and off blocks all output. Start
 * registers the component on Global and initialises iOS haptics, which OnDisable releases. Event
 * methods pick a type and pass it to Vibrate, the single gate for both tables; the Trigger methods
 * check only for off and play a fixed effect.
 */
using UnityEngine;
using MoreMountains.NiceVibrations;

/// <summary>
/// Plays haptic feedback according to the chosen vibration setting
/// </summary>
public class VibrationManager : MonoBehaviour
{
    public static int vibrationState = 0;

    [System.Serializable]
    public enum VibrationSetting
    {
        /// <summary>
        /// Declaration order matters, because CycleVibration steps through these by their numeric
        /// values 0, 1 and 2.
        /// </summary>
        high,
        low,
        off,
    }

    public VibrationSetting vibrationSetting;

    [Header("High Settings")]
    public HapticTypes hVibrateNoMerge;
    public HapticTypes hVibrateDiscard;
    public HapticTypes hVibrate2048;
    public HapticTypes hVibrateMerge;
    public HapticTypes hVibrateOuterGlow;
    public HapticTypes hVibrateMenu;

    [Header("Low Settings")]
    public HapticTypes lVibrateNoMerge;
    public HapticTypes lVibrateDiscard;
    public HapticTypes lVibrate2048;
    public HapticTypes lVibrateMerge;
    public HapticTypes lVibrateOuterGlow;
    public HapticTypes lVibrateMenu;

    void Start()
    {
        Global.instance.vibration = this;

        // initializing the iOS taptic engine at start
        MMVibrationManager.iOSInitializeHaptics();
    }

    public bool CanVibrate()
    {
        bool ret = MMVibrationManager.HapticsSupported();

        // On a device without haptics support this also forces the setting to off, so every later
        // call does nothing until the setting changes.
        if (!ret)
        {
            vibrationSetting = VibrationSetting.off;
        }
            
        return ret;
    }

    private bool IsVibrationHigh()
    {
        // Any setting other than high selects the low table; off is filtered out later in Vibrate.
        return vibrationSetting == VibrationSetting.high;
    }

    public void CycleVibration()
    {
        // From high (0) the increment gives low (1), then off (2), and off wraps back to high, so
        // three presses return to the starting setting.
        vibrationSetting = vibrationSetting == VibrationSetting.off ? 0 : ++vibrationSetting;

        Debug.Log(vibrationSetting);

        // Confirms the change with a fixed medium impact; after cycling to off, Vibrate drops it
        // so nothing plays.
        Vibrate(HapticTypes.MediumImpact);
    }

    public void VibrateNoMerge()
    {
        Vibrate(IsVibrationHigh() ? hVibrateNoMerge : lVibrateNoMerge);
    }

    public void VibrateDiscard()
    {
        Vibrate(IsVibrationHigh() ? hVibrateDiscard : lVibrateDiscard);
    }

    public void Vibrate2048()
    {
        Vibrate(IsVibrationHigh() ? hVibrate2048 : lVibrate2048);
    }

    public void VibrateMerge()
    {
        Vibrate(IsVibrationHigh() ? hVibrateMerge : lVibrateMerge);
    }

    public void VibrateOuterGlow()
    {
        Vibrate(IsVibrationHigh() ? hVibrateOuterGlow : lVibrateOuterGlow);
    }

    public void VibrateMenu()
    {
        Vibrate(IsVibrationHigh() ? hVibrateMenu : lVibrateMenu);
    }

    public void Vibrate(HapticTypes vibrateType)
    {
        // A table slot left as Off plays nothing, which lets an event have no haptic at one
        // strength.
        if (vibrateType == HapticTypes.Off || vibrationSetting == VibrationSetting.off)
        {
            return;
        }
          
        MMVibrationManager.Haptic(vibrateType);
    }

    protected virtual void OnDisable()
    {
        // this is only necessary for iOS, if you want to use haptic feedback on that platform.
        MMVibrationManager.iOSReleaseHaptics();
    }

    public virtual void TriggerDefault()
    {
        // Trigger methods ignore the high and low tables, so both settings give the same effect;
        // Handheld.Vibrate is Unity's default device vibration.
        if (vibrationSetting != VibrationSetting.off)
        {
            Handheld.Vibrate();
        }
    }

    public virtual void TriggerVibrate()
    {
        if (vibrationSetting != VibrationSetting.off)
        {
            MMVibrationManager.Vibrate();
        }

    }

    public virtual void TriggerSelection()
    {
        if (vibrationSetting != VibrationSetting.off)
        {
            MMVibrationManager.Haptic(HapticTypes.Selection);
        }
            
    }

    public virtual void TriggerSuccess()
    {
        if (vibrationSetting != VibrationSetting.off)
        {
            MMVibrationManager.Haptic(HapticTypes.Success);
        }
     
    }

    public virtual void TriggerWarning()
    {
        if (vibrationSetting != VibrationSetting.off)
        {
            MMVibrationManager.Haptic(HapticTypes.Warning);

        }
       
    }

    public virtual void TriggerFailure()
    {
        if (vibrationSetting != VibrationSetting.off)
        {
            MMVibrationManager.Haptic(HapticTypes.Failure);
        }
           
    }

    public virtual void TriggerLightImpact()
    {
        if (vibrationSetting != VibrationSetting.off)
        {
            MMVibrationManager.Haptic(HapticTypes.LightImpact);
        }
        
    }

    public virtual void TriggerMediumImpact()
    {
        if (vibrationSetting != VibrationSetting.off)
        {
            MMVibrationManager.Haptic(HapticTypes.MediumImpact);
        }
            
    }

    public virtual void TriggerHeavyImpact()
    {
        if (vibrationSetting != VibrationSetting.off)
        {
            MMVibrationManager.Haptic(HapticTypes.HeavyImpact);
        }
           
    }
}
