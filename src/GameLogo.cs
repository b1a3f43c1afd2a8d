/*
 * Colors the logo's title, card images and 48 image from the current theme once, at start.
 * Cards[i] takes LogoCardColors[i], so that array needs at least as many entries as Cards.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameLogo : MonoBehaviour
{
    public Image[] Cards;
    public Image Image48;
    public Image Title;

	// Use this for initialization
	void Start ()
    {
        var CurrentTheme = Global.instance.themes.GetCurrentTheme();
        Title.color = CurrentTheme.LogoTitleColor;

        for (int i = 0; i < Cards.Length; i++)
        {
            Cards[i].color = CurrentTheme.LogoCardColors[i];
        }

        Image48.color = CurrentTheme.Logo48Color;
    }
}
