/*
 * Stand-in for Unity's Social API: a local sign-in that succeeds with a fixed local user, and a
 * local leaderboard (a file under the data folder) that keeps the best score reported under each
 * board id and prints them in ShowLeaderboardUI.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// Declares only three members; Unity's ILocalUser also extends IUserProfile and has friends
    /// and underage.
    /// </summary>
    public interface ILocalUser
    {
        string userName { get; }
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IAchievement
    {
        string id { get; }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    /// <summary>
    /// Empty here, unlike Unity's class, which has static methods of its own.
    /// </summary>
    public class GameCenterPlatform
    {
    }
}

namespace UnityEngine
{
    public static class Social
    {
        sealed class LocalUser : ILocalUser
        {
            public string userName { get { return "LocalPlayer"; } }
            public bool authenticated { get; set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                callback(true);
            }
        }

        static LocalUser user = new LocalUser();

        public static ILocalUser localUser { get { return user; } }

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "leaderboard.txt"); } }

        static Dictionary<string, long> Load()
        {
            var scores = new Dictionary<string, long>();
            if (File.Exists(FilePath))
            {
                foreach (var line in File.ReadAllLines(FilePath))
                {
                    var parts = line.Split('\t');
                    scores[parts[0]] = long.Parse(parts[1]);
                }
            }
            return scores;
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            var scores = Load();
            if (!scores.TryGetValue(board, out long best) || score > best)
            {
                scores[board] = score;
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllLines(FilePath, scores.Select(p => p.Key + "\t" + p.Value));
            }
            callback(true);
        }

        public static void ShowLeaderboardUI()
        {
            var scores = Load();
            if (scores.Count == 0)
            {
                Debug.Log("Leaderboard: no scores yet");
            }
            foreach (var pair in scores)
            {
                Debug.Log("Leaderboard " + pair.Key + ": " + user.userName + " " + pair.Value);
            }
        }

        internal static void Reset()
        {
            user = new LocalUser();
        }
    }
}
