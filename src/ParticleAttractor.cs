/*
 * An effect component on explosion particles: CanMove releases them, and with AttractionEnabled
 * they are drawn toward the score.
 */
using UnityEngine;

public class ParticleAttractor : MonoBehaviour
{
    public bool AttractionEnabled;

    private bool canMove;

    public void CanMove()
    {
        canMove = true;
    }
}
