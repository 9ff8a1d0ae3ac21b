/*
 * Exercises the menu scene: the saved coins and best score, the shop's select, buy and inspect
 * flow, mute and the music crossfade, the thirteen-phase tutorial, rewarded ads, bug reports and
 * Google Play Games achievements. Sign-in goes through Social.localUser.Authenticate, either
 * before the scene loads or before UpdateAchievements. Achievement reads an achievement's steps
 * and unlocked flag back from PlayGamesPlatform.Instance. PlayerPrefs keys such as Coins, High
 * Score and the per-item ownership flags are set first, so the scene starts from known saved
 * state.
 */
using System;
using System.Linq;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Xunit;

/// <summary>Menu scene: menu, shop, audio, tutorial, ad, bug report, achievements.</summary>
public class MenuTests : SceneTest
{
    /// <summary>
    /// Reads an achievement by id so a test can compare its steps or unlock state before and after
    /// an action.
    /// </summary>
    private static Achievement Achievement(string id) => PlayGamesPlatform.Instance.GetAchievement(id);

    [Fact]
    public void TheMenuShowsTheSavedCoinsAndBestAndPlayLoadsTheSelectedRun()
    {
        PlayerPrefs.SetInt("Coins", 30);
        PlayerPrefs.SetInt("High Score", 12);
        Load(Scenes.Menu);
        Assert.Equal("30", Text("Coin Text"));
        Assert.Equal("High Score : 12", Text("Score Text"));
        // The coin text follows CollectedCoins live, changing from the saved 30 to 40 without a
        // reload.
        GameManager.Singleton.CollectedCoins = 40;
        Assert.Equal("40", Text("Coin Text"));

        var menu = Named<MainMenu>("Main Menu");
        // Knight 4 and weapon 2 carry over into the game scene, which spawns Knight Brass with a
        // Spear after the two tutorial clicks and 1.2 s.
        menu.SelectKnight(4);
        menu.SelectWeapon(2);
        Click("Play Button");
        Assert.True(Named("Load Screen").activeSelf);
        Host.Step(2);
        Click("Tutorial Continue Button");
        Click("Tutorial Continue Button");
        Seconds(1.2f);
        Assert.Equal("Knight Brass(Clone)", Player.name);
        Assert.NotNull(Player.GetComponentsInChildren<Transform>().FirstOrDefault(t => t.name == "Spear(Clone)"));
    }

    [Fact]
    public void TheTestSelectorStoresTheTypedChoices()
    {
        Load(Scenes.Menu);
        var selector = Named<TestCharacterSelector>("Test Character Selector");
        // The end-edit events receive typed text, and the selector turns "5" and "3" into the
        // selected character and weapon numbers.
        selector.characterInputField.onEndEdit.Invoke("5");
        selector.weaponInputField.onEndEdit.Invoke("3");
        Assert.Equal(5, GameManager.Singleton.SelectedCharacter);
        Assert.Equal(3, GameManager.Singleton.SelectedWeapon);
    }

    [Fact]
    public void TheShopSelectsSellsOnlyWhatTheCoinsCoverAndUnlocksTheItem()
    {
        Social.localUser.Authenticate(null);
        // With only the sword owned, the grid opens on slot 0 and its cost shows "---". The spear
        // costs 100, so with no coins the buy button is disabled and clicking it leaves Weapon
        // Spear and SelectedWeapon at 0.
        PlayerPrefs.SetInt("Weapon Sword", 1);
        Load(Scenes.Menu);
        Click("Weapon Select Button");
        var slots = Named("Weapon Grid").GetComponentsInChildren<PurchaseSlotUI>();
        Assert.True(slots[0].Selected);
        Assert.Equal("---", Text("Weapon Cost Text"));

        Click("Weapon Slot Spear");
        Assert.True(slots[2].Selected && !slots[0].Selected);
        Assert.Equal("100", Text("Weapon Cost Text"));
        Assert.False(Named<Button>("Weapon Buy Button").interactable);
        Click("Weapon Buy Button");
        Assert.Equal(0, PlayerPrefs.GetInt("Weapon Spear"));
        Assert.Equal(0, PlayerPrefs.GetInt("SelectedWeapon"));

        // At 150 coins, clicking Wand and then Spear refreshes the buy button. Buying pays 150 -
        // 100 = 50 and saves ownership and selection 2. It also swaps the locked image for the
        // unlocked one and adds one step to the weapon achievement read before the purchase.
        GameManager.Singleton.CollectedCoins = 150;
        int steps = Achievement("<achievement_blade_master_id>").CurrentSteps;
        Click("Weapon Slot Wand");
        Click("Weapon Slot Spear");
        Assert.True(Named<Button>("Weapon Buy Button").interactable);
        Click("Weapon Buy Button");
        Assert.Equal(50, GameManager.Singleton.CollectedCoins);
        Assert.Equal(1, PlayerPrefs.GetInt("Weapon Spear"));
        Assert.Equal(2, PlayerPrefs.GetInt("SelectedWeapon"));
        Assert.Equal("---", Text("Weapon Cost Text"));
        Assert.False(Named<Image>("Weapon Locked Spear").enabled);
        Assert.True(Named<Image>("Weapon Unlocked Spear").enabled);
        Assert.Equal(steps + 1, Achievement("<achievement_blade_master_id>").CurrentSteps);

        // The inspect panel shows the spear's name, icon and tier. Returning swaps the loadout
        // display from sword to spear.
        Click("Weapon Inspect Button");
        Assert.True(Named("Weapon Inspection").activeSelf);
        Assert.Equal("Spear", Text("Weapon Inspect Name"));
        Assert.Equal("Weapon Spear", Named<Image>("Weapon Inspect Icon").sprite.name);
        Assert.Equal("Tier 3", Text("Weapon Inspect Stats"));

        Click("Weapon Return Button");
        Assert.True(Named("Loadout Weapon Spear").activeSelf);
        Assert.False(Named("Loadout Weapon Sword").activeSelf);

        // Reset clears purchases back to the starting sword, which stays at 1, while the bought
        // spear returns to 0.
        Named<PurchaseScreenUI>("Weapon Screen").Reset();
        Assert.Equal(1, PlayerPrefs.GetInt("Weapon Sword"));
        Assert.Equal(0, PlayerPrefs.GetInt("Weapon Spear"));
    }

    [Fact]
    public void BuyingAKnightCountsTheArmourAchievement()
    {
        Social.localUser.Authenticate(null);
        // 60 coins buys the red knight, which becomes selected character 1 and adds the first step
        // to the knight achievement.
        PlayerPrefs.SetInt("Coins", 60);
        Load(Scenes.Menu);
        Click("Knight Select Button");
        Click("Knight Slot Red");
        Click("Knight Buy Button");
        Assert.Equal(1, PlayerPrefs.GetInt("SelectedCharacter"));
        Assert.Equal(1, Achievement("<achievement_armorskin_id>").CurrentSteps);
    }

    [Fact]
    public void MuteTogglesTheListenerAndIconsAndMusicCrossfadesThroughTheSequences()
    {
        Load(Scenes.Menu);
        var mute = Named<Image>("Mute Button");
        Assert.Equal("Unmuted", mute.sprite.name);
        // Muting pauses the AudioListener, drops its volume to 0, saves Muted = 1 and swaps both
        // icons. Unmuting reverses each of these.
        Click("Mute Button");
        Assert.Equal(1, PlayerPrefs.GetInt("Muted"));
        Assert.True(AudioListener.pause);
        Assert.Equal(0, AudioListener.volume);
        Assert.Equal("Muted", mute.sprite.name);
        Assert.Equal("Speaker Off", Named<Image>("Speaker").sprite.name);
        Click("Mute Button");
        Assert.False(AudioListener.pause);
        Assert.Equal(1, AudioListener.volume);
        Assert.Equal("Unmuted", mute.sprite.name);
        Assert.Equal("Speaker On", Named<Image>("Speaker").sprite.name);

        // Music A plays alone at first. By 9 s B has started and A is partway through its fade. At
        // 10.2 s A has stopped with its volume reset to 1, and by 16.2 s A plays again, so the two
        // sources take turns.
        AudioSource a = Named<AudioSource>("Music A"), b = Named<AudioSource>("Music B");
        Assert.True(a.isPlaying && !b.isPlaying);
        Seconds(9);
        Assert.True(b.isPlaying);
        Assert.InRange(a.volume, 0.01f, 0.99f);
        Seconds(1.2f);
        Assert.False(a.isPlaying);
        Assert.Equal(1, a.volume);
        Seconds(6);
        Assert.True(a.isPlaying);
    }

    [Fact]
    public void ASavedMuteIsAppliedWhenTheMenuStarts()
    {
        // A saved Muted value of 1 is applied on scene start, without the button being touched.
        PlayerPrefs.SetInt("Muted", 1);
        Load(Scenes.Menu);
        Assert.True(AudioListener.pause);
        Assert.Equal(0, AudioListener.volume);
    }

    [Fact]
    public void TheMenuTutorialWalksAllPhasesLiftingEachButtonAndPuttingItBack()
    {
        // 100 coins let phase 5 actually buy the wand, which is checked at the end.
        PlayerPrefs.SetInt("Coins", 100);
        Load(Scenes.Menu);
        var tutorial = Named<TutorialManager>("Tutorial");
        // Each phase waits for a click on its target. lifted lists the object raised for each
        // phase, which matches the target except in phase 8: there a Black Screen click advances
        // the phase while the Knight Select Button is the one raised.
        string[] targets =
        {
            "Black Screen", "Black Screen", "Weapon Select Button", "Weapon Slot Sword", "Weapon Slot Wand", "Weapon Buy Button",
            "Weapon Inspect Button", "Weapon Return Button", "Black Screen", "Mute Button", "Ad Button", "Bug Report Button", "Play Button",
        };
        string[] lifted = targets.Select((t, i) => i == 8 ? "Knight Select Button" : t).ToArray();
        // Each lifted object's parent and sibling index are recorded so the end can check that the
        // tutorial put every one back exactly.
        var homes = lifted.Select(n => (Named(n).transform.parent, Named(n).transform.GetSiblingIndex())).ToArray();
        Click("Tutorial Button");
        for (int phase = 0; phase < 13; phase++)
        {
            Assert.Equal(phase, tutorial.currentPhase);
            Assert.True(Named("Phase " + (phase + 1) + " Text").activeSelf);
            var button = Named(lifted[phase]).transform;
            // From phase 2 onward, the phase's object is reparented under the tutorial while its
            // phase is active.
            if (phase > 1) Assert.Equal(tutorial.transform, button.parent);
            // Clicking something other than the target must not advance the phase. Mute is clicked
            // twice so the mute state ends unchanged, except in phase 9, where Mute is the target
            // and Ad Button is clicked instead.
            Click(phase == 9 ? "Ad Button" : "Mute Button");
            if (phase != 9) Click("Mute Button");
            Assert.Equal(phase, tutorial.currentPhase);

            // The correct click hides the phase text and returns the lifted object to its recorded
            // parent.
            Click(targets[phase]);
            Assert.False(Named("Phase " + (phase + 1) + " Text").activeSelf);
            Assert.Equal(homes[phase].parent, button.parent);
        }
        // After phase 12 the tutorial ends and currentPhase returns to 0. Every lifted object's
        // parent and sibling index match the recording.
        Assert.False(tutorial.inTutorial);
        Assert.Equal(0, tutorial.currentPhase);
        Assert.Equal(1, PlayerPrefs.GetInt("Weapon Wand"));
        Assert.Equal(homes, lifted.Select(n => (Named(n).transform.parent, Named(n).transform.GetSiblingIndex())).ToArray());
    }

    [Fact]
    public void TheTutorialShortcutsSkipAsWritten()
    {
        Load(Scenes.Menu);
        var tutorial = Named<TutorialManager>("Tutorial");
        var inspect = Named("Weapon Inspect Button").transform;
        var returnButton = Named("Weapon Return Button").transform;
        // Outside the tutorial, calling both shortcuts leaves inTutorial false.
        tutorial.TutorialShortcut();
        tutorial.EndTutorialShortcut();
        Assert.False(tutorial.inTutorial);

        Click("Weapon Select Button");
        tutorial.PhaseOne();
        // Phase 6 is entered through PhaseOne and PhaseSeven, which lifts the inspect button.
        // TutorialShortcut then returns it to the Weapon Screen while currentPhase stays at 6.
        tutorial.currentPhase = 6;
        tutorial.PhaseSeven();
        Assert.Equal(tutorial.transform, inspect.parent);
        tutorial.TutorialShortcut();
        Assert.Equal(6, tutorial.currentPhase);
        Assert.Equal(Named("Weapon Screen").transform, inspect.parent);

        // Calling PhaseSeven again and then EndTutorialShortcut moves currentPhase to 7. The
        // inspect button stays on the Weapon Screen and the return button is lifted under the
        // tutorial.
        tutorial.PhaseSeven();
        tutorial.EndTutorialShortcut();
        Assert.Equal(7, tutorial.currentPhase);
        Assert.Equal(Named("Weapon Screen").transform, inspect.parent);
        Assert.Equal(tutorial.transform, returnButton.parent);
    }

    [Fact]
    public void AConditionalTriggerRunsEachPassingConditionalAndStopsAtABreak()
    {
        Load(Scenes.Menu);
        var ran = new System.Collections.Generic.List<string>();
        var trigger = new GameObject("Trigger").AddComponent<ConditionalEventTrigger>();
        // Each conditional built here has two actions that log its name and then its name plus
        // "!", so the list shows every triggered conditional running its actions in order.
        ConditionalEventTrigger.Conditonal When(int[] args, Func<int, bool> test, string name, bool stop) => new ConditionalEventTrigger.Conditonal
        {
            arguments = args, conditional = test, actionsToTrigger = new Action[] { () => ran.Add(name), () => ran.Add(name + "!") }, breakCondition = stop,
        };
        // The first passes because one of its arguments, 2, meets the test. The second fails, so
        // its break is not taken. The third passes and breaks, so "after" never runs.
        trigger.Set("conditionals", new[]
        {
            When(new[] { 1, 2 }, a => a == 2, "any argument", false),
            When(new[] { 3 }, a => a == 2, "failing", true),
            When(new[] { 2 }, a => a == 2, "break", true),
            When(new[] { 2 }, a => a == 2, "after", false),
        });
        trigger.TriggerEvent();
        Assert.Equal(new[] { "any argument", "any argument!", "break", "break!" }, ran);
    }

    [Fact]
    public void AFinishedRewardedAdPaysAndThanksASkippedOnePaysNothing()
    {
        Social.localUser.Authenticate(null);
        Load(Scenes.Menu);
        // Before Ready is set, a click pays nothing. A skipped ad logs AdSkip but pays nothing and
        // shows no thanks screen. A finished ad adds 25 coins, shows the thank-you screen, logs
        // AdComplete, unlocks the supporter achievement and adds one golden supporter step.
        Click("Ad Button");
        Assert.Equal(0, GameManager.Singleton.CollectedCoins);
        Advertisement.Ready = true;
        Advertisement.Outcome = ShowResult.Skipped;
        Click("Ad Button");
        Assert.Equal(0, GameManager.Singleton.CollectedCoins);
        Assert.False(Named("Thank You Screen").activeSelf);
        Advertisement.Outcome = ShowResult.Finished;
        Click("Ad Button");
        Assert.Equal(25, GameManager.Singleton.CollectedCoins);
        Assert.True(Named("Thank You Screen").activeSelf);
        Assert.Equal(new[] { "AdSkip", "AdComplete" }, AnalyticsEvent.Sent);
        Assert.True(Achievement("ACHIEVEMENT_SUPPORTER_ID").IsUnlocked);
        Assert.Equal(1, Achievement("ACHIEVEMENT_GOLDEN_SUPPORTER_ID").CurrentSteps);
    }

    [Fact]
    public void ABugReportIsPostedOnlyWithTextAndCompletesItsAchievement()
    {
        Social.localUser.Authenticate(null);
        Load(Scenes.Menu);
        Click("Bug Report Button");
        var input = Named<TMPro.TMP_InputField>("Report Input");
        // Posting with an empty field sends no request, and the Post Button's interactable state
        // follows whether the input holds text.
        Click("Post Button");
        Assert.Empty(Host.Requests);
        input.text = "Lava & spikes";
        Assert.True(Named<Button>("Post Button").interactable);
        input.text = string.Empty;
        Assert.False(Named<Button>("Post Button").interactable);
        input.text = "Lava & spikes";
        // Two steps later there is a single request whose body carries the text form-encoded, with
        // the spaces as %20 and '&' as %26. The bug report achievement is unlocked.
        Click("Post Button");
        Host.Step(2);
        Assert.Equal(("https://docs.google.com/forms/d/e/YOUR_FORM_ID/formResponse", "entry.1350575292=Lava%20%26%20spikes"), Host.Requests.Single());
        Assert.True(Achievement("<achievement_pesticide_id>").IsUnlocked);
    }

    [Fact]
    public void SignedInTheMenuSyncsOwnedItemsOnceAndTheDistanceTiersAndCoinsCount()
    {
        PlayerPrefs.SetInt("Knight Blue", 1);
        PlayerPrefs.SetInt("Knight Red", 1);
        PlayerPrefs.SetInt("Weapon Sword", 1);
        PlayerPrefs.SetInt("High Score", 600);
        // Loading while signed out syncs nothing. After sign-in, two UpdateAchievements calls
        // count the two owned knights and one weapon only once. A best of 600 unlocks the first
        // two distance tiers but not the gold one.
        Load(Scenes.Menu);
        Assert.Equal(0, Achievement("<achievement_armorskin_id>").CurrentSteps);
        Assert.False(Achievement("<achievement_bronze_master_id>").IsUnlocked);

        Social.localUser.Authenticate(null);
        var achievements = Named<AchievementUIManag>("Achievements");
        achievements.UpdateAchievements();
        achievements.UpdateAchievements();
        Assert.Equal(2, Achievement("<achievement_armorskin_id>").CurrentSteps);
        Assert.Equal(1, Achievement("<achievement_blade_master_id>").CurrentSteps);
        Assert.True(Achievement("<achievement_bronze_master_id>").IsUnlocked);
        Assert.True(Achievement("<achievement_silver_master_id>").IsUnlocked);
        Assert.False(Achievement("<achievement_gold_id>").IsUnlocked);

        // Adding 3 coins advances the coins achievement by one step.
        GameManager.Singleton.CollectedCoins += 3;
        Assert.Equal(1, Achievement("ACHIEVEMENT_ID_COINS").CurrentSteps);
    }

    [Fact]
    public void AMenuStartedSignedInSyncsTheAchievements()
    {
        // When the menu starts signed in, it syncs on its own, so the owned net counts as one
        // weapon step without a call to UpdateAchievements.
        Social.localUser.Authenticate(null);
        PlayerPrefs.SetInt("Weapon Net", 1);
        Load(Scenes.Menu);
        Assert.Equal(1, Achievement("<achievement_blade_master_id>").CurrentSteps);
    }

    [Fact]
    public void AKeyedButtonClicksOnItsKeyAndResponseStatusesSortIntoSuccessAndFailure()
    {
        Load(Scenes.Menu);
        // Escape leaves the load screen hidden. Return clicks the button bound to it, and a step
        // later the game scene's Jump Button exists.
        Host.Press(KeyCode.Escape);
        Host.Step();
        Assert.False(Named("Load Screen").activeSelf);
        Host.Press(KeyCode.Return);
        Host.Step();
        Assert.NotNull(GameObject.Find("Jump Button"));

        // StatusIsSuccess counts Success and PartialSuccess as success, and Failure and
        // InternalError as not.
        Assert.True(CommonTypesUtil.StatusIsSuccess(ResponseStatus.Success));
        Assert.True(CommonTypesUtil.StatusIsSuccess(ResponseStatus.PartialSuccess));
        Assert.False(CommonTypesUtil.StatusIsSuccess(ResponseStatus.Failure));
        Assert.False(CommonTypesUtil.StatusIsSuccess(ResponseStatus.InternalError));
    }
}
