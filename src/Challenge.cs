using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Assets/Resources/Challenges/Challenge", menuName = "Twenty48/Challenge", order = 1)]
public class Challenge : ScriptableObject
{
    public enum ChallengeType
    {
        score,
        time
    };

    public string UID;                                  //  Unique Identifier: Auto generated, helps prevent collisions with multiple challenges of the same name and used to save challenge completion

    public string challengeName;                        //  Name of the challenge
    public Sprite challengeIcon;                        //  Icon displayed in UI for the challenge
    public ChallengeType challengeType;                 //  Challenge Type
    public int challengeRequirement;                    //  Score required to complete challenge
    public int challengeTime;                           //  Timer goal
    private float timer;                                //  Value represents time in seconds
    public int diamondsOnComplete;                      //  Reward granted upong successfully completing the challenge
    public string challengeText;                        //  Description of challenge displayed to player
    public bool randomSpawn;                            //  Randomized Spawn list between certain values
    public List<int> spawnCardList;                     //  Coniguring list of numbers 
    [HideInInspector]
    public int spawnListCount;                          //  Simple iterator to count through card spawn list
    public int maxSpawnCount;                           //  How many cards will be spawned before the game ends
    [HideInInspector]
    public int cardsSpawned;                            //  When this number reaches maxSpawnCount, the game ends and challenge results come up.
    public bool enableMultiplier;                       //  Whether or not to enable default multiplier

    public bool enablePowerups;                         //  Allows Player to use Undo and Discard Powerups
    public bool enableBombCard;
    public float bombSpawnProbability;
    public int bombSpawnScore;
    public bool enableWildCard;
    public float wildSpawnProbability;
    public int wildSpawnScore;
    public bool enableUndoCard;
    public float undoSpawnProbability;
    public int undoSpawnScore;
    public bool enableDiamondCard;
    public float diamondSpawnProbability;
    public int diamondSpawnScore;
    public bool enableRewardDiscard;
    public int discardAvailable;
    public bool enableRewardUndo;
    public int undoAvailable;

    [HideInInspector]
    public bool pauseTimer;

    public Challenge()
    {
        UID = Global.GenerateUID();
    }

    /// <summary>
    /// Getters
    /// </summary>
    /// <returns></returns>
    public ChallengeType GetChallengeType()
    {
        return challengeType;
    }

    public bool IsComplete()
    {
        switch (challengeType)
        {
            case ChallengeType.score:
                return GameManager.instance.GetScore() >= challengeRequirement;
            case ChallengeType.time:
                return GameManager.instance.GetScore() >= challengeRequirement;
            default:
                return false;
        }
    }

    /// <summary>
    /// Check for Game Over state depending on challenge type
    /// </summary>
    /// <returns></returns>
    public bool GameOver()
    {
        switch (challengeType)
        {
            case ChallengeType.score:
                if (cardsSpawned >= maxSpawnCount)
                    return true;
                else
                    return false;

            case ChallengeType.time:
                if (cardsSpawned >= maxSpawnCount)
                    return true;

                if (timer <= 0)
                    return true;
                else
                    return false;

            default:
                return false;
        }
    }

    public int GetNextSpawnCard()
    {
        int output = spawnCardList[spawnListCount++];

        cardsSpawned++;
        if (spawnListCount >= spawnCardList.Count)
            spawnListCount = 0;

        return output;
    }

    /// <summary>
    /// Timer per update
    /// </summary>
    public void ChallengeTimer()
    {
        if (!pauseTimer)
        {
            if (timer > 0f)
            {
                timer -= Time.deltaTime;
                Global.instance.GUIMan.m_timerText.text = timer.ToDisplay();
            }
            else
            {
                timer = 0;
                Global.instance.GUIMan.m_timerText.text = timer.ToDisplay();
            }
        }
    }

    public int CardsRemaining
    {

        get
        {
            var cards = maxSpawnCount - cardsSpawned;
            return cards >= 0 ? cards : 0;
        }

    }

    public int TurnsRemaining
    {

        get
        {
            return maxSpawnCount - cardsSpawned;
        }

    }

    public void Reset()
    {
        cardsSpawned = 0;
        spawnListCount = 0;
        timer = challengeTime;
        pauseTimer = false;
    }
}
