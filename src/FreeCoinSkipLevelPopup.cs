/*
 * Adds a shine effect reference for the go button.
 */
using Coffee.UIEffects;
using DataManager;
using UnityEngine;

public class FreeCoinSkipLevelPopup : Popup
{
    public UIShiny goButtonShiny;
}
