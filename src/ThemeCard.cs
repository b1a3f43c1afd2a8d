/*
 * Public fields are serialized for Unity's Inspector; the class has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class ThemeCard : MonoBehaviour
{
    public Image Card;
    public Image Overlay;
    public Image Border;
    public Text Number;
}
