/*
 * Grid cell for one challenge. Start wires its button to notify the ChallengesPanel found in the
 * scene. UpdateItem shows the cell's number and colors it from the current theme according to
 * saved completion.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeUIItem : MonoBehaviour
{
    public Image Border;
    public Image Star;
    public TextMeshProUGUI Number;
    public Challenge Challenge;
    public bool Done;

    private void Start()
    {
        GetComponent<Button>().onClick.AddListener(() => {
            Debug.Log("START: " + FindObjectOfType<ChallengesPanel>());
            FindObjectOfType<ChallengesPanel>().OnChallengeClicked(this);
        });
    }


    public void UpdateItem(int number)
    {
        if (Challenge != null)
        {
            bool completed = Global.instance.challenges.CheckChallengeComplete(Challenge);
            Done = Global.instance.challenges.CheckChallengeComplete(Challenge);

            Theme theme = Global.instance.themes.GetCurrentTheme();

            // A completed item shows the star in the secondary color and the number in the primary
            // color. An incomplete item hides the star and uses the secondary color for the
            // number.
            Star.enabled = completed;

            if (completed)
            {
                Star.color = theme.SecondaryColor;
                Number.color = theme.PrimaryColor;
            }
            else
            {
                Number.color = theme.SecondaryColor;
            }

            Number.text = number.ToString();
        }
    }
}
