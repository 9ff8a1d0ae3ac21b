using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>The game scene (build index 1), built as the editor's scene would hold it.</summary>
public static class GameScene
{
    public static readonly string[] Knights = { "Blue", "Red", "Green", "Purple", "Brass", "Silver" };
    public static readonly string[] Weapons = { "Sword", "Wand", "Spear", "Boomerang", "Halberd", "Net" };

    public static void Create()
    {
        Named.Clear();
        var tileMask = Mask(TileLayer);
        var playerMask = Mask(PlayerLayer);
        var enemyMask = Mask(EnemyLayer);

        // Camera with the audio sources that the scripts read by index.
        var camera = Obj("Main Camera", null, 0, 1, tag: "MainCamera");
        camera.transform.position = new Vector3(0, 1, -10);
        camera.AddComponent<Camera>();
        camera.Add<CameraFollow>(("slerpSpeed", 5f), ("offset", new Vector2(2, -10)));
        camera.AddComponent<ScreenShake>();
        string[] sounds = { "Jump Audio", "Enemy Hit Audio", "Enemy Die Audio", "Falling Tile Audio", "Spring Audio",
            "Coin Audio", "Explosion Audio", "Player Hit Audio", "Player Die Audio" };
        foreach (var s in sounds) Audio(Obj(s, camera), s);

        // Effects.
        var coinFx = EffectPrefab("Coin Fx", false, 5);
        var explodeFx = EffectPrefab("Explode Fx", true, 6);
        var puffFx = EffectPrefab("Puff Fx", false, -1);
        var slimeFx = Prefab("Slime Fx");
        slimeFx.Sprite(Art("Slime Fx"));

        // The world: level tiles are built by LevelCreator from these prefabs.
        var coinRoom = Obj("Coin Room");
        var background = Obj("Background", null, 0, 2);
        background.Sprite(Art("Background"));
        var levelCreatorObject = Obj("Level Creator");
        var levelManagerObject = Obj("Level Manager", null, 1, 0);

        var basic = TilePrefab("Stone Tile");
        var mossy = TilePrefab("Mossy Tile");
        var coinTile = TilePrefab("Coin Tile");
        PickupPrefab("Coin", coinTile, 1, 0, coinFx, "Coin");
        var heartTile = TilePrefab("Heart Tile");
        PickupPrefab("Heart", heartTile, 0, 1, coinFx, null);
        var gemTile = TilePrefab("Gem Tile");
        var gem = PickupObject("Gem", gemTile, null);
        gem.AddComponent<Gem>().Set("hoverTime", 0.5f).Set("hoverMaxHeight", 0.2f).Set("useFx", coinFx);
        var keyTile = TilePrefab("Key Tile");
        var key = PickupObject("Key", keyTile, null);
        key.Sprite(Art("Key"));
        key.AddComponent<Key>().Set("hoverTime", 0.5f).Set("hoverMaxHeight", 0.2f).Set("useFx", coinFx).Set("disabledColor", Color.grey);

        var spikeTile = TilePrefab("Spike Tile");
        spikeTile.Anim().AddState("Extend", 0.6f).On(0f, "PlayAudio").On(0.2f, "DealSpikeDamage").On(0.6f, "PlayAudio");
        spikeTile.GetComponent<Animator>().AddState("Reset", 0.1f);
        Audio(Obj("Spike Audio", spikeTile), "Spikes");
        spikeTile.Add<SpikeTile>(("damage", 1), ("affectedLayers", playerMask), ("spikeInterval", 2f));

        var fireballPrefab = FireballPrefab("Cannon Fireball", false, explodeFx);
        var cannonTile = TilePrefab("Cannon Tile");
        cannonTile.Anim().AddState("Explode", 0.3f).On(0.2f, "TriggerTrap");
        cannonTile.GetComponent<Animator>().AddState("Reset", 0.1f);
        Audio(cannonTile, "Cannon");
        var muzzle = Obj("Muzzle", cannonTile, -0.5f, 1.2f);
        cannonTile.Add<Cannon>(("explosionDamage", 1), ("affectedLayers", playerMask), ("explosionInterval", 3f));
        cannonTile.Add<Fireball>(("fireballDamage", 1), ("fireballProjectile", fireballPrefab), ("spawnPosition", muzzle.transform),
            ("launchDistance", -3f), ("launchHeight", 1f), ("launchDuration", 1f), ("launchCurve", Curve(0, 0, 0.5f, 1, 1, -2)),
            ("bounceDistance", 0f), ("bounceHeight", 0f), ("bounceDuration", 0f), ("bounceCurve", Curve(0, 0, 1, 0)));

        var smashTile = TilePrefab("Smash Tile");
        smashTile.Anim().AddState("Smash", 1f).On(0f, "PlayWarning").On(0.5f, "StopWarning").On(0.5f, "EnableSmasher")
            .On(0.5f, "PlaySmash").On(0.5f, "Shake").On(0.7f, "DisableSmasher");
        smashTile.GetComponent<Animator>().AddState("Reset", 0.1f);
        Audio(Obj("Smash Audio", smashTile), "Smash Warning");
        var smasher = Obj("Smasher", smashTile, 0, 1);
        var smasherBox = smasher.Box(0.9f, 1f, true);
        smasherBox.enabled = false;
        smasher.AddComponent<DamageTrigger>();
        smashTile.Add<SmashTile>(("smashInterval", 3f), ("damage", 1), ("smasher", smasherBox),
            ("shakeInfo", new ShakeInfo { duration = 0.2f, speed = 10, magnitudes = new Vector2(0.1f, 0.1f) }),
            ("warn", Clip("Warn")), ("smash", Clip("Smash")));

        var hydroTile = TilePrefab("Hydro Tile");
        // The water is a trigger that the clips raise at the burst and lower as it retracts.
        hydroTile.Box(0.4f, 3f, true, 0, 2f).enabled = false;
        void Water(GameObject go, bool up) => go.GetComponents<BoxCollider2D>()[1].enabled = up;
        var hydroAnim = hydroTile.Anim();
        hydroAnim.AddState("Warn", 0.5f).On(0.5f, "StartBurst").Does(0.5f, go => Water(go, true)).Then("Burst");
        hydroAnim.AddState("Burst", 1f, hold: true);
        hydroAnim.AddState("Retract", 0.3f).Does(0f, go => Water(go, false)).On(0.3f, "EndBurst");
        hydroAnim.AddState("Reset", 0.1f).Does(0f, go => Water(go, false)).On(0f, "EndBurst");
        Audio(Obj("Hydro Audio", hydroTile), "Water");
        var height = Obj("Height", hydroTile, 0, 3);
        hydroTile.Add<HydroPillar>(("burstInterval", 2f), ("burstDuration", 1.5f), ("heightOffset", 3f), ("lerpSpeed", 4f),
            ("heightCurve", Curve(0, 0, 1, 1)), ("heightTransform", height.transform));

        var fallingTile = TilePrefab("Falling Tile");
        var fallingBody = fallingTile.AddComponent<Rigidbody2D>();
        fallingBody.constraints = RigidbodyConstraints2D.FreezeAll;
        fallingTile.Add<FallingTile>(("supportDuration", 1f), ("waveFrequency", 40f), ("horizMagnitude", 0.05f), ("vertMagnitude", 0.02f),
            ("horizShakeCurve", Curve(0, 0, 1, 1)), ("vertShakeCurve", Curve(0, 0, 1, 1)), ("audioIndex", 3));

        var springTile = TilePrefab("Spring Tile");
        springTile.Box(0.9f, 0.3f, true, 0, 0.6f);
        var launchSprite = Art("Spring Launched");
        springTile.Anim().AddState("Launch", 0.4f).Shows(0.2f, launchSprite);
        springTile.Add<SpringTile>(("launchSprite", launchSprite), ("launchCurve", Curve(0, 0, 0.5f, 1, 1, 0)), ("launchDuration", 0.8f),
            ("launchHeight", 3f), ("launchDistanceRange", new Vector2Int(2, 3)), ("actDelay", 0.5f), ("tileLayers", tileMask), ("audioIndex", 4));

        var batTile = EnemyTile("Bat", Enemy.EnemyType.Bat, playerMask);
        var slimeTile = EnemyTile("Slime", Enemy.EnemyType.Slime, playerMask);
        var shroomTile = EnemyTile("Shroom", Enemy.EnemyType.Shroom, playerMask);
        var lockedDoorTile = DoorPrefab("Locked Door Tile", true);
        var hint = Obj("Key Hint", lockedDoorTile.transform.GetChild(0).gameObject, 0, 1.2f);
        hint.Anim();
        hint.Add<KeyTrigger>(("range", 2f));
        var unlockedDoor = DoorPrefab("Unlocked Door Tile", false);

        levelCreatorObject.Add<LevelCreator>(
            ("levelTiles", new[]
            {
                new Tile { tile = basic, type = TileType.Normal, spawnChance = 3 },
                new Tile { tile = mossy, type = TileType.Normal, spawnChance = 1 },
                new Tile { tile = spikeTile, type = TileType.Trap, spawnChance = 1 },
                new Tile { tile = cannonTile, type = TileType.Trap, spawnChance = 1 },
                new Tile { tile = smashTile, type = TileType.Trap, spawnChance = 1 },
                new Tile { tile = hydroTile, type = TileType.Trap, spawnChance = 1 },
                new Tile { tile = fallingTile, type = TileType.Trap, spawnChance = 1 },
                new Tile { tile = springTile, type = TileType.Trap, spawnChance = 1 },
                new Tile { tile = coinTile, type = TileType.Consumable, spawnChance = 3 },
                new Tile { tile = heartTile, type = TileType.Consumable, spawnChance = 1 },
                new Tile { tile = batTile, type = TileType.Special, spawnChance = 1 },
                new Tile { tile = slimeTile, type = TileType.Special, spawnChance = 1 },
                new Tile { tile = shroomTile, type = TileType.Special, spawnChance = 1 },
                new Tile { tile = keyTile, type = TileType.Special, spawnChance = 1 },
                new Tile { tile = lockedDoorTile, type = TileType.Special, spawnChance = 1 },
            }),
            ("basicTileSpawnChance", 0.55f), ("trapTileSpawnChance", 0.2f), ("consumableTileSpawnChance", 0.15f), ("specialTileSpawnChance", 0.1f),
            ("tileSpacing", 1f), ("trailingTiles", 4), ("heightDurationBounds", new Vector2Int(3, 6)), ("coinRoomLength", new Vector2Int(5, 8)),
            ("tileBufferLength", 12), ("maxYBounds", new Vector2(-1, 2)), ("verticalTiling", 1f), ("coinRoomTransform", coinRoom.transform),
            ("unlockedDoor", unlockedDoor), ("gemTile", new Tile { tile = gemTile, type = TileType.Consumable, spawnChance = 0.05f }));

        // Lava and the scrolling lava surface.
        var lavaObject = Obj("Lava", null, 0, -4, LavaLayer);
        lavaObject.Box(2000, 10, true, 0, -5);
        var lava = lavaObject.Add<Lava>(("climbSpeed", 0.02f), ("heightRange", new Vector2(-4, 2)), ("reduceAmount", 0.5f), ("reduceSpeed", 0.5f));
        var scroller = Obj("Lava Scroller", null, 0, -3);
        var surfaces = Enumerable.Range(0, 3).Select(i => Obj("Lava Surface " + i, scroller, i * 10 - 10, 0).transform).ToArray();
        scroller.Add<LavaScroller>(("parallaxGroups", new[] { new ParallaxGroup { elements = surfaces, speed = 0.5f, offset = 30, trailingRange = 15 } }));
        Obj("Coin Room Executor").AddComponent<CoinRoomExecutor>();

        // Knights and weapons.
        var spawnFx = Prefab("Spawn Fx");
        spawnFx.AddComponent<Animator>().AddState("Spawn", 1f, hold: true).On(0.1f, "PlaySfx").On(0.5f, "TriggerSpawn").On(1f, "TriggerDestruction");
        Audio(spawnFx, "Spawn");
        spawnFx.AddComponent<PlayerSpawnFx>();
        var playerFireball = FireballPrefab("Player Fireball", true, explodeFx);
        var players = Knights.Select((k, i) => PlayerPrefab(k, i, tileMask, enemyMask, playerFireball, puffFx, slimeFx)).ToArray();
        var weapons = Weapons.Select((w, i) => WeaponPrefab(w, i, enemyMask)).ToArray();
        var levelManager = levelManagerObject.Add<LevelManager>(("playerPrefabs", players), ("weaponPrefabs", weapons), ("spawnFx", spawnFx),
            ("tileLayers", tileMask), ("shakeDuration", 0.2f), ("shakeMagnitude", new Vector2(0.1f, 0.1f)), ("shakeSpeed", 10f),
            ("worldSpecificObjects", new[] { levelCreatorObject, background }));
        levelManager.coinWorldTransitionDuration = 1f;
        levelManager.enemyLayerMask = enemyMask;
        levelManager.lavas.Add(lava);

        BuildHud();
    }

    private static void BuildHud()
    {
        var canvas = Obj("Canvas", null, 0, 0, 5);
        var hud = Obj("HUD", canvas);
        var hearts = Enumerable.Range(0, 3).Select(i =>
        {
            var heart = Obj("Heart " + i, hud);
            heart.AddComponent<Image>().sprite = Art("Heart");
            var anim = heart.Anim();
            anim.AddState("Flash", 0.2f);
            return heart.Add<HeartUI>(("flashDelay", 3f), ("alive", true));
        }).ToArray();
        var coinText = Text("Coin Text", hud);
        var distanceText = Text("Distance Text", hud);
        var gemImage = Image("Gem Image", hud);
        gemImage.enabled = false;
        var keyImage = Image("Key Image", hud);
        keyImage.enabled = false;
        var fade = Image("Fade Screen", hud, active: false);
        fade.color = Color.clear;
        var pauseMenu = Obj("Pause Menu", canvas, active: false);
        HUDManager hudManager = null;
        var pause = Button("Pause Button", hud, () => hudManager.Pause(), () => pauseMenu.SetActive(true));
        var resume = Button("Resume Button", pauseMenu, () => hudManager.Resume(), () => pauseMenu.SetActive(false));
        hudManager = hud.Add<HUDManager>(("heartImages", hearts), ("coinText", coinText), ("gemImage", gemImage), ("keyImage", keyImage),
            ("distanceText", distanceText), ("fadeScreen", fade), ("pauseButton", pause), ("resumeButton", resume));
        Text("Health Debugger", hud).gameObject.AddComponent<PlayerHealthDebugger>();

        // Controls.
        var controls = Obj("Controls", hud).AddComponent<ControlButton>();
        Button("Jump Button", controls.gameObject, controls.Jump);
        Button("Slash Button", controls.gameObject, controls.Slash);
        Button("Stab Button", controls.gameObject, controls.Stab);
        Button("Ability Tap Button", controls.gameObject, controls.Ability);
        var abilityButton = Obj("Ability Button", controls.gameObject);
        abilityButton.AddComponent<Image>();
        abilityButton.Add<AbilityButton>(("iconImage", Image("Ability Icon", abilityButton)));

        // Game over menu.
        var gameOver = Obj("Game Over", canvas);
        GameOverMenu menu = null;
        var panel = Obj("Game Over Menu", gameOver, active: false);
        var score = Text("Score Text", panel);
        var highScore = Text("High Score Text", panel);
        // The Continue Button opens the continue screen; choosing a continue closes it.
        var continueScreen = Obj("Continue Screen", panel, active: false);
        var continueButton = Button("Continue Button", panel, () => continueScreen.SetActive(true));
        var coinContinue = Button("Coin Continue Button", continueScreen, () => menu.CoinContinue(), () => continueScreen.SetActive(false));
        var adContinue = Button("Ad Continue Button", continueScreen, () => menu.ShowAd(), () => continueScreen.SetActive(false));
        Button("Restart Button", panel, () => menu.Restart());
        Button("Menu Button", panel, () => menu.ReturnToMainMenu());
        var loadScreen = Obj("Load Screen", canvas, active: false);
        menu = gameOver.Add<GameOverMenu>(("gameOverMenu", panel), ("continueScreen", continueScreen), ("coinContinueButton", coinContinue),
            ("adContinueButton", adContinue), ("coinCost", 10), ("scoreText", score), ("highScoreText", highScore),
            ("newHighScoreColor", new Color(1, 0.8f, 0)), ("loadScreen", loadScreen), ("continueButton", continueButton), ("pauseButton", pause.gameObject));

        var gemRevive = Obj("Gem Revive", canvas);
        gemRevive.Anim().AddState("Gem Revive", 1f).On(0.8f, "TriggerRevive");
        gemRevive.AddComponent<GemReviveUI>();

        // In-game tutorial.
        var tutorial = Obj("Play Tutorial", canvas);
        PlayTutorial playTutorial = null;
        var phaseOne = Obj("Tutorial Phase One", tutorial);
        var phaseTwo = Obj("Tutorial Phase Two", tutorial, active: false);
        Button("Tutorial Continue Button", tutorial, () => playTutorial.Continue());
        playTutorial = tutorial.Add<PlayTutorial>(("phaseOne", phaseOne), ("phaseTwo", phaseTwo), ("secondPhaseIcon", Image("Tutorial Icon", phaseTwo)),
            ("descriptionText", Text("Tutorial Description", phaseTwo)), ("controlDescriptionText", Text("Tutorial Controls", phaseTwo)),
            ("tutInfos", Knights.Select(k => new PlayTutorial.TutInfo
            {
                description = "The " + k + " Knight", icon = Art(k + " Ability"), controlDescription = "Tap the ability button",
            }).ToArray()));
    }

    private static GameObject EffectPrefab(string name, bool shake, int audioIndex)
    {
        var fx = Prefab(name);
        fx.Sprite(Art(name));
        fx.AddComponent<Animator>().AddState("Play", 0.3f, hold: true).On(0f, "Shake").On(0.3f, "TriggerDestruction");
        fx.Add<DestroyFlag>(("shakeScreen", shake), ("shakeInfo", new ShakeInfo { duration = 0.15f, speed = 10, magnitudes = new Vector2(0.1f, 0.1f) }));
        if (audioIndex >= 0) fx.Add<AudioOnDeath>(("index", audioIndex));
        return fx;
    }

    private static GameObject TilePrefab(string name)
    {
        var tile = Prefab(name, TileLayer, "Tile");
        tile.Sprite(Art(name));
        tile.Box(1, 1);
        return tile;
    }

    private static GameObject PickupObject(string name, GameObject tile, string tag)
    {
        var pickup = Obj(name, tile, 0, 1, PickupLayer, tag);
        pickup.Box(0.5f, 0.5f, true);
        return pickup;
    }

    private static void PickupPrefab(string name, GameObject tile, int coins, int health, GameObject fx, string tag)
    {
        var pickup = PickupObject(name, tile, tag);
        pickup.Sprite(Art(name));
        pickup.Add<Pickup>(("coinValue", coins), ("healthValue", health), ("hoverTime", 0.5f), ("hoverMaxHeight", 0.2f), ("useFx", fx));
    }

    private static GameObject EnemyTile(string name, Enemy.EnemyType type, LayerMask playerMask)
    {
        var tile = TilePrefab(name + " Tile");
        var enemy = Obj(name, tile, 0, 0.9f, EnemyLayer, "Enemy");
        enemy.Sprite(Art(name));
        var anim = enemy.Anim();
        anim.AddState("Die", 0.5f).Final().On(0.5f, "OnDeath");
        anim.AddState("Hit", 0.2f);
        anim.AddState("Attack", 0.4f).On(0.3f, "Attack");
        enemy.Box(0.8f, 0.8f);
        enemy.Add<Enemy>(("enemyType", type), ("maxHealth", 2), ("attackDamage", 1), ("attackRange", 1), ("attackDelay", 1f), ("attackInterval", 2f),
            ("affectedLayers", playerMask), ("shakeDuration", 0.1f), ("shakeMagnitudes", new Vector2(0.05f, 0.05f)), ("shakeSpeed", 10f));
        return tile;
    }

    private static GameObject DoorPrefab(string name, bool locked)
    {
        var tile = TilePrefab(name);
        var door = Obj("Door", tile, 0, 1, DoorLayer);
        door.Sprite(Art("Door"));
        door.Anim().AddState("Open", 0.5f, hold: true).On(0.5f, "EnterDoor");
        door.Box(0.8f, 1f, true);
        var unlock = Obj("Unlock Sprite", door, 0, 0.8f);
        var arrow = Obj("Arrow", unlock);
        arrow.Add<Hover>(("period", 1f), ("yStartPosition", 0.2f), ("amplitude", 0.1f));
        door.Add<Door>(("range", 2f), ("unlockSprite", unlock.Sprite(Art("Unlock"))), ("locked", locked));
        return tile;
    }

    private static FireballProjectile FireballPrefab(string name, bool player, GameObject explodeFx)
    {
        var fireball = Prefab(name, ProjectileLayer);
        fireball.Sprite(Art("Fireball"));
        fireball.AddComponent<Rigidbody2D>().gravityScale = 0;
        fireball.Box(0.3f, 0.3f);
        return fireball.Add<FireballProjectile>(("explodeFx", explodeFx), ("_maximumHealth", 1), ("playerFireball", player));
    }

    private static readonly string[] Abilities = { "Dash", "Shield", "Fireball", "Plate", "Slime", "Wealth" };

    private static GameObject PlayerPrefab(string knight, int index, LayerMask tileMask, LayerMask enemyMask, FireballProjectile fireball, GameObject puffFx, GameObject slimeFx)
    {
        var player = Prefab("Knight " + knight, PlayerLayer, "Player");
        player.Sprite(Art("Knight " + knight));
        var anim = player.Anim();
        anim.AddState("Die", 1f).Final().On(0.5f, "Die");
        anim.AddState("Jump", 0.1f).On(0.02f, "TriggerJump");
        anim.AddState("Slash", 0.25f).On(0.25f, "CompleteAttack");
        anim.AddState("Stab", 0.25f).On(0.25f, "CompleteAttack");
        var body = player.AddComponent<Rigidbody2D>();
        body.gravityScale = 1;
        // Narrow solid feet to stand on, and above them a wider trigger body that enemies, pickups,
        // doors and lava meet; a pickup never meets both in one frame.
        player.Box(0.2f, 0.2f, false, 0, -0.4f);
        player.Box(0.5f, 0.8f, true, 0, 0.1f);
        var mask = Obj("Mask", player);
        mask.AddComponent<SpriteMask>();
        player.Add<PlayerManager>(("maximumHealth", 3), ("invulnerabilityDuration", 1f), ("invulnerabilityFlashDuration", 0.2f),
            ("invulnerabilityFlashCount", 2), ("invulnerabilityFlashColor", new Color(1, 0, 0)), ("takeDamageFlashDuration", 0.1f),
            ("shakeDuration", 0.1f), ("shakeMagnitudes", new Vector2(0.1f, 0.1f)), ("shakeSpeed", 10f), ("blockSound", Clip("Block")),
            ("deathSounds", new[] { Clip("Death 1"), Clip("Death 2") }));
        player.Add<PlayerMovement>(("jumpDistance", 1f), ("jumpMaxHeight", 1.5f), ("jumpDuration", 0.4f), ("jumpCurve", Curve(0, 0, 0.5f, 1, 1, 0)),
            ("jumpSprite", Art("Jump")), ("jumpCastLength", 0.6f), ("tileLayers", tileMask));
        player.AddComponent<PlayerCombat>();

        var icon = Art(Abilities[index] + " Icon");
        // Dash holds its start until it triggers its end; the plate's end waits for its own states.
        var start = anim.AddState("Start Active", 0.1f, hold: index == 0).On(0f, "BeginActive").On(0f, "OnStartActive").On(0.05f, "StartActive");
        if (index == 3) anim.AddState("End Active", 0.1f, hold: true).On(0.05f, "EndActive");
        else anim.AddState("End Active", 0.2f).On(0.05f, "EndActive").On(0.2f, "CompleteActive").On(0.2f, "OnEndActive");
        switch (index)
        {
            case 0:
                player.Add<Dash>(("dashDistance", 2), ("tileLayers", tileMask), ("dashDuration", 0.3f), ("enemyLayers", enemyMask), ("icon", icon));
                break;
            case 1:
                start.Then("Shielding");
                anim.AddState("Shielding", 1f, hold: true);
                anim.AddState("Block", 0.2f).Then("Shielding");
                player.Add<Shield>(("icon", icon));
                break;
            case 2:
                start.Then("End Active");
                var spawn = Obj("Fireball Spawn", player, 0.5f, 0);
                player.Add<Fireball>(("fireballDamage", 2), ("fireballProjectile", fireball), ("spawnPosition", spawn.transform), ("launchDistance", 3f),
                    ("launchHeight", 1f), ("launchDuration", 0.6f), ("launchCurve", Curve(0, 0, 0.5f, 1, 1, -1)), ("bounceDistance", 1f),
                    ("bounceHeight", 0.5f), ("bounceDuration", 0.3f), ("bounceCurve", Curve(0, 0, 0.5f, 1, 1, -1)), ("icon", icon));
                break;
            case 3:
                start.Then("End Active");
                anim.AddState("Fall", 0.1f, hold: true).On(0.05f, "TriggerSurgeMovement");
                anim.AddState("Rise", 0.2f).On(0.1f, "TriggerRise").On(0.2f, "CompleteActive").On(0.2f, "OnEndActive");
                anim.AddState("Cancelled", 0.1f);
                var plate = Prefab("Plate", 0);
                plate.Sprite(Art("Plate"));
                plate.Add<PlatedTile>(("enemyLayers", enemyMask));
                player.Add<Plate>(("plateObject", plate), ("puffFx", puffFx), ("tileLayers", tileMask),
                    ("tileSpawnShakeInfo", new ShakeInfo { duration = 0.05f, speed = 10, magnitudes = new Vector2(0.05f, 0.05f) }),
                    ("puffSpawnDelay", 0.05f), ("plateSurgeSprites", new[] { Art("Surge 0"), Art("Surge 1"), Art("Surge 2") }),
                    ("normalPlateSprite", Art("Plate")), ("tileSpawnInterval", 0.05f), ("fallDelay", 0.1f), ("riseDelay", 0.1f),
                    ("surgeDuration", 0.6f), ("icon", icon));
                break;
            case 4:
                start.Then("End Active");
                player.Add<Slime>(("deactivationDuration", 3f), ("slimeFx", slimeFx), ("tileLayers", tileMask), ("icon", icon));
                break;
            case 5:
                start.Then("End Active");
                Obj("Wealth Particles", player).AddComponent<ParticleSystem>();
                player.Add<Wealth>(("collectionRadius", 4f), ("attractDuration", 0.3f), ("affectedLayers", Mask(PickupLayer)), ("icon", icon));
                break;
        }
        return player;
    }

    private static GameObject WeaponPrefab(string name, int index, LayerMask enemyMask)
    {
        var weapon = Prefab(name, PlayerLayer, "Weapon");
        weapon.transform.localPosition = new Vector3(0.3f, 0, 0);
        var renderer = weapon.Sprite(Art(name));
        var anim = weapon.Anim();
        anim.AddState("Jump", 0.1f);
        anim.AddState("Slash", 0.25f).On(0.1f, "OnAttack");
        var stab = anim.AddState("Stab", 0.25f).On(0.1f, "OnAltAttack");
        Obj(name + " Mask", weapon).AddComponent<SpriteMask>();
        switch (name)
        {
            case "Wand":
                stab.On(0.15f, "Launch");
                var projectile = Prefab("Wand Projectile", ProjectileLayer);
                projectile.Sprite(Art("Wand Projectile"));
                projectile.AddComponent<Rigidbody2D>().gravityScale = 0;
                projectile.Box(0.3f, 0.3f);
                var glow = Obj("Glow", projectile);
                projectile.Add<WandProjectile>(("hitFx", null), ("mask", glow), ("maskDuration", 0.2f), ("maxDuration", 2f), ("flySpeed", 8f));
                var tip = Obj("Wand Tip", weapon, 0.5f, 0);
                weapon.Add<Wand>(("damage", 1), ("projectileDamage", 2), ("range", 2), ("affectedLayers", enemyMask),
                    ("projectile", projectile.GetComponent<WandProjectile>()), ("spawnPosition", tip.transform));
                break;
            case "Halberd":
                var slashProjectile = Prefab("Slash Projectile", ProjectileLayer);
                slashProjectile.AddComponent<Rigidbody2D>().gravityScale = 0;
                slashProjectile.Box(0.4f, 0.6f, true);
                var burst = EffectPrefab("Slash Burst", false, -1);
                var fan = slashProjectile.Add<Projectile>(("speed", 8f), ("damage", 1), ("affectedLayers", Mask(EnemyLayer, TileLayer)),
                    ("collisionFx", burst), ("maxDistance", 4f));
                weapon.Add<Fan>(("damage", 1), ("range", 2), ("affectedLayers", enemyMask), ("slashProjectile", fan), ("slashPosition", new Vector2(0.5f, 0)));
                break;
            case "Boomerang":
                weapon.Add<NormalWeapon>(("damage", 1), ("range", 1), ("affectedLayers", enemyMask));
                var boomerang = Obj("Boomerang Blade", weapon, 0.5f, 0, WeaponLayer, active: false);
                boomerang.Sprite(Art("Boomerang Blade"));
                boomerang.Box(0.5f, 0.5f, true);
                boomerang.Add<Boomerang>(("damage", 1), ("parentRenderer", renderer), ("defaultSprite", Art("Boomerang Blade")),
                    ("startPos", new Vector3(0.5f, 0, 0)));
                // The Stab clip throws the blade two tiles out and back, the held boomerang hidden meanwhile.
                GameObject Blade(GameObject w) => w.transform.GetChild(1).gameObject;
                stab.Does(0f, w => { Blade(w).SetActive(true); w.GetComponent<SpriteRenderer>().enabled = false; });
                foreach (var (time, x) in new[] { (0.05f, 1.1f), (0.1f, 1.7f), (0.125f, 2.2f), (0.15f, 1.7f), (0.2f, 1.1f) })
                    stab.Does(time, w => Blade(w).transform.localPosition = new Vector3(x, 0, 0));
                stab.Does(0.25f, w => Blade(w).SetActive(false));
                break;
            case "Net":
                weapon.Add<NormalWeapon>(("damage", 1), ("range", 1), ("affectedLayers", enemyMask));
                Obj("Net Mesh", weapon, 0.5f, 0, WeaponLayer, "Net").Box(0.6f, 0.8f, true);
                break;
            default:
                weapon.Add<NormalWeapon>(("damage", 1), ("range", name == "Spear" ? 2 : 1), ("affectedLayers", enemyMask));
                break;
        }
        return weapon;
    }
}
