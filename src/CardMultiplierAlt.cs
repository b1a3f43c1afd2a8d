/*
 * Alternative multiplier display built from a single body sprite with TextMesh labels; it records
 * its starting position in Start. Setting or incrementing the value saves it through
 * PlayerPrefsManager. UpdateValue shows the body, tinted with the level color and labelled e.g.
 * "x3", above 1x and hides it otherwise. SetTextForAnimation forces the body visible for an
 * animation, showing the score text above 1x and the bonus text at 1x or below.
 */
using UnityEngine;

public class CardMultiplierAlt : MonoBehaviour
{
	/*////////////////////////*/
	/*Local*/
	/*////////////////////////*/
	public SpriteRenderer body;
	public TextMesh score, Bonus;
    public Vector3 originPos;

	[HideInInspector]
	public int multiplier = 1;
	/*////////////////////////*/

    public void Start()
    {
        originPos = transform.position;
    }

    /*////////////////////////*/
    /*Set Multiplier*/
    /*////////////////////////*/
    public void SetMultiplier(int m)
	{
		multiplier = m;
		PlayerPrefsManager.SetMultiplier (multiplier);
		UpdateValue ();
	}

    public void SetTextForAnimation()
    {
        if (multiplier > 1)
        {
            body.gameObject.SetActive(true);
            Bonus.gameObject.SetActive(false);
            score.gameObject.SetActive(true);
        }
        else
        {
            body.gameObject.SetActive(true);
            Bonus.gameObject.SetActive(true);
            score.gameObject.SetActive(false);
        }
    }

    public void EnableBodyForAnimation()
    {
        body.gameObject.SetActive(true);
    }
	/*////////////////////////*/
	
	/*////////////////////////*/
	/*Increment multiplier*/
	/*////////////////////////*/
	public void IncrementMultiplier(){
		multiplier++;
		PlayerPrefsManager.SetMultiplier (multiplier);

        // The display is refreshed only once the value exceeds 1; going from 0 to 1 saves the
        // value but leaves the visuals unchanged.
        if (multiplier > 1)
        {
            body.gameObject.SetActive(true);
            
            UpdateValue();
        }
    }
    /*////////////////////////*/

    /*////////////////////////*/
    /*Update Value*/
    /*////////////////////////*/
    public void UpdateColor()
    {
        body.color = LevelSystem.Instance.GetCurrentLevelColor();
    }

    public void UpdateValue(){
		if (multiplier > 1) {
            body.gameObject.SetActive(true);

			body.color = LevelSystem.Instance.GetCurrentLevelColor ();

			// The prefix form is used, so a multiplier of 4 reads "x4".
			score.text = "x"+multiplier;
		} else {
			body.gameObject.SetActive (false);
		}
	}
	/*////////////////////////*/
}
