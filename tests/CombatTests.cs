/*
 * Exercises combat in the game scene through SceneTest's helpers. Each test starts a game with a
 * chosen weapon or knight, places enemy, trap or stone tiles at given x positions, then presses
 * on-screen buttons and lets time pass. It then checks health, animator states, recorded combat
 * events, spawned or destroyed objects and the level's state. Tests that loop over cases call
 * StartGame again in every pass, so each case begins from a fresh game. Destroyed objects are
 * checked with == null, because the engine's overloaded equality treats a destroyed Object as
 * equal to null even though the reference itself is not null.
 */
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using Xunit;

/// <summary>Game scene: weapons, abilities and enemies.</summary>
public class CombatTests : SceneTest
{
    /// <summary>
    /// The tile name is the kind plus " Tile", so "Slime" places a "Slime Tile". The result is the
    /// first Enemy among the tile's active descendants, or null if there is none.
    /// </summary>
    private static Enemy EnemyAt(float x, string kind = "Bat") => PlaceTile(kind + " Tile", x).GetComponentInChildren<Enemy>();

    /// <summary>
    /// Subscribes a new list to the current player's CombatEvent, so it records only attacks that
    /// start after the call; every test that uses it calls it after StartGame.
    /// </summary>
    private static List<int> CombatEvents()
    {
        var events = new List<int>();
        Player.GetComponent<PlayerCombat>().CombatEvent += events.Add;
        return events;
    }

    [Fact]
    public void SlashAndStabPlayTheirClipsAndOnlyOneAttackRunsAtATime()
    {
        var player = StartGame();
        var events = CombatEvents();
        // The weapon has its own Animator, separate from the player's, and both are expected to
        // switch to the same attack state.
        var weapon = player.GetComponentInChildren<NormalWeapon>().GetComponent<Animator>();
        Click("Slash Button");
        Assert.Equal("Slash", player.GetComponent<Animator>().CurrentState);
        Assert.Equal("Slash", weapon.CurrentState);
        // This stab comes while the slash is still running, so it must be refused: the list still
        // holds only the slash's event, 0.
        Click("Stab Button");
        Assert.Equal(new[] { 0 }, events);
        // After 0.3 s the slash is over, Attacking is false, and the next stab is accepted and
        // recorded as event 1.
        Seconds(0.3f);
        Assert.False(player.Attacking);
        Click("Stab Button");
        Assert.Equal("Stab", weapon.CurrentState);
        Seconds(0.3f);
        Assert.Equal(new[] { 0, 1 }, events);

        // Neither of these clicks may add an event: the first comes while CanAct is false, the
        // second while health is 0.
        player.CanAct = false;
        Click("Slash Button");
        player.CanAct = true;
        player.CurrentHealth = 0;
        Click("Stab Button");
        Assert.Equal(new[] { 0, 1 }, events);
    }

    [Fact]
    public void AnAttackIsRefusedWhileAnAbilityIsOngoing()
    {
        var player = StartGame(knight: 1);
        var events = CombatEvents();
        // Holding the ability button (pointer down, no click) starts the held ability. The slash,
        // the tap ability and a second press while it runs are all refused, leaving only its
        // event, 2.
        Host.PointerDown(Named("Ability Button"));
        Host.Step(10);
        Assert.True(player.PerformingActive);
        Click("Slash Button");
        Click("Ability Tap Button");
        Host.PointerDown(Named("Ability Button"));
        Assert.Equal(new[] { 2 }, events);
    }

    [Fact]
    public void TheSwordHitsTheFirstEnemyInRangeAndMissesOneBeyond()
    {
        StartGame();
        // The bat at x 2 is within sword reach and the slime at x 3 is not, so only the nearer
        // enemy takes damage.
        var near = EnemyAt(2);
        var far = EnemyAt(3, "Slime");
        Host.Step();
        Click("Slash Button");
        // The hit state may show a few steps after the click, so the test waits for it and does
        // not check at once.
        Assert.True(Until(() => near.GetComponent<Animator>().CurrentState == "Hit", 20));
        Assert.Equal(1, near.CurrentHealth);
        Seconds(0.2f);
        Click("Stab Button");
        Seconds(0.6f);
        // == null rather than Assert.Null: the killed enemy is destroyed but its reference
        // remains, and only the overloaded == counts it as null.
        Assert.True(near == null);
        Assert.Equal(2, far.CurrentHealth);
    }

    [Fact]
    public void TheWandHitsAtRangeAndItsProjectileDamagesTheFirstThingAndExpires()
    {
        StartGame(weapon: 1);
        var enemy = EnemyAt(3);
        Host.Step();
        Click("Slash Button");
        Seconds(0.3f);
        Assert.Equal(1, enemy.CurrentHealth);
        Seconds(0.5f);
        // Removes the first enemy, with a step after it, so the later projectile can only meet the
        // new target at x 4.
        Object.Destroy(enemy.gameObject);
        Host.Step();
        var target = EnemyAt(4, "Shroom");
        Host.Step();
        Click("Stab Button");
        Assert.True(Until(() => Object.FindObjectOfType<WandProjectile>() != null, 20));
        Seconds(0.5f);
        Assert.True(target.CurrentHealth < 1);
        // FindObjectOfType returns a real null here, so Assert.Null fits; the projectile is gone
        // after hitting.
        Assert.Null(Object.FindObjectOfType<WandProjectile>());

        // With stone tiles laid from x 2 to 16 and no enemy left, the projectile must outlast 1.5
        // s and still be gone a second later, so it ends on its own rather than at once.
        for (int x = 2; x <= 16; x++) PlaceTile("Stone Tile", x, 0);
        Seconds(1);
        Click("Stab Button");
        Seconds(1.5f);
        Assert.NotNull(Object.FindObjectOfType<WandProjectile>());
        Seconds(1);
        Assert.Null(Object.FindObjectOfType<WandProjectile>());
    }

    [Fact]
    public void TheFanHitsByRayAndItsSlashProjectileHitsOrBurstsAfterItsDistance()
    {
        StartGame(weapon: 4);
        var enemy = EnemyAt(3);
        Host.Step();
        Click("Slash Button");
        Seconds(0.3f);
        Assert.Equal(1, enemy.CurrentHealth);
        Click("Stab Button");
        Seconds(0.3f);
        Assert.True(enemy.CurrentHealth < 1);
        // The burst is found by its copy name, the prefab name with "(Clone)".
        Assert.NotNull(GameObject.Find("Slash Burst(Clone)"));

        // With the enemy dead, the slash projectile flies on and must be gone within 0.6 s of
        // appearing, bursting after its distance.
        Seconds(1);
        Click("Stab Button");
        Assert.True(Until(() => Object.FindObjectOfType<Projectile>() != null, 20));
        Seconds(0.6f);
        Assert.Null(Object.FindObjectOfType<Projectile>());
    }

    [Fact]
    public void TheStabThrowsTheBoomerangOutAndBackHittingEnemiesInItsPath()
    {
        var player = StartGame(weapon: 3);
        var beside = EnemyAt(2);
        var beyond = EnemyAt(3);
        // Two steps let the level settle; the bat beside the player must still have its full 2
        // health before the throw.
        Host.Step(2);
        Assert.Equal(2, beside.CurrentHealth);
        var weapon = player.GetComponentInChildren<NormalWeapon>().transform;
        // Enumerating a Transform walks over a copy of its children, which is why
        // Cast<Transform>() can find the blade by name.
        var blade = weapon.Cast<Transform>().Single(t => t.name == "Boomerang Blade").gameObject;
        Assert.False(blade.activeSelf);

        Click("Stab Button");
        Host.Step(3);
        Assert.True(blade.activeSelf);
        // While the blade is out, the weapon's own sprite is hidden. When the blade returns, it is
        // inactive again, back at local (0.5, 0, 0), and the sprite shows again.
        Assert.False(weapon.GetComponent<SpriteRenderer>().enabled);
        Seconds(0.3f);
        // The enemy at x 3 lies in the blade's path and takes one hit, leaving 1.
        Assert.Equal(1, beyond.CurrentHealth);
        Assert.False(blade.activeSelf);
        Assert.Equal(new Vector3(0.5f, 0, 0), blade.transform.localPosition);
        Assert.True(weapon.GetComponent<SpriteRenderer>().enabled);
    }

    [Fact]
    public void DashSwitchesOffTheTrapUnderItKillsTheEnemyAheadAndCountsTheTiles()
    {
        var player = StartGame();
        // The spike at x 1 lies under the dash and the bat at x 3 ahead of it. The dash must
        // switch the spike off, kill the bat and end with the player at x 3.
        var spike = PlaceTile("Spike Tile", 1).GetComponent<SpikeTile>();
        var enemy = EnemyAt(3);
        var creator = Object.FindObjectOfType<LevelCreator>().transform;
        Host.Step();
        // The child count is read before the dash, so the later check expects exactly two more
        // tiles after two tiles travelled.
        int tiles = creator.childCount;
        Click("Ability Tap Button");
        Seconds(1);
        Assert.False(spike.Active);
        Assert.True(enemy == null);
        // xUnit's precision argument rounds both values to 3 decimals, so 2.9996 would pass and
        // 2.99 would not.
        Assert.Equal(3, player.transform.position.x, 3);
        Assert.Equal(2, GameManager.Singleton.DistanceTravelled);
        Assert.Equal(tiles + 2, creator.childCount);
        Assert.False(player.PerformingActive);
        // The dash must give the body back to physics: PerformingActive is false and isKinematic
        // is false again.
        Assert.False(player.GetComponent<Rigidbody2D>().isKinematic);
    }

    [Fact]
    public void TheShieldHeldMakesThePlayerInvulnerableAndBlocks()
    {
        var player = StartGame(knight: 1);
        // A click is a press and release, and does not start the shield; only a held press does.
        Click("Ability Button");
        Host.Step(10);
        Assert.False(player.PerformingActive);
        Host.PointerDown(Named("Ability Button"));
        Host.Step(10);
        Assert.True(player.Invulnerable);
        // Damage while the shield is held leaves health at 3, switches to Block and plays exactly
        // one sound on the camera's eighth child.
        player.TakeDamage(1);
        Host.Step();
        Assert.Equal(3, player.CurrentHealth);
        Assert.Equal("Block", player.GetComponent<Animator>().CurrentState);
        Assert.Single(Camera.main.transform.GetChild(7).GetComponent<AudioSource>().OneShots);
        Host.PointerUp(Named("Ability Button"));
        Seconds(0.3f);
        Assert.False(player.Invulnerable);
        // After release, the weapon is back and the same damage now lands, dropping health from 3
        // to 2.
        Assert.True(player.GetComponentInChildren<NormalWeapon>() != null);
        player.TakeDamage(1);
        Assert.Equal(2, player.CurrentHealth);
    }

    [Fact]
    public void TheFireballDamagesAnEnemyItHitsOrBouncesOnceOnATileAndExplodes()
    {
        StartGame(knight: 2);
        var enemy = EnemyAt(3);
        Host.Step();
        Click("Ability Tap Button");
        Seconds(1);
        Assert.True(enemy.CurrentHealth < 1);
        Assert.Null(Object.FindObjectOfType<FireballProjectile>());

        for (int x = 2; x <= 7; x++) PlaceTile("Stone Tile", x, 0);
        Seconds(1);
        Click("Ability Tap Button");
        FireballProjectile fireball = null;
        bool bounced = false;
        // The fireball can bounce and explode within these 120 steps. Each found instance is kept
        // with ??, because FindObjectOfType gives null once it is gone.
        for (int i = 0; i < 120; i++)
        {
            Host.Step();
            fireball = Object.FindObjectOfType<FireballProjectile>() ?? fireball;
            // The overloaded != skips the read once the fireball is destroyed, and |= keeps a
            // bounce seen earlier.
            if (fireball != null) bounced |= Field<bool>(fireball, "bounced");
        }
        Assert.True(bounced);
        // The reference is still held, but == null is true for the destroyed fireball.
        Assert.True(fireball == null);
        Assert.True(Camera.main.transform.GetChild(6).GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void PlatePlatesTheFlatRunAheadSurgesAlongItAndKillsEnemiesAbove()
    {
        // Eight plates share the surge, so each takes a few frames only.
        foreach (int run in new[] { 4, 8 })
        {
            var player = StartGame(knight: 3);
            // For run 4 the loop places nothing; for run 8 it places x 5 to 8. The raised tile at
            // run + 1 ends the flat run, so the plated count and the player's final x must both
            // equal run.
            for (int x = 5; x <= run; x++) PlaceTile("Stone Tile", x, 0);
            PlaceTile("Stone Tile", run + 1, 1);
            var enemy = EnemyAt(3);
            Host.Step();
            Click("Ability Tap Button");
            Seconds(0.8f);
            Assert.Equal(run, Object.FindObjectOfType<LevelCreator>().GetComponentsInChildren<PlatedTile>().Length);
            Seconds(2);
            Assert.True(enemy == null);
            Assert.Equal(run, player.transform.position.x, 3);
            Assert.False(player.PerformingActive);
            Assert.False(player.Invulnerable);
            Assert.True(player.GetComponentInChildren<NormalWeapon>() != null);
        }
    }

    [Fact]
    public void PlateOnARunOfOneTileOrAboveAPitIsCancelledAndTheWeaponComesBack()
    {
        foreach (bool pit in new[] { false, true })
        {
            var player = StartGame(knight: 3);
            // The raised tile at x 2 leaves a flat run of one tile; in the pit case the tile at x
            // 1 is also removed, leaving the player above nothing.
            PlaceTile("Stone Tile", 2, 1);
            if (pit) Object.Destroy(TileAt(1));
            Host.Step();
            Click("Ability Tap Button");
            Assert.True(Until(() => player.GetComponent<Animator>().CurrentState == "Cancelled", 30));
            Seconds(0.3f);
            // A cancelled plate leaves the player where it stood, at x 1, with its weapon back.
            Assert.Equal(1, player.transform.position.x, 3);
            Assert.False(player.PerformingActive);
            Assert.True(player.GetComponentInChildren<NormalWeapon>() != null);
        }
    }

    [Fact]
    public void SlimeSwitchesOffTheNextTrapForAWhile()
    {
        StartGame(knight: 4);
        var spike = PlaceTile("Spike Tile", 2).GetComponent<SpikeTile>();
        Host.Step();
        Click("Ability Tap Button");
        Seconds(0.5f);
        Assert.False(spike.Active);
        Assert.NotNull(GameObject.Find("Slime Fx(Clone)"));
        Seconds(3);
        Assert.True(spike.Active);
        Assert.Null(GameObject.Find("Slime Fx(Clone)"));
    }

    [Fact]
    public void ASlimedTrapResumesItsCycleWhenSwitchedBackOn()
    {
        // Each case gives a trap tile, the animator state that marks one of its actions, and its
        // interval in seconds.
        foreach (var (tile, state, interval) in new[] { ("Spike Tile", "Extend", 2f), ("Cannon Tile", "Explode", 3f), ("Smash Tile", "Smash", 3f) })
        {
            StartGame(knight: 4);
            var trap = PlaceTile(tile, 2).GetComponent<ITrap>();
            var anim = ((Component)trap).GetComponent<Animator>();
            Host.Step();
            Click("Ability Tap Button");
            // Waits first for the slime to switch the trap off, then for it to come back on,
            // before counting.
            Assert.True(Until(() => !trap.Active, 30));
            Assert.True(Until(() => trap.Active, 240));
            int entries = 0;
            // The bound counts steps at 60 per second. For the spike, (2·2 + 0.5)·60 = 270 steps;
            // for the others, (2·3 + 0.5)·60 = 390. In that window the trap must enter its state
            // exactly twice.
            for (int frame = 0; frame < (2 * interval + 0.5f) * 60; frame++)
            {
                string before = anim.CurrentState;
                Host.Step();
                // Counts entries into the state, not steps spent in it, by comparing the state
                // before and after each step.
                if (anim.CurrentState == state && before != state) entries++;
            }
            Assert.Equal(2, entries);
        }
    }

    [Fact]
    public void WealthDrawsTheCoinsInRangeEachThenWorthTwo()
    {
        StartGame(knight: 5);
        PlaceTile("Coin Tile", 2);
        PlaceTile("Coin Tile", 3);
        Host.Step();
        var coin = TileAt(3).GetComponentInChildren<Pickup>().transform;
        Click("Ability Tap Button");
        Assert.True(Until(() => Player.GetComponentInChildren<ParticleSystem>().isPlaying, 30));
        Seconds(0.15f);
        // Precision 0 rounds the distance to whole units: 0.15 s after the ability starts, the
        // coin at x 3 must be about 2 units from the player.
        Assert.Equal(2, (coin.position - Player.transform.position).magnitude, 0);
        Seconds(1);
        // Two coins drawn in, each worth two, give 4.
        Assert.Equal(4, GameManager.Singleton.CollectedCoins);
    }

    [Fact]
    public void AnEnemyAttacksThePlayerInRangeAndHurtsOnTouch()
    {
        var player = StartGame();
        EnemyAt(2);
        Host.Step();
        // The bat at x 2 does not hurt the player in the first 0.9 s, hits once by 1.4 s, and
        // again by 3.4 s.
        Seconds(0.9f);
        Assert.Equal(3, player.CurrentHealth);
        Seconds(0.5f);
        Assert.Equal(2, player.CurrentHealth);
        Seconds(2);
        Assert.Equal(1, player.CurrentHealth);

        Seconds(1.1f);
        // Moving the player onto the enemy at (2, 1) takes the last point of health by touch
        // within two steps.
        player.transform.position = new Vector3(2, 1, 0);
        Host.Step(2);
        Assert.Equal(0, player.CurrentHealth);
    }

    [Fact]
    public void AnEnemyKilledJustBeforeItsSwingDiesAndHurtsNoMore()
    {
        var player = StartGame();
        var bat = EnemyAt(2);
        Host.Step();
        Seconds(0.5f);
        Click("Slash Button");
        Seconds(0.3f);
        Click("Stab Button");
        // The stab kills the bat before its swing lands: its health is 0, it is destroyed 3 s
        // later, and the player keeps all 3 health.
        Host.Step(10);
        Assert.Equal(0, bat.CurrentHealth);
        Seconds(3);
        Assert.True(bat == null);
        Assert.Equal(3, player.CurrentHealth);
    }

    [Fact]
    public void AKilledEnemyDiesCountsItsAchievementAndASpawnOnItsTileKillsIt()
    {
        Social.localUser.Authenticate(null);
        var player = StartGame();
        var bat = EnemyAt(2);
        Host.Step();
        // Damage of 2 kills the bat: its collider is disabled at once, it plays Die, its
        // achievement counts one step, and it is removed within 0.6 s.
        bat.TakeDamage(2);
        Host.Step();
        Assert.False(bat.GetComponent<Collider2D>().enabled);
        Assert.Equal("Die", bat.GetComponent<Animator>().CurrentState);
        Assert.Equal(1, PlayGamesPlatform.Instance.GetAchievement("ACHIEVEMENT_ID_BAT").CurrentSteps);
        Seconds(0.6f);
        Assert.True(bat == null);

        // A slime placed at x 1 must die when the revive event is raised, and counts one step
        // toward its own achievement.
        var slime = EnemyAt(1, "Slime");
        Host.Step();
        GameManager.Singleton.InvokeReviveEvent();
        Seconds(0.6f);
        Assert.True(slime == null);
        Assert.Equal(1, PlayGamesPlatform.Instance.GetAchievement("ACHIEVEMENT_ID_SLIME").CurrentSteps);
    }
}
