/*
 * Tracks the challenge list, the challenge being played and the UIDs of completed challenges,
 * which are loaded from PlayerPrefsManager in Awake and saved back when new completions occur.
 * CheckChallengesCompleted drives completion: only the current challenge can count, and only if
 * IsComplete holds and its UID isn't recorded yet. It then shows a popup, saves the list and, for
 * players in the ChallengesAndRewards cohort, grants the diamond reward with its flying effect.
 * GetProgress turns a score into a fraction of the current requirement.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChallengeManager : MonoBehaviour
{
    public List<Challenge> challenges;
    public Challenge currentChallenge;
    private bool challengeActive = false;
    public List<string> completedChallenges;        //  List of challenges UIDs that are completed

    // Use this for initialization
    private void Awake() {
        completedChallenges = PlayerPrefsManager.GetCompletedChallenges();
    }

    public void SetCurrentChallenge(Challenge newChallenge)
    {
        currentChallenge = newChallenge;
    }

    public Challenge GetCurrentChallenge()
    {
        return currentChallenge;
    }

    public bool ChallengeActive()
    {
        return challengeActive;
    }

    public List<Challenge> GetAllChallenges()
    {
        return challenges;
    }

    public void CurrentChallengeCompleted()
    {
        currentChallenge = null;
    }

    public Challenge GetChallenge(string UID)
    {
        foreach (Challenge challenge in challenges)
        {
            if (challenge.UID == UID)
                return challenge;
        }
        return null;
    }

    public void CheckChallengesCompleted()
    {
        bool newChallengeCompleted = false;
        var newlyCompletedChallenges = new List<string>();

        foreach (Challenge c in challenges)
        {
            // Only the entry that is the current challenge object can be added, even if other
            // challenges would meet their requirement.
            if (c == currentChallenge && c.IsComplete())
            {
                Debug.Log(c.name + "Challenge Completed");
                newlyCompletedChallenges.Add(c.UID);
            }
        }

        foreach (string id in newlyCompletedChallenges)
        {
            // Skipping UIDs that are already recorded keeps a replayed challenge from showing the
            // popup or granting diamonds again.
            if (!completedChallenges.Contains(id))
            {
                completedChallenges.Add(id);
                newChallengeCompleted = true;
                Debug.Log("Showing Challenge Completed Popup");
                PopupManager.Instance.ShowChallengePanel(GetChallenge(id));
            }
        }

        if (newChallengeCompleted)
        {
            PlayerPrefsManager.SetCompletedChallenge(completedChallenges);

            var currencyManager = Global.instance.currencyManager;
            var GUIMan = Global.instance.GUIMan;
            if (Global.UseAB(PlayerCohorts.ChallengesAndRewards))
            {
                GUIMan.highscore.SetActive(false);
                GUIMan.m_timerContainer.SetActive(false);
                currencyManager.gamePanelContainer.SetActive(true);

                // The reward reads currentChallenge, so this must run before
                // CurrentChallengeCompleted clears it to null.
                currencyManager.GainDiamonds(currentChallenge.diamondsOnComplete);
                currencyManager.DiamondsVFX(currencyManager.m_diamondObj, currentChallenge.diamondsOnComplete, transform.position, currencyManager.m_transInGameScore.transform, false);
            }
        }
    }

    public bool CheckChallengeComplete(Challenge challenge)
    {
        if (completedChallenges.Contains(challenge.UID))
            return true;
        else
            return false;
    }

    public float GetProgress(int _score)
    {
        switch (currentChallenge.challengeType)
        {
            case Challenge.ChallengeType.score:
                // Example: a score of 750 against a requirement of 1000 gives 0.75. Scores at or
                // below 0 give 0, scores past the goal give more than 1, and a requirement of 0
                // gives float infinity rather than an exception.
                if (_score > 0)
                {
                    float value = _score;
                    float goal = currentChallenge.challengeRequirement;
                    return value / goal;
                }
                else
                    return 0;

            case Challenge.ChallengeType.time:
                if (_score > 0)
                {
                    float value = _score;
                    float goal = currentChallenge.challengeRequirement;
                    return value / goal;
                }
                else
                    return 0;

            default:
                return 0;
        }
    }

    public int GetCompletedChallengesCount()
    {
        return completedChallenges.Count;
    }
}
