/*
 * End-of-challenge popup that shows success or failure for the challenge given to SetChallenge,
 * which must be called before Show. Game input stays blocked while it is visible. After a success
 * the call-to-action returns to the main menu; after a failure it reloads the game. Closing goes
 * to the main menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengesPopupPanel : Popup
{
    public Text completed, failed;
    public Button callToAction, closeWindow;
    public Sprite playSprite, restartSprite;
    private Challenge challenge;
    private bool challengeCompleted;

    public override void Show()
    {
        gameObject.SetActive(true);

        challengeCompleted = challenge.IsComplete();

        completed.gameObject.SetActive(challengeCompleted);
        failed.gameObject.SetActive(!challengeCompleted);
        callToAction.image.sprite = challengeCompleted ? playSprite : restartSprite;

        GameManager.instance.BlockInput = true;

        // On success the close button is hidden, and nothing in this class shows it again.
        if (challengeCompleted)
            closeWindow.gameObject.SetActive(false);
    }

    public override void Hide()
    {
        gameObject.SetActive(false);
        PopupManager.Instance.OnHide(this);

        GameManager.instance.BlockInput = false;
    }

    public void OnClose()
    {
        Hide();
        GameManager.instance.LvlMan.LoadMainMenu();
    }

    public void OnCTAPress()
    {
        Hide();

        if (challengeCompleted)
        {
            Global.instance.m_cameFromChallenge = true;
            GameManager.instance.LvlMan.LoadMainMenu();
        }
        else
        {
            GameManager.instance.LvlMan.LoadGame();
        }
    }

    public void SetChallenge(Challenge completedChallenge)
    {
        challenge = completedChallenge;
    }
}
