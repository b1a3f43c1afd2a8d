/*
 * Negative integer constants for the wild, rocky and bomb power-ups.
 */
using UnityEngine;

public class PowerUps : MonoBehaviour {

    public const int WILD = -1;
    public const int ROCKY = -2;
    public const int BOMBY = -3;
}
