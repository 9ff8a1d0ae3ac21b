/*
 * Keeps the player's online achievements in line with progress saved on the device.
 * UpdateAchievements runs from Start unless it has already run. It counts owned armours and
 * weapons from PlayerPrefs flags and raises each incremental achievement only by the gap between
 * that count and the steps already recorded. It then unlocks distance tiers from the stored high
 * score. The other public methods let game code add one step or complete an achievement directly,
 * and every call is skipped unless the local user is authenticated.
 */
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine.UI;
using TMPro;

public class AchievementUIManag : MonoBehaviour
{
    /// <summary>
    /// Becomes true only once an authenticated sync has run, so a call made while signed out leaves
    /// a later sync still possible.
    /// </summary>
    private bool updated = false;

    //external methods from game
    public void IncrementWeapon()
    {
        if (Social.localUser.authenticated)
        {
            // Adds a single step; the callback only logs whether the request succeeded.
            PlayGamesPlatform.Instance.IncrementAchievement(
                "<achievement_blade_master_id>", 1, (bool success) =>
                {
                    Debug.Log(" achievement_blade_master Increment: " + success);
                });
        }
    }

    public void IncrementArmor()
    {
        if (Social.localUser.authenticated)
        {
            PlayGamesPlatform.Instance.IncrementAchievement(
                "<achievement_armorskin_id>", 1, (bool success) =>
                {
                    Debug.Log(" achievement_armorskin Increment: " + success);
                });
        }
    }

    public void CompleteBugAchievement()
    {
        if (Social.localUser.authenticated)
        {
            // Reporting 100 percent completes this achievement in one call rather than by steps.
            PlayGamesPlatform.Instance.ReportProgress(
                "<achievement_pesticide_id>", 100, (bool success) =>
                {
                    Debug.Log(" achievement_pesticide reporting: " + success);

                });
        }
    }

    void Start()
    {
        // True here only if UpdateAchievements was already called on this object before Start ran.
        if (updated) return;
        UpdateAchievements();
    }
    public void UpdateAchievements()
    {
        if (Social.localUser.authenticated)
        {
            updated = true;

            // Knights
            int armorScore = 0;
            // An item counts only when its saved flag is exactly 1, and a missing key reads as 0.
            armorScore += (PlayerPrefs.GetInt("Knight Blue", 0) == 1 ? 1 : 0);
            armorScore += (PlayerPrefs.GetInt("Knight Red", 0) == 1 ? 1 : 0);
            armorScore += (PlayerPrefs.GetInt("Knight Green", 0) == 1 ? 1 : 0);
            armorScore += (PlayerPrefs.GetInt("Knight Purple", 0) == 1 ? 1 : 0);
            armorScore += (PlayerPrefs.GetInt("Knight Brass", 0) == 1 ? 1 : 0);
            armorScore += (PlayerPrefs.GetInt("Knight Silver", 0) == 1 ? 1 : 0);

            // Weapons
            int weaponScore = 0;
            weaponScore += (PlayerPrefs.GetInt("Weapon Sword", 0) == 1 ? 1 : 0);
            weaponScore += (PlayerPrefs.GetInt("Weapon Wand", 0) == 1 ? 1 : 0);
            weaponScore += (PlayerPrefs.GetInt("Weapon Spear", 0) == 1 ? 1 : 0);
            weaponScore += (PlayerPrefs.GetInt("Weapon Boomerang", 0) == 1 ? 1 : 0);
            weaponScore += (PlayerPrefs.GetInt("Weapon Halberd", 0) == 1 ? 1 : 0);
            weaponScore += (PlayerPrefs.GetInt("Weapon Net", 0) == 1 ? 1 : 0);

            // Update skin achievement
            Achievement achievement1 = PlayGamesPlatform.Instance.GetAchievement("<achievement_armorskin_id>");
            // Only the shortfall is sent, so repeated syncs never double-count: with 4 armours
            // owned and 3 steps recorded, increment1 is 1, and with 3 and 3 it is 0 and nothing is
            // sent.
            int increment1 = armorScore - achievement1.CurrentSteps;
            if (increment1 > 0)
            {
                PlayGamesPlatform.Instance.IncrementAchievement("<achievement_armorskin_id>", increment1, (bool b) => { Debug.Log("updated armor achievement : " + b); });
            }

            // Update weapon achievement
            Achievement achievement2 = PlayGamesPlatform.Instance.GetAchievement("<achievement_blade_master_id>");
            int increment2 = weaponScore - achievement2.CurrentSteps;
            if (increment2 > 0)
            {
                PlayGamesPlatform.Instance.IncrementAchievement("<achievement_blade_master_id>", increment2, (bool b) => { Debug.Log("updated weapon achievement : " + b); });
            }

            // Update distance achievements
            int score = PlayerPrefs.GetInt("High Score", 0);
            // The tiers nest, so a high score of 600 reports bronze and silver at full completion
            // but not gold, and a score below 100 reports nothing.
            if (score >= 100)
            {
                string id = "<achievement_bronze_master_id>";
                PlayGamesPlatform.Instance.ReportProgress(id, 100d, (bool b) => { Debug.Log("updated bronze distance achievement : " + b); });
                if (score >= 500)
                {
                    id = "<achievement_silver_master_id>";
                    PlayGamesPlatform.Instance.ReportProgress(id, 100d, (bool b) => { Debug.Log("updated silver distance achievement : " + b); });
                    if (score >= 5000)
                    {
                        id = "<achievement_gold_id>";
                        PlayGamesPlatform.Instance.ReportProgress(id, 100d, (bool b) => { Debug.Log("updated gold distance achievement : " + b); });
                    }
                }
            }
        }
    }
}
