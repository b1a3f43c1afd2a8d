/*
 * Shows the current and next level with their colours and animates a progress slider toward a
 * target. SetProgress only records the target. Update then eases the slider toward it each frame
 * and snaps to it once it is within 0.005, or at once when the target is not above the current
 * value.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
public class LevelPanel : MonoBehaviour
{
    public Text CurrentLevel;
    public Text NextLevel;

    public Image CurrentImage;
    public Image NextImage;

    public Slider Progress;

    public Image ProgressBackground;
    public Image ProgressImage;

    private bool updating = false;
    private float target = 0;

    [SerializeField]
    private float damping = 2f;

    void Update()
    {
        if (updating)
        {
            if (target > Progress.value)
            {
                if (target - Progress.value > .005f)
                {
                    // The Lerp by deltaTime times damping closes a fraction of the remaining gap
                    // each frame. For example, at 60 fps with damping 2 it closes about 3.3% per
                    // frame, so the slider slows as it nears the target.
                    float progress = Mathf.Lerp(Progress.value, target, Time.deltaTime * damping);
                    Progress.value = progress;
                }
                else
                {
                    Progress.value = target;
                    updating = false;
                }
            }
            else
            {
                // A target at or below the current value is applied immediately, so the bar drops
                // to its new value without easing after XP resets on level-up.
                Progress.value = target;
                updating = false;
            }
        }
    }

    public void SetProgress(float val)
    {
        target = val;
        updating = true;
    }

    /// <summary>
    /// Waits until something else brings the slider within 0.05 of val, then sets it exactly; this
    /// coroutine does not move the value itself.
    /// </summary>
    IEnumerator LerpProgress(float val)
    {
        while (Progress.value < val - .05f)
        {
            yield return null;
        }
        Progress.value = val;

    }

    /// <summary>
    /// Applies the theme's slider background and label colours, then passes the level colours to
    /// the three-argument overload.
    /// </summary>
    public void SetCurrentLevel(int level, Color current, Color next,  Color bgColor, Color uiColor)
    {
        ProgressBackground.color = bgColor;
        CurrentLevel.color = uiColor;
        NextLevel.color = uiColor;
        SetCurrentLevel(level, current, next);
    }

    public void SetCurrentLevel(int level, Color current, Color next)
    {
        CurrentImage.color = current;
        ProgressImage.color = current;
        NextImage.color = next;
        CurrentLevel.text = level.ToString();
        NextLevel.text = (level + 1).ToString();
    }
}
