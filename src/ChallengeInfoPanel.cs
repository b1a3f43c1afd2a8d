/*
 * Shows a chosen challenge's description and launches it. StartChallenge switches to challenge
 * mode, makes the challenge current and loads the game, and does nothing if no challenge was
 * shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeInfoPanel : MonoBehaviour
{
    public LevelManager levelManager;
    public Challenge Challenge;
    public Text challengeText;

    public void Show(Challenge challenge)
    {
        Challenge = challenge;
        challengeText.text = challenge.challengeText;
        gameObject.SetActive(true);
    }

    public void StartChallenge()
    {
        if (Challenge != null)
        {
            Global.instance.SetGameModeChallenge();
            Global.instance.challenges.SetCurrentChallenge(Challenge);
            levelManager.LoadGame();
        }
    }
}
