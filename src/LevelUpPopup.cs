/*
 * Adds flare animation and level-up button references to the base pop-up.
 */
using Gameplay;
using UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelUpPopup : Popup
{
    public Animator flareAnimator;
    public LevelUpPopupButton levelUpPopupButton;
}
