/*
 * Shows a rewarded video ad for the configured placement and acts on the result the ad reports. A
 * finished view adds coinReward to the game's coin total, reports two Google Play Games
 * achievements when the local user is signed in, shows the thank-you screen and logs an
 * ad-complete analytics event. A skipped view only logs a skip event.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;

/// <summary>
/// Logic to play ads and give coin rewards after ad has been completed
/// </summary>
public class Ads : MonoBehaviour
{
    public int coinReward;
    public string placementId = "rewardedVideo";
    public GameObject thankScreen;

    public void ShowAd()
    {
        // If the placement is not ready, the call does nothing: no callback runs and no reward is
        // given.
        if (Advertisement.IsReady(placementId))
        {
            ShowOptions options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show(placementId, options);
        }
    }

    private void HandleShowResult(ShowResult result)
    {
        // Let the player know they have been rewarded if play to end
        if (result == ShowResult.Finished)
        {
            GameManager.Singleton.CollectedCoins += coinReward;

            #region Google Play Achievements

            if (Social.localUser.authenticated)
            {
                GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress("ACHIEVEMENT_SUPPORTER_ID", 100.0,
                    (bool success) => { Debug.Log(" achievement_supporter report: " + success); });

                GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement("ACHIEVEMENT_GOLDEN_SUPPORTER_ID", 1,
                    (bool success) => { Debug.Log(" achievement_golden_supporter Increment: " + success); });
            }

            #endregion Google Play Achievements

            thankScreen.SetActive(true);
            AnalyticsEvent.AdComplete(true);
        }
        else if (result == ShowResult.Skipped)
        {
            AnalyticsEvent.AdSkip(true);
        }
    }
}
