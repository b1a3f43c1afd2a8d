/*
 * Keeps purchase state and credit counts on the device in PlayerPrefs. Each static property reads
 * its key on every get, defaulting to 0, and writes the key on every set.
 */
using UnityEngine;

public class StoredIAPData
{
    /// <summary>
    /// These fields only hold the last value set; the getters never read them, so PlayerPrefs is
    /// the sole source.
    /// </summary>
    private static int premiumAll = 0;
    private static int twenty48Credits = 0;
    private static int reviveUses = 0;

    public static int PremiumAll
    {
        get
        {
            return PlayerPrefs.GetInt("premiumAll", 0);
        }
        set
        {
            premiumAll = value;
            PlayerPrefs.SetInt("premiumAll", premiumAll);
        }
    }

    public static int Twenty48Credits
    {
        get
        {
            return PlayerPrefs.GetInt("twenty48Credits", 0);
        }
        set
        {
            twenty48Credits = value;
            PlayerPrefs.SetInt("twenty48Credits", twenty48Credits);
        }
    }

    public static int ReviveUses
    {
        get
        {
            return PlayerPrefs.GetInt("reviveUses", 0);
        }
        set
        {
            reviveUses = value;
            PlayerPrefs.SetInt("reviveUses", reviveUses);
        }
    }
}
