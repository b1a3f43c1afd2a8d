/*
 * Loads the DalmevanSettings asset from Resources at start. Each time Unity Remote Settings report
 * an update, it writes the per-cohort Mixpanel percentage into that asset; the other two
 * percentages are only logged.
 */
using UnityEngine;
using Dalmevan.Sauce.Internal;

/// <summary>
/// Script to use on a game prefab which adapt Remote settings values on load
/// </summary>
public class RemoteSettingModifier : MonoBehaviour {

    [HideInInspector,Header("Mixpanel")]
    public float UserPercent;
    [HideInInspector] public float UserPecentPerCohort;
    [HideInInspector] public float UserPercentForPeople;

    private DalmevanSettings dalmevanSetting;

    private void Start()
    {
        dalmevanSetting = Resources.Load<DalmevanSettings>("DalmevanSettings");
        if (dalmevanSetting == null)
            Debug.LogError("Error ! Cannot find DalmevanSettings in Resources");
        
        RemoteSettings.Updated += OnRemoteUpdate;
    }

    void OnDestroy()
    {
        // Unsubscribing stops the static Updated event from calling back into a destroyed object.
        RemoteSettings.Updated -= OnRemoteUpdate;
    }

    public void OnRemoteUpdate()
    {
        // If the asset failed to load, updates are ignored after the error logged in Start.
        if (dalmevanSetting != null)
        {
            Debug.Log(" DalmevanSettings values updated. User Percent = " + UserPercent + ", UserPercentPerChorot =  " + UserPecentPerCohort + " UserPercentPerPeople = " + UserPercentForPeople);
            dalmevanSetting.MixpanelUsersPercentPerCohort = UserPecentPerCohort;
        }
    }
}
