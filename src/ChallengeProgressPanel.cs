/*
 * Stands in for the level panel during a challenge: a slider showing the share of the
 * challenge's goal reached, and its fill image in the current level colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeProgressPanel : MonoBehaviour
{
    public Slider Progress;
    public Image ProgressImage;

    public void SetProgress(float val)
    {
        Progress.value = val;
    }

    public void UpdateColors(Color color)
    {
        ProgressImage.color = color;
    }
}
