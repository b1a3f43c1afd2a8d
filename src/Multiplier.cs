/*
 * A floating multiplier label that drifts upward at 0.5 units per second, fades its frame and
 * backing, and destroys itself when its timer runs out. Activate loads the current theme's card
 * colours, shows the value followed by " x" and picks the backing colour from that value. A
 * separate light and dark palette can be switched with SetDarkMode.
 */
using UnityEngine;

public class Multiplier : MonoBehaviour {
    public SpriteRenderer frame;
    public SpriteRenderer backing;

    [Header("Ignore these for now, left over from the Slide It transfer")]
    [Header("Light Mode Settings")]
    [Tooltip("Element 0 = frame, Element 1 = backing, Element 2 = text")]
    public Color[] lightModeColors = new Color[3];

    [Header("Dark Mode Settings")]
    [Tooltip("Element 0 = frame, Element 1 = backing, Element 2 = text")]
    public Color[] darkModeColors = new Color[3];

    [Header("Color Settings")]
    [Tooltip("These colors determine what colors the multiplier can be. Can be any number of colors, it'll just cycle through the colors if it's number goes too high. Note, due to how the roll over works, the element 0 color will be the last color")]
    public Color[] colors;

    TextMesh score;
    [Tooltip("How long to keep the multiplier on screen")]
    public float timer = 2f;

    int darkMode = 0;

    void Awake() {
        score = GetComponentInChildren<TextMesh>();
    }

    void Update() {
        // The remaining seconds are written directly as the sprites' alpha, so they become
        // transparent as the timer reaches zero.
        timer -= Time.deltaTime;

        transform.position += Vector3.up * 0.5f * Time.deltaTime;
        FadeRenderer(frame);
        FadeRenderer(backing);
        if (timer <= 0) {
            Destroy(gameObject);
        }
    }

    public void Activate(int value) {
        Theme theme = Global.instance.themes.GetCurrentTheme();
        colors = theme.CardColors.ToArray();
        score.text = value + " x";
        ChangeColor(value);
    }

    void FadeRenderer(SpriteRenderer sR) {
        Color r = sR.color;
        r.a = timer;
        sR.color = r;
    }

    public void ChangeColor(int value) {
        // Cycles through the colours by modulo; for example, value 7 with 5 colours picks index 2.
        // Any exact multiple of the count wraps to element 0.
        backing.color = colors[value % colors.Length];
    }

    /// <summary>
    /// Flips between 0 and 1 and reapplies the colours. ChangeDarkMode reads three entries from the
    /// chosen palette, in frame, backing, text order.
    /// </summary>
    public void SetDarkMode() {
        if (darkMode == 1)
            darkMode = 0;
        else
            darkMode = 1;

        ChangeDarkMode();
    }

    public void ChangeDarkMode() {
        if (darkMode == 1) {
            frame.color = darkModeColors[0];
            backing.color = darkModeColors[1];
            score.color = darkModeColors[2];
        }
        else {
            frame.color = lightModeColors[0];
            backing.color = lightModeColors[1];
            score.color = lightModeColors[2];
        }
    }

}
