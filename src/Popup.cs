/*
 * Abstract Unity component that tags each popup with a PopupType; subclasses implement Show and
 * Hide.
 */
using UnityEngine;

public abstract class Popup : MonoBehaviour {
    /// <summary>
    /// Public, so Unity serializes it and lets the Inspector set it.
    /// </summary>
    public PopupType Type;

    #region Abstract methods
    public abstract void Show();        // Shows the popup.
    public abstract void Hide();        // Hides the popup.
    #endregion
}
