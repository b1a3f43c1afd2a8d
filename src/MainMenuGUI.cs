/*
 * The main menu's challenges UI. At start it fills the challenges panel from the challenge
 * manager, as GUIMan does in the game scene; ShowChallengesUI opens that panel.
 */
using UnityEngine;

public class MainMenuGUI : MonoBehaviour
{
    public ChallengesPanel ChallengesPanel;

    void Start()
    {
        ChallengesPanel.InitializeChallenges(Global.instance.challenges.GetAllChallenges());
    }

    public void ShowChallengesUI()
    {
        ChallengesPanel.Show();
    }
}
