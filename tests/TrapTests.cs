using UnityEngine;
using Xunit;

/// <summary>Game scene: traps, lava and pickups.</summary>
public class TrapTests : SceneTest
{
    private static AudioSource CameraAudio(int index) => Camera.main.transform.GetChild(index).GetComponent<AudioSource>();

    [Fact]
    public void SpikesExtendEveryIntervalAndHurtThePlayerAboveUnlessSwitchedOff()
    {
        var player = StartGame();
        var spike = PlaceTile("Spike Tile", 1).GetComponent<SpikeTile>();
        Assert.True(Until(() => spike.GetComponent<Animator>().CurrentState == "Extend", 130));
        Seconds(0.3f);
        Assert.Equal(2, player.CurrentHealth);

        Seconds(1);
        spike.Active = false;
        Assert.False(Until(() => spike.GetComponent<Animator>().CurrentState == "Extend", 200));
        spike.DealSpikeDamage();
        Assert.Equal(2, player.CurrentHealth);
    }

    [Fact]
    public void TheCannonExplodesEveryIntervalHurtingThePlayerAboveAndLaunchingItsFireball()
    {
        var player = StartGame();
        var cannon = PlaceTile("Cannon Tile", 1);
        Assert.True(Until(() => cannon.GetComponentInChildren<FireballProjectile>() != null, 200));
        Assert.Equal(2, player.CurrentHealth);
        Assert.True(cannon.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void TheSmasherHurtsThePlayerInItWhileEnabledAndShakesWithItsSounds()
    {
        var player = StartGame();
        var smash = PlaceTile("Smash Tile", 1);
        var smasher = smash.GetComponentInChildren<DamageTrigger>().GetComponent<Collider2D>();
        var audio = smash.GetComponentInChildren<AudioSource>();
        Assert.True(Until(() => audio.isPlaying, 200));
        Assert.Equal(3, player.CurrentHealth);
        Assert.True(Until(() => smasher.enabled, 40));
        Host.Step();
        Assert.Equal(2, player.CurrentHealth);
        Assert.Single(audio.OneShots);
        Assert.False(audio.isPlaying);
        Assert.False(Camera.main.GetComponent<CameraFollow>().Following);
        Seconds(0.3f);
        Assert.False(smasher.enabled);
    }

    [Fact]
    public void TheHydroPillarHoldsAndCarriesThePlayerUpUntilItsBurstEnds()
    {
        var player = StartGame();
        var pillar = PlaceTile("Hydro Tile", 2).GetComponent<HydroPillar>();
        var body = player.GetComponent<Rigidbody2D>();
        Jump();
        Assert.Equal(1, GameManager.Singleton.DistanceTravelled);
        Assert.False(body.isKinematic);
        Assert.True(Until(() => Field<bool>(pillar, "bursting"), 200));
        Assert.True(pillar.GetComponentInChildren<AudioSource>().isPlaying);
        Seconds(1);
        Assert.True(body.isKinematic);
        Assert.Equal(new Vector3(2, 3, 0), player.transform.position);
        Assert.True(Until(() => !Field<bool>(pillar, "bursting"), 200));
        Assert.False(body.isKinematic);
        Seconds(1);
        Assert.Equal(1, player.transform.position.y, 2);
    }

    [Fact]
    public void JumpingOffTheHydroPillarWhileHeldLetsThePlayerFallOntoTheNextTile()
    {
        var player = StartGame();
        var pillar = PlaceTile("Hydro Tile", 2).GetComponent<HydroPillar>();
        PlaceTile("Stone Tile", 3, 0);
        var body = player.GetComponent<Rigidbody2D>();
        Jump();
        Assert.True(Until(() => body.isKinematic, 200));
        Seconds(0.2f);
        Jump();
        Seconds(0.5f);
        Assert.False(body.isKinematic);
        Assert.Equal(new Vector3(3, 1, 0), player.transform.position);
    }

    [Fact]
    public void AFallingTileShakesUnderThePlayerThenFallsAndIsGoneUnlessSwitchedOff()
    {
        StartGame();
        var off = PlaceTile("Falling Tile", 2).GetComponent<FallingTile>();
        var tile = PlaceTile("Falling Tile", 3);
        Host.Step();
        off.Active = false;
        Jump();
        Seconds(1.5f);
        Assert.False(CameraAudio(3).isPlaying);
        Assert.Equal(new Vector3(2, 0, 0), off.transform.position);

        Jump();
        Assert.True(CameraAudio(3).isPlaying);
        Assert.NotEqual(new Vector3(3, 0, 0), tile.transform.position);
        Seconds(1);
        Assert.True(tile.transform.position.y < -1);
        Seconds(8);
        Assert.False(tile.activeSelf);
    }

    [Fact]
    public void ThePlayerStaysOnAShakingFallingTileAndFallsWithIt()
    {
        var player = StartGame();
        var tile = PlaceTile("Falling Tile", 2).transform;
        Host.Step();
        Click("Jump Button");
        Assert.True(Until(() => CameraAudio(3).isPlaying, 60));
        for (int frame = 0; frame < 55; frame++)
        {
            Host.Step();
            Assert.Equal(tile.position.y + 1, player.transform.position.y, 1);
        }
        Seconds(0.6f);
        Assert.True(tile.position.y < -0.5f);
        Assert.InRange(player.transform.position.y - tile.position.y, 0.9f, 1.2f);
    }

    [Fact]
    public void ASpringThrowsThePlayerAheadOnceLayingTilesAndCountingOne()
    {
        var player = StartGame();
        PlaceTile("Spring Tile", 2);
        for (int column = 3; column <= 6; column++) PlaceTile("Stone Tile", column, 0);
        var creator = Object.FindObjectOfType<LevelCreator>().transform;
        Host.Step();
        int tiles = creator.childCount;
        Click("Jump Button");
        Assert.True(Until(() => !player.CanAct, 40));
        Assert.True(Until(() => player.CanAct, 40));
        Seconds(2);
        float x = player.transform.position.x;
        Assert.InRange(x, 4, 5);
        Assert.Equal(tiles + (int)x - 2 + 1, creator.childCount);
        Assert.Equal(2, GameManager.Singleton.DistanceTravelled);

        player.transform.position = new Vector3(2, 1, 0);
        Seconds(2);
        Assert.Equal(2, player.transform.position.x, 3);
    }

    [Fact]
    public void LavaRisesFallsWithEachJumpResetsOnSpawnKillsOnTouchAndStopsAtGameOver()
    {
        var player = StartGame();
        var lava = Named("Lava").transform;
        Seconds(3);
        float risen = lava.position.y;
        Assert.True(risen > -3.9f);
        Jump();
        Assert.True(lava.position.y < risen - 0.3f);

        lava.position = new Vector3(0, -2, 0);
        GameManager.Singleton.InvokeReviveEvent();
        Assert.True(Until(() => lava.position.y <= -3.99f, 200));
        Seconds(1);

        player = Player;
        lava.position = new Vector3(0, 0.8f, 0);
        Host.Step(2);
        Assert.True(player.CurrentHealth < 0);
        Seconds(1);
        Assert.True(GameManager.Singleton.GameOver);
        float stopped = lava.position.y;
        Seconds(2);
        Assert.Equal(stopped, lava.position.y);
    }

    [Fact]
    public void CoinsAndHeartsArePickedUpWithTheirEffectAndTheNetTakesCoinsTwice()
    {
        var player = StartGame();
        var coin = PlaceTile("Coin Tile", 2).GetComponentInChildren<Pickup>();
        PlaceTile("Heart Tile", 3);
        PlaceTile("Heart Tile", 4);
        player.TakeDamage(1);
        Jump();
        Assert.Equal(1, GameManager.Singleton.CollectedCoins);
        Assert.Equal("1", Text("Coin Text"));
        Assert.True(coin == null);
        Assert.True(CameraAudio(5).isPlaying);
        Jump();
        Assert.Equal(3, player.CurrentHealth);
        Seconds(0.5f);
        Jump();
        Assert.Equal(3, player.CurrentHealth);
        Assert.Equal(1, GameManager.Singleton.CollectedCoins);
    }

    [Fact]
    public void TheNetTakesACoinForTwice()
    {
        StartGame(weapon: 5);
        PlaceTile("Coin Tile", 2);
        Jump();
        Assert.Equal(2, GameManager.Singleton.CollectedCoins);
    }

    [Fact]
    public void AGemAndAKeyAreCollectedAndShownAndOtherKeysGreyOutWhileOneIsHeld()
    {
        StartGame();
        PlaceTile("Gem Tile", 2);
        PlaceTile("Key Tile", 3);
        var other = PlaceTile("Key Tile", 5).GetComponentInChildren<Key>();
        Jump();
        Assert.True(GameManager.Singleton.CollectedGem);
        Assert.True(Named<UnityEngine.UI.Image>("Gem Image").enabled);
        Jump();
        Assert.True(GameManager.Singleton.CollectedKey);
        Assert.True(Named<UnityEngine.UI.Image>("Key Image").enabled);
        Assert.False(other.Active);
        Assert.Equal(Color.grey, other.GetComponent<SpriteRenderer>().color);
        Assert.False(other.GetComponent<Collider2D>().enabled);
        GameManager.Singleton.CollectedKey = false;
        Assert.True(other.Active);
    }
}
