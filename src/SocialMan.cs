/*
 * Signs the local player in to the platform's social service one second after start and reports
 * scores to a leaderboard. It logs the success or failure of each step and does nothing else with
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;
using System;

public class SocialMan : MonoBehaviour
{
    public string IOSLeaderBoardID;
    public string AndroidLeaderBoardID;

    public bool enableLeaderBoard = true;

    static Action<bool> gg;

    void Start()
    {
        StartCoroutine(DelayedAuth());
    }

    IEnumerator DelayedAuth()
    {
        yield return new WaitForSeconds(1.0f);
        // Exceptions thrown by the authenticate call are caught and logged with their stack trace,
        // so the coroutine ends quietly.
        try
        {
            Social.localUser.Authenticate(ProcessAuthentication);
        }
        catch(Exception e)
        {
            Debug.Log("SocialMan crashed due to Auth issues. Error : " + e.StackTrace);
        }
    }

    void ProcessAuthentication(bool success)
    {
        if (success)
        {
            Debug.Log("SocialMan Authenticated for " + Social.localUser.userName);
        }
        else
            Debug.Log("SocialMan Failed to authenticate");
    }

    void ProcessLoadedAchievements(IAchievement[] achievements)
    {

    }

    public void UploadHighScore(long highScore)
    {
        // When the leaderboard is disabled, the score is dropped and no callback runs.
        if (!enableLeaderBoard)
            return;

        // The Android leaderboard ID is used on every platform; IOSLeaderBoardID is not read here.
        string leaderBoardId = AndroidLeaderBoardID;

        Social.ReportScore(highScore, leaderBoardId, (bool result) => {
            if (result)
            {
                Debug.Log("Score submission successful");
            }
            else
            {
                Debug.Log("Score submission failed");
            }
        });
    }
}
