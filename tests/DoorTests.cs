/*
 * Drives the game scene through door, coin room and game-over flows. Each test starts a run,
 * places tiles ahead of the knight and moves it with Jump and the Stab Button. It then lets time
 * pass and checks GameManager.Singleton, the player and named scene objects. Die, EnterDoor and
 * Room wrap the repeated sequences, and the waits after them are sized to outlast the fade, death
 * and spawn delays the assertions expect. PlayerPrefs values set before StartGame seed the saved
 * coins and high score that the game-over screen reads.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Xunit;

/// <summary>Game scene: doors and coin rooms, game over, continues and revives.</summary>
public class DoorTests : SceneTest
{
    private static void Die()
    {
        // Ten damage exceeds the 3 health a fresh knight starts with. The 0.7 s wait outlasts the
        // roughly 0.6 s between death and GameOver turning true, so the game-over menu or a gem
        // revive is already in place when the caller continues.
        Player.TakeDamage(10);
        Seconds(0.7f);
    }

    /// <summary>
    /// Looked up again on every access. Its children are the room's tiles: the entry door is first,
    /// the end door is last, and the count drops to 0 once the player has left.
    /// </summary>
    private static Transform Room => Named("Coin Room").transform;

    private static void EnterDoor()
    {
        // Expects an unlocked door tile at index 2, reachable with one jump from the spawn. The
        // stab opens it, and 1.5 s covers the fade, so InCoinRoom is already true when this
        // returns.
        Jump();
        Click("Stab Button");
        Seconds(1.5f);
    }

    [Fact]
    public void ADoorShowsWhetherItCanOpenAndOpensUnlockedOrWithAKey()
    {
        StartGame();
        var unlocked = PlaceTile("Unlocked Door Tile", 3).GetComponentInChildren<Door>();
        var locked = PlaceTile("Locked Door Tile", 4).GetComponentInChildren<Door>();
        // A second locked door tile is placed only to reach its KeyTrigger, whose Animator reports
        // Within as the player passes.
        var hint = PlaceTile("Locked Door Tile", 2).GetComponentInChildren<KeyTrigger>().GetComponent<Animator>();
        // Two steps let each door update its Animator and unlock sprite. A white sprite marks a
        // door that can open now, and a grey one marks a door that needs a key.
        Host.Step(2);
        Assert.True(unlocked.GetComponent<Animator>().GetBool("Within"));
        Assert.Equal(Color.white, Field<SpriteRenderer>(unlocked, "unlockSprite").color);
        Assert.False(locked.GetComponent<Animator>().GetBool("Within"));
        Assert.Equal(Color.grey, Field<SpriteRenderer>(locked, "unlockSprite").color);

        Jump();
        Jump();
        Assert.True(hint.GetBool("Within"));
        Jump();
        Assert.True(unlocked.GetComponent<Animator>().GetBool("Within"));
        // Without a key, the stab leaves the locked door unused and its Animator stays in Idle.
        Click("Stab Button");
        Seconds(0.6f);
        Assert.False(locked.used);
        Assert.Equal("Idle", locked.GetComponent<Animator>().CurrentState);

        // Setting CollectedKey recolours the locked door's unlock sprite at once, before any step.
        // Its Within flag only follows after one step.
        GameManager.Singleton.CollectedKey = true;
        Assert.Equal(Color.white, Field<SpriteRenderer>(locked, "unlockSprite").color);
        Host.Step();
        Assert.True(locked.GetComponent<Animator>().GetBool("Within"));
        // Opening with the key spends it in the same step. CollectedKey clears and the HUD key
        // image hides as the door turns used and its Animator enters Open.
        Click("Stab Button");
        Host.Step();
        Assert.True(locked.used);
        Assert.False(GameManager.Singleton.CollectedKey);
        Assert.False(Named<Image>("Key Image").enabled);
        Assert.Equal("Open", locked.GetComponent<Animator>().CurrentState);
    }

    [Fact]
    public void ACoinRoomIsEnteredThroughADoorAndLeftThroughItsEndDoor()
    {
        var player = StartGame();
        PlaceTile("Unlocked Door Tile", 2);
        // Lava is raised to y = -2 so the later check can show that entering the room drops it
        // below -3.8.
        Named("Lava").transform.position = new Vector3(0, -2, 0);
        Jump();
        Click("Stab Button");
        // 0.55 s after the stab, the fade screen is up and CanAct is false. One more second
        // completes the transition and hands control back.
        Seconds(0.55f);
        Assert.True(Named("Fade Screen").activeSelf);
        Assert.False(player.CanAct);
        Seconds(1);
        Assert.True(GameManager.Singleton.InCoinRoom);
        Assert.True(player.CanAct);
        // While in the room, the level creator and the background are switched off. The room holds
        // 5 to 8 tiles, and the entry door in its first child is already used. The player is still
        // at x = 2.
        Assert.False(Named("Level Creator").activeSelf);
        Assert.False(Named("Background").activeSelf);
        Assert.InRange(Room.childCount, 5, 8);
        Assert.True(Room.GetChild(0).GetComponentInChildren<Door>().used);
        Assert.Equal(2, player.transform.position.x, 3);
        Assert.True(Named("Lava").transform.position.y < -3.8f);

        var end = Room.GetChild(Room.childCount - 1);
        // Jumps until the player is within half a tile of the end door, bounded at ten. The last
        // jump lands exactly on the end door. Distance stays at 1, so moves inside the room are
        // not counted, while coins are picked up on the way.
        for (int i = 0; i < 10 && player.transform.position.x < end.position.x - 0.5f; i++) Jump();
        Assert.Equal(end.position.x, player.transform.position.x, 3);
        Assert.Equal(1, GameManager.Singleton.DistanceTravelled);
        Assert.True(GameManager.Singleton.CollectedCoins > 0);

        // Stabbing the end door runs the reverse transition. Input locks, the room's children are
        // cleared to 0, the level creator returns, and the player is back at the door's x = 2.
        Click("Stab Button");
        Seconds(0.6f);
        Assert.False(player.CanAct);
        Seconds(1);
        Assert.False(GameManager.Singleton.InCoinRoom);
        Assert.True(player.CanAct);
        Assert.Equal(0, Room.childCount);
        Assert.True(Named("Level Creator").activeSelf);
        Assert.Equal(2, player.transform.position.x, 3);
    }

    [Fact]
    public void ASpikeLaidBeforeACoinRoomExtendsAgainAfterIt()
    {
        var player = StartGame();
        PlaceTile("Unlocked Door Tile", 2);
        // The spike's Animator is kept so its cycle can be watched after the player returns from
        // the room.
        var spike = PlaceTile("Spike Tile", 4).GetComponent<Animator>();
        Named("Lava").transform.position = new Vector3(0, -2, 0);
        EnterDoor();
        var end = Room.GetChild(Room.childCount - 1);
        for (int i = 0; i < 10 && player.transform.position.x < end.position.x - 0.5f; i++) Jump();
        Click("Stab Button");
        Seconds(1.6f);
        Assert.False(GameManager.Singleton.InCoinRoom);
        // The spike has to reach Extend again within the 150 bound given to Until, showing that
        // its cycle resumes once the level is back.
        Assert.True(Until(() => spike.CurrentState == "Extend", 150));
    }

    [Fact]
    public void ANetKnightOpensTheDoorHeStandsIn()
    {
        // The extra Jump before EnterDoor is needed because this door sits at index 3, one tile
        // further than EnterDoor expects.
        StartGame(knight: 4, weapon: 5);
        PlaceTile("Unlocked Door Tile", 3);
        Jump();
        EnterDoor();
        Assert.True(GameManager.Singleton.InCoinRoom);
    }

    [Fact]
    public void FallingFarBelowKillsThePlayer()
    {
        var player = StartGame();
        // A kinematic body is not moved by physics, so the teleport to y = -31 holds for the step
        // in which the fall check drives health below zero.
        player.GetComponent<Rigidbody2D>().isKinematic = true;
        player.transform.position = new Vector3(1, -31, 0);
        Host.Step();
        Assert.True(player.CurrentHealth < 0);
    }

    [Fact]
    public void DyingInACoinRoomAndBeingRevivedLeavesTheRoomFirst()
    {
        StartGame();
        PlaceTile("Unlocked Door Tile", 2);
        EnterDoor();
        Assert.True(GameManager.Singleton.InCoinRoom);
        // 20 coins covers the coin continue, which costs 10 (25 drops to 15 in a later test).
        GameManager.Singleton.CollectedCoins = 20;
        Die();
        // Reviving from inside the room runs the room exit first. After 2 s the room is empty, the
        // level creator is active again, and the revived player stands at x = 2.
        Click("Continue Button");
        Click("Coin Continue Button");
        Seconds(2);
        Assert.False(GameManager.Singleton.InCoinRoom);
        Assert.Equal(0, Room.childCount);
        Assert.True(Named("Level Creator").activeSelf);
        Assert.True(Player.Alive);
        Assert.Equal(2, Player.transform.position.x, 3);
    }

    [Fact]
    public void GameOverShowsTheScoresAndOffersTheCoinContinueOnlyWhenAffordable()
    {
        // A stored best of 50 beats the run's score of 2, so neither text line gets the new-best
        // mark. With no saved coins the coin continue is disabled, and clicking it anyway leaves
        // the menu open and the lava at the height it had at death.
        PlayerPrefs.SetInt("High Score", 50);
        StartGame();
        Jump();
        Jump();
        Die();
        float lava = Named("Lava").transform.position.y;
        Assert.True(Named("Game Over Menu").activeSelf);
        Assert.False(Named("Pause Button").activeSelf);
        Assert.Equal("Your Score : 2", Text("Score Text"));
        Assert.Equal("High Score : 50", Text("High Score Text"));
        Assert.False(Named<Button>("Coin Continue Button").interactable);
        Click("Continue Button");
        Click("Coin Continue Button");
        Assert.True(Named("Game Over Menu").activeSelf);
        Seconds(1);
        Assert.Equal(lava, Named("Lava").transform.position.y);
    }

    [Fact]
    public void ANewBestIsMarkedAndSavedAndTheCoinsPayForAContinue()
    {
        // With no stored best, a score of 2 becomes the new best. Both lines end in '!', the high
        // score text takes the menu's newHighScoreColor, and 2 is saved to PlayerPrefs at once.
        PlayerPrefs.SetInt("Coins", 25);
        StartGame();
        PlaceTile("Spike Tile", 3);
        Jump();
        Jump();
        Die();
        Assert.Equal("Your Score : 2!", Text("Score Text"));
        Assert.Equal("High Score : 2!", Text("High Score Text"));
        Assert.Equal(Field<Color>(Named<GameOverMenu>("Game Over"), "newHighScoreColor"), Named<TMPro.TextMeshProUGUI>("High Score Text").color);
        Assert.Equal(2, PlayerPrefs.GetInt("High Score"));
        Assert.True(Named<Button>("Coin Continue Button").interactable);

        // The coin continue takes 10 of the 25 coins, leaving 15. It hides the menu, shows the
        // pause button and creates the spawn effect. 1.2 s later the knight is alive at (4, 1, 0),
        // one tile past the x = 3 where it died.
        Click("Continue Button");
        Click("Coin Continue Button");
        Assert.Equal(15, GameManager.Singleton.CollectedCoins);
        Assert.False(Named("Game Over Menu").activeSelf);
        Assert.True(Named("Pause Button").activeSelf);
        Assert.NotNull(GameObject.Find("Spawn Fx(Clone)"));
        Seconds(1.2f);
        Assert.True(Player.Alive);
        Assert.Equal(new Vector3(4, 1, 0), Player.transform.position);
    }

    [Fact]
    public void TheContinueButtonOpensTheContinueScreenAndARunHasOneContinue()
    {
        // A run allows one continue. After the first one, the second death greys out the Continue
        // Button and clicking it no longer opens the continue screen, so the coins stay at 30 - 10
        // = 20.
        PlayerPrefs.SetInt("Coins", 30);
        StartGame();
        Die();
        Assert.False(Named("Continue Screen").activeSelf);
        Click("Continue Button");
        Assert.True(Named("Continue Screen").activeSelf);
        Click("Coin Continue Button");
        Seconds(1.2f);
        Assert.True(Player.Alive);

        Die();
        Assert.True(Named("Game Over Menu").activeSelf);
        Assert.False(Named<Button>("Continue Button").interactable);
        Click("Continue Button");
        Assert.False(Named("Continue Screen").activeSelf);
        Assert.Equal(20, GameManager.Singleton.CollectedCoins);
    }

    [Fact]
    public void AFinishedAdRevivesASkippedOneOnlyClosesTheContinueAndNoAdStillContinues()
    {
        StartGame();
        Advertisement.Ready = true;
        Die();
        // A skipped ad only closes the continue screen. The game-over menu stays and the continue
        // is not spent, so it can be opened again straight away.
        Advertisement.Outcome = ShowResult.Skipped;
        Click("Continue Button");
        Click("Ad Continue Button");
        Assert.False(Named("Continue Screen").activeSelf);
        Assert.True(Named("Game Over Menu").activeSelf);

        Click("Continue Button");
        Advertisement.Outcome = ShowResult.Finished;
        Click("Ad Continue Button");
        // Exactly one AdComplete analytics event is sent, by the finished ad; the skipped ad sent
        // none. The menu closes and the player is alive 1.2 s later.
        Assert.Equal(new[] { "AdComplete" }, AnalyticsEvent.Sent);
        Assert.False(Named("Game Over Menu").activeSelf);
        Seconds(1.2f);
        Assert.True(Player.Alive);

        Die();
        // Restart begins a run with a fresh continue, after the two tutorial clicks that a loaded
        // game scene needs. With no ad ready, the ad continue button still revives the player, and
        // afterwards the continue is spent.
        Click("Restart Button");
        Host.Step(2);
        Click("Tutorial Continue Button");
        Click("Tutorial Continue Button");
        Seconds(1.2f);
        Advertisement.Ready = false;
        Die();
        Click("Continue Button");
        Click("Ad Continue Button");
        Seconds(1.2f);
        Assert.True(Player.Alive);
        Assert.False(Named<Button>("Continue Button").interactable);
    }

    [Fact]
    public void AGemRevivesThePlayerInsteadOfEndingTheGame()
    {
        var player = StartGame();
        // A held gem replaces the game-over menu. The gem is consumed, the Gem Revive animation
        // plays and GameOver stays false. After 1.5 s a new player object, not the dead one, is
        // alive.
        GameManager.Singleton.CollectedGem = true;
        Die();
        Assert.False(GameManager.Singleton.CollectedGem);
        Assert.Equal("Gem Revive", Named<Animator>("Gem Revive").CurrentState);
        Assert.False(Named("Game Over Menu").activeSelf);
        Seconds(1.5f);
        Assert.False(GameManager.Singleton.GameOver);
        Assert.NotSame(player, Player);
        Assert.True(Player.Alive);
    }

    [Fact]
    public void RestartReloadsTheRunAndTheMenuButtonLoadsTheMenuWithTimeRunning()
    {
        // Restart keeps the 7 saved coins but clears the gem, the key and the distance, along with
        // its text.
        PlayerPrefs.SetInt("Coins", 7);
        StartGame();
        GameManager.Singleton.CollectedKey = true;
        Jump();
        Die();
        Click("Restart Button");
        Host.Step(2);
        Assert.Equal(7, GameManager.Singleton.CollectedCoins);
        Assert.False(GameManager.Singleton.CollectedGem || GameManager.Singleton.CollectedKey);
        Assert.Equal(0, GameManager.Singleton.DistanceTravelled);
        Assert.Equal("0", Text("Distance Text"));

        Click("Tutorial Continue Button");
        Click("Tutorial Continue Button");
        Seconds(1.2f);
        Die();
        // timeScale is forced to 0 to show that the menu button restores it to 1 when the load
        // screen appears. The menu scene, up three steps later, shows the saved 7 coins.
        Time.timeScale = 0;
        Click("Menu Button");
        Assert.True(Named("Load Screen").activeSelf);
        Assert.Equal(1, Time.timeScale);
        Host.Step(3);
        Assert.NotNull(GameObject.Find("Play Button"));
        Assert.Equal("7", Text("Coin Text"));
    }
}
