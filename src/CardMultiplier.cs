/*
 * Shows a slot's score multiplier. Every change is saved through PlayerPrefsManager before
 * UpdateValue swaps the visuals. Above 1x the active sprite and both texts appear, the sprite
 * takes the current level color, the game logo overlay is hidden and the text reads e.g. "3x".
 * Otherwise only the inactive sprite shows.
 */
using UnityEngine;
using TMPro;

public class CardMultiplier : MonoBehaviour
{
	/*////////////////////////*/
	/*Local*/
	/*////////////////////////*/
	public SpriteRenderer InActive;
	public TextMeshPro InactiveText;
	public SpriteRenderer Active;
	public TextMeshPro Bonus, score;

	[HideInInspector]
	public int multiplier = 1;
	/*////////////////////////*/

	/*////////////////////////*/
	/*Set Multiplier*/
	/*////////////////////////*/
	public void SetMultiplier(int m)
	{
		multiplier = m;
		PlayerPrefsManager.SetMultiplier (multiplier);
		UpdateValue ();
	}
	/*////////////////////////*/
	
	/*////////////////////////*/
	/*Increment multiplier*/
	/*////////////////////////*/
	public void IncrementMultiplier(){
		multiplier++;

        UnityEngine.Debug.Log("Incrementing multiplier on Old slot");
		PlayerPrefsManager.SetMultiplier (multiplier);
		UpdateValue ();
	}
	/*////////////////////////*/

	/*////////////////////////*/
	/*Update Value*/
	/*////////////////////////*/
	public void UpdateValue(){
        // The threshold is strictly above 1, so the starting value of 1 shows the inactive state,
        // as do 0 or negative values passed to SetMultiplier.
        if (multiplier > 1)
        {
            InActive.gameObject.SetActive(false);
            Active.gameObject.SetActive(true);
            score.gameObject.SetActive(true);
            Bonus.gameObject.SetActive(true);

            Active.color = LevelSystem.Instance.GetCurrentLevelColor();
            GameManager.instance.GameLogoOverlay.gameObject.SetActive(false);

            score.text = multiplier + "x";
        }
        else
        {
            InActive.gameObject.SetActive(true);
            Active.gameObject.SetActive(false);
            score.gameObject.SetActive(false);
            Bonus.gameObject.SetActive(false);
        }
    }
    /*////////////////////////*/
}
