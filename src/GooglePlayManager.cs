/*
 * Sets up Google Play Games and reports one achievement. Awake activates the platform before Start
 * signs the local user in, so Social calls go to Play Games. Achievements load only after a
 * successful sign-in. Their callback logs the count and then reports progress, and the two public
 * methods open the platform's leaderboard and achievement screens.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class GooglePlayManager : MonoBehaviour
{
    void Awake()
    {
        PlayGamesPlatform.DebugLogEnabled = true;

        // Activate the Google Play Games platform
        PlayGamesPlatform.Activate();
    }
    
    void Start()
    {
        Social.localUser.Authenticate((bool success) =>
        {
            if (success)
            {
                Debug.Log("authenticated");
                // A failed sign-in does nothing else.
                Social.LoadAchievements(ProcessLoadedAchievements);
            }
        });
    }

    void ProcessLoadedAchievements (IAchievement[] achievements)
    {
        if (achievements.Length == 0)
        {
            Debug.Log("Error: No achievements found");
        }
        else
        {
            Debug.Log("Got " + achievements.Length + " achievements");
        }
    
        // This runs even when no achievements were loaded, and 100 marks the achievement complete.
        Social.ReportProgress ("Achievement01", 100, result => {
            if (result)
            {
                Debug.Log("Successfully reported achievement progress");
            }
            else
            {
                Debug.Log("Failed to report achievement");
            }
        });
    }

    public void ShowLeaderboards()
    {
        Social.ShowLeaderboardUI();
    }

    public void ShowAchievements()
    {
        Social.ShowAchievementsUI();
    }
}
