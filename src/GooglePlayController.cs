/*
 * Wraps Google Play Games behind Unity's Social API. Activate makes Play Games the active social
 * platform, and Authenticate, the leaderboard and achievement screens and the score reports then
 * go through it. Outcomes of sign-in and of reports are only written to the log, and callers get
 * no result.
 */
using UnityEngine;

public class GooglePlayController : MonoBehaviour
{
    public void Activate()
    {
        // This must run before Authenticate; Main calls the two in that order.
        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
        GooglePlayGames.PlayGamesPlatform.Activate();
    }

    public void Authenticate()
    {
        Social.localUser.Authenticate((bool success) => { Debug.Log("Google Play Authenticate " + success); });
    }

    public void ShowLeaderboard()
    {
        Social.ShowLeaderboardUI();
    }

    public void ReportLeaderboardScore(int score, string id)
    {
        Social.ReportScore(score, id, (bool success) => { Debug.Log("Google Play Leaderboard report score " + success); });
    }

    public void ShowAchievements()
    {
        Social.ShowAchievementsUI();
    }

    public void ReportAchievementProgress(string id, double progress)
    {
        Social.ReportProgress(id, progress, (bool success) => { Debug.Log("Google Play Achievement report score " + success); });
    }

    public void ShowSavedGames()
    {
        // Lists up to 5 saves; the player may delete a save but cannot create one from this
        // picker.
        uint maxNumToDisplay = 5;
        bool allowCreateNew = false;
        bool allowDelete = true;

        GooglePlayGames.PlayGamesPlatform.Instance.SavedGame.ShowSelectSavedGameUI("Select saved game", maxNumToDisplay, allowCreateNew, allowDelete, OnSavedGameSelected);
    }

    private void OnSavedGameSelected(GooglePlayGames.BasicApi.SavedGame.SelectUIStatus status, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata game)
    {
    }
}
