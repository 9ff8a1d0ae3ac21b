/*
 * Checks the game scene's core loop. Loading lays the opening stone tiles and holds the knight
 * back until two tutorial clicks, after which the spawn effect produces the saved knight and
 * weapon. The other tests jump the player tile by tile and read LevelCreator's private tiles and
 * GetTile through Field and reflection. They also follow damage through TakeDamage into hearts,
 * audio and game over, and check camera shake, lava scrolling, pausing and the health debugger.
 * Tests that need a running player call StartGame and use the player it returns.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Game scene: spawn, level, jump, health, death, camera, pause, tutorial overlay.</summary>
public class GameTests : SceneTest
{
    [Fact]
    public void LoadingTheSceneLaysTheOpeningTilesAndSpawnsTheSelectedKnight()
    {
        // Load alone leaves 12 tiles, the first four of them plain stone at x = 1 to 4, and no
        // player yet, because the spawn waits for the tutorial.
        Load(Scenes.Game);
        var creator = Object.FindObjectOfType<LevelCreator>().transform;
        Assert.Equal(12, creator.childCount);
        for (int i = 0; i < 4; i++)
        {
            Assert.Equal("Stone Tile(Clone)", creator.GetChild(i).name);
            Assert.Equal(i + 1, creator.GetChild(i).position.x, 3);
        }
        Assert.NotNull(GameObject.Find("Spawn Fx(Clone)"));
        Assert.Null(Player);

        // The step between the two tutorial clicks lets the second phase appear before its button
        // is pressed. 0.2 s later the spawn effect's sound is playing. One more second brings the
        // default Knight Blue with a sword at (1, 1, 0), with every heart alive and the camera
        // following.
        Click("Tutorial Continue Button");
        Host.Step();
        Click("Tutorial Continue Button");
        Seconds(0.2f);
        Assert.True(GameObject.Find("Spawn Fx(Clone)").GetComponent<AudioSource>().isPlaying);
        Seconds(1);
        Assert.Equal("Knight Blue(Clone)", Player.name);
        Assert.Equal(new Vector3(1, 1, 0), Player.transform.position);
        Assert.Equal("Sword(Clone)", Player.GetComponentsInChildren<Transform>().Single(t => t.CompareTag("Weapon")).name);
        Assert.All(Named<HUDManager>("HUD").GetComponentsInChildren<HeartUI>(), h => Assert.True(h.Alive));
        Assert.True(Named<CameraFollow>("Main Camera").Following);
        Assert.Null(GameObject.Find("Spawn Fx(Clone)"));
    }

    [Fact]
    public void TheOpeningTilesHoldNoTraps()
    {
        // Ten seeds vary the random level. A tile whose name matches a trap prefab plus Unity's
        // "(Clone)" suffix fails the check.
        for (int seed = 0; seed < 10; seed++)
        {
            Random.InitState(seed);
            Load(Scenes.Game);
            var creator = Object.FindObjectOfType<LevelCreator>();
            var traps = Field<Tile[]>(creator, "levelTiles").Where(t => t.type == TileType.Trap).Select(t => t.tile.name + "(Clone)").ToList();
            Assert.DoesNotContain(creator.transform.Cast<Transform>(), tile => traps.Contains(tile.name));
        }
    }

    [Fact]
    public void ASavedSelectionSpawnsThatKnightAndWeapon()
    {
        // Knight 2 with weapon 1 gives the Knight Green, and its Fireball component and child Wand
        // show that both choices were applied.
        var player = StartGame(knight: 2, weapon: 1);
        Assert.Equal("Knight Green(Clone)", player.name);
        Assert.NotNull(player.GetComponent<Fireball>());
        Assert.NotNull(player.GetComponentInChildren<Wand>());
    }

    [Fact]
    public void JumpCarriesThePlayerOneTileAndCountsTheDistance()
    {
        var player = StartGame();
        var creator = Object.FindObjectOfType<LevelCreator>().transform;
        // One jump moves one tile to x = 2 and sets the distance and its text to 1. The creator
        // lays one new tile, taking it from 12 to 13.
        Jump();
        Assert.Equal(2, player.transform.position.x, 3);
        Assert.Equal(1, GameManager.Singleton.DistanceTravelled);
        Assert.Equal("1", Text("Distance Text"));
        Assert.Equal(13, creator.childCount);

        var movement = player.GetComponent<PlayerMovement>();
        // Six jump events fired directly, without the button, add three tiles in total (13 to 16),
        // so not every jump adds a tile.
        for (int i = 0; i < 6; i++) movement.InvokeJumpEvent();
        Host.Step();
        Assert.Equal(16, creator.childCount);
    }

    [Fact]
    public void JumpIsRefusedInTheAirWhileAttackingUnableToActOrDead()
    {
        var player = StartGame();
        // Ten steps after the first jump the player is still in the air, so the second press is
        // refused and x ends at 2, not 3.
        Click("Jump Button");
        Host.Step(10);
        Click("Jump Button");
        Seconds(1);
        Assert.Equal(2, player.transform.position.x, 3);

        // A jump pressed during a slash is dropped too, as are jumps while CanAct is false or
        // health is 0. The distance stays at 1 throughout.
        Click("Slash Button");
        Click("Jump Button");
        Seconds(1);
        Assert.Equal(2, player.transform.position.x, 3);

        player.CanAct = false;
        Jump();
        Assert.Equal(2, player.transform.position.x, 3);

        player.CanAct = true;
        player.CurrentHealth = 0;
        Jump();
        Assert.Equal(2, player.transform.position.x, 3);
        Assert.Equal(1, GameManager.Singleton.DistanceTravelled);
    }

    [Fact]
    public void TilesArePickedByTheirChancesWithOneGemAtMostAndStayWithinTheHeightBounds()
    {
        StartGame();
        var creator = Object.FindObjectOfType<LevelCreator>();
        // Trap and special chances are set to zero and the gem tile's spawnChance is raised to 2.
        // 300 private GetTile calls still give exactly one gem, showing that a later gem is
        // refused, along with other consumables.
        creator.Set("trapTileSpawnChance", 0f).Set("specialTileSpawnChance", 0f);
        creator.Set("gemTile", new Tile { tile = Field<Tile>(creator, "gemTile").tile, type = TileType.Consumable, spawnChance = 2 });
        var getTile = typeof(LevelCreator).GetMethod("GetTile", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        var picked = Enumerable.Range(0, 300).Select(_ => (Tile)getTile.Invoke(creator, null)).ToList();
        Assert.DoesNotContain(picked, t => t.type == TileType.Trap || t.type == TileType.Special);
        Assert.Single(picked, t => t.tile.name == "Gem Tile");
        Assert.Contains(picked, t => t.type == TileType.Consumable && t.tile.name != "Gem Tile");

        var movement = Player.GetComponent<PlayerMovement>();
        // Each of sixty jump events lays a newest tile whose height has to stay between -1 and 2.
        for (int i = 0; i < 60; i++)
        {
            movement.InvokeJumpEvent();
            var newest = creator.transform.GetChild(creator.transform.childCount - 1);
            Assert.InRange(newest.position.y, -1f, 2f);
        }
    }

    [Fact]
    public void DamageLowersHealthThenInvulnerabilityThenDeathEndsTheGame()
    {
        var player = StartGame();
        bool died = false;
        player.DeathHandler += () => died = true;
        // The first hit drops health from 3 to 2, darkens Heart 2 and plays the camera's eighth
        // child, the hit audio. The second hit, straight after, is absorbed by invulnerability.
        player.TakeDamage(1);
        Assert.Equal(2, player.CurrentHealth);
        Assert.False(Named<HeartUI>("Heart 2").Alive);
        Assert.Equal("Player Hit Audio", Camera.main.transform.GetChild(7).name);
        Assert.True(Camera.main.transform.GetChild(7).GetComponent<AudioSource>().isPlaying);
        player.TakeDamage(1);
        Assert.Equal(2, player.CurrentHealth);

        // After 1.1 s invulnerability is over. Adding 5 caps health at 3, and 3 damage kills.
        // DeathHandler fires at once, the Animator enters Die a step later, and GameOver turns
        // true only after another 0.6 s.
        Seconds(1.1f);
        player.CurrentHealth += 5;
        Assert.Equal(3, player.CurrentHealth);
        player.TakeDamage(3);
        Assert.True(died);
        Host.Step();
        Assert.Equal("Die", player.GetComponent<Animator>().CurrentState);
        Assert.False(GameManager.Singleton.GameOver);
        Seconds(0.6f);
        Assert.True(GameManager.Singleton.GameOver);
    }

    [Fact]
    public void AShieldKnightHitTwiceBeforeAnyInputIsOnlyHurtOnce()
    {
        // With knight 1, two hits landing before any input cost only one heart, and the Animator
        // is not left in Block.
        var player = StartGame(knight: 1);
        player.TakeDamage(1);
        player.TakeDamage(1);
        Host.Step();
        Assert.Equal(2, player.CurrentHealth);
        Assert.NotEqual("Block", player.GetComponent<Animator>().CurrentState);
    }

    [Fact]
    public void CameraFollowsShakesBackAndLavaSurfaceScrolls()
    {
        var player = StartGame();
        var camera = Camera.main.transform;
        var shake = camera.GetComponent<ScreenShake>();
        // Two seconds let the camera settle before its rest position is taken. A 0.3 s shake moves
        // the camera and pauses following, which resumes within 0.4 s.
        Seconds(2);
        var rest = camera.position;
        shake.StartShake(0.3f, new Vector2(0.5f, 0.5f), 10);
        Host.Step(5);
        Assert.NotEqual(rest, camera.position);
        Assert.False(camera.GetComponent<CameraFollow>().Following);
        Seconds(0.4f);
        Assert.True(camera.GetComponent<CameraFollow>().Following);

        var surface = Named("Lava Surface 0").transform;
        float before = surface.position.x, cameraBefore = camera.position.x;
        // The player is moved 30 units ahead. Over 3 s the camera follows by more than 20 units,
        // and the first lava surface piece moves more than 30 units, further than the player did.
        player.transform.position += Vector3.right * 30;
        Seconds(3);
        Assert.True(camera.position.x > cameraBefore + 20);
        Assert.True(surface.position.x > before + 30, "an element beyond trailingRange wraps ahead by offset");
    }

    [Fact]
    public void EffectsHoverDestroyThemselvesPlayTheirSoundAndHeartsFlash()
    {
        var player = StartGame();
        var door = PlaceTile("Locked Door Tile", 3);
        var coin = PlaceTile("Coin Tile", 2).GetComponentInChildren<Pickup>();
        Host.Step();
        // The locked door's Hover arrow has to swing more than 0.15 units in local y over 60
        // steps.
        var arrow = door.GetComponentInChildren<Hover>().transform;
        float low = 10, high = -10;
        for (int i = 0; i < 60; i++)
        {
            Host.Step();
            low = System.Math.Min(low, arrow.localPosition.y);
            high = System.Math.Max(high, arrow.localPosition.y);
        }
        Assert.True(high - low > 0.15f);

        // The coin's use effect and the fireball's explosion effect are created directly. Within
        // two steps the explosion has stopped camera following. Within 0.4 s both effects have
        // destroyed themselves, which the == null check detects through Unity's destroyed-object
        // equality, and the camera's sixth and seventh children are playing audio.
        var coinFx = Object.Instantiate(Field<GameObject>(coin, "useFx"), Vector3.zero, Quaternion.identity);
        var cannon = PlaceTile("Cannon Tile", 4).GetComponent<Fireball>();
        var explodeFx = Field<GameObject>(Field<FireballProjectile>(cannon, "fireballProjectile"), "explodeFx");
        var explosion = Object.Instantiate(explodeFx, Vector3.zero, Quaternion.identity);
        Host.Step(2);
        Assert.False(Camera.main.GetComponent<CameraFollow>().Following);
        Seconds(0.4f);
        Assert.True(coinFx == null && explosion == null);
        Assert.True(Camera.main.transform.GetChild(5).GetComponent<AudioSource>().isPlaying);
        Assert.True(Camera.main.transform.GetChild(6).GetComponent<AudioSource>().isPlaying);

        player.TakeDamage(1);
        bool aliveFlashed = false, lostFlashed = false;
        // Over 190 steps after a hit, the remaining Heart 0 has to enter Flash at some point. The
        // lost Heart 2 never flashes and keeps Alive false.
        for (int i = 0; i < 190; i++)
        {
            Host.Step();
            aliveFlashed |= Named<Animator>("Heart 0").CurrentState == "Flash";
            lostFlashed |= Named<Animator>("Heart 2").CurrentState == "Flash";
        }
        Assert.True(aliveFlashed);
        Assert.False(lostFlashed);
        Assert.False(Named<Animator>("Heart 2").GetBool("Alive"));
    }

    [Fact]
    public void PauseStopsTimeAndTheAppGoingToTheBackgroundPausesToo()
    {
        var player = StartGame();
        // The hit starts invulnerability so the test can show that pausing freezes it. At
        // timeScale 0 the Jump press leaves the player at x = 1 for two seconds. After resuming,
        // the player reaches x = 2 and invulnerability ends within 1.5 s.
        player.TakeDamage(1);
        Click("Pause Button");
        Assert.Equal(0, Time.timeScale);
        Click("Jump Button");
        Seconds(2);
        Assert.Equal(1, player.transform.position.x, 3);
        Assert.True(player.Invulnerable);
        Click("Resume Button");
        Seconds(1.5f);
        Assert.Equal(2, player.transform.position.x, 3);
        Assert.False(player.Invulnerable);

        // Sending the app to the background pauses just like the button and opens the Pause Menu.
        // Returning restores timeScale 1 and hides the menu.
        Host.ApplicationPause(true);
        Assert.Equal(0, Time.timeScale);
        Assert.True(Named("Pause Menu").activeSelf);
        Host.ApplicationPause(false);
        Assert.Equal(1, Time.timeScale);
        Assert.False(Named("Pause Menu").activeSelf);
    }

    [Fact]
    public void TheTutorialPausesThenShowsTheKnightsPhaseThenResumes()
    {
        // Character 3 selects the purple knight's page. The scene loads at timeScale 0, phase two
        // shows that knight's icon and text, and the second click restores time and hides the
        // tutorial.
        PlayerPrefs.SetInt("SelectedCharacter", 3);
        Load(Scenes.Game);
        Assert.Equal(0, Time.timeScale);
        Click("Tutorial Continue Button");
        Assert.True(Named("Tutorial Phase Two").activeSelf);
        Assert.Equal("Purple Ability", Named<UnityEngine.UI.Image>("Tutorial Icon").sprite.name);
        Assert.Equal("The Purple Knight", Text("Tutorial Description"));
        Click("Tutorial Continue Button");
        Assert.Equal(1, Time.timeScale);
        Assert.False(Named("Play Tutorial").activeSelf);
    }

    [Fact]
    public void TheHealthDebuggerShowsThePlayersHealthAfterEachSpawn()
    {
        // The debugger text follows health from 3 to 2. After InvokeReviveEvent spawns a new
        // player 1.2 s later, it reads 3 again, now tracking the new player.
        var player = StartGame();
        Assert.Equal("3", Text("Health Debugger"));
        player.TakeDamage(1);
        Host.Step();
        Assert.Equal("2", Text("Health Debugger"));
        GameManager.Singleton.InvokeReviveEvent();
        Seconds(1.2f);
        Assert.NotSame(player, Player);
        Assert.Equal("3", Text("Health Debugger"));
    }
}
