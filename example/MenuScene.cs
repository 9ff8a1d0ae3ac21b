/*
 * Builds the menu scene in code: camera, audio and music managers, achievements, a canvas of
 * screens, the main-menu buttons, the knight and weapon shops, the tutorial overlay, the bug
 * report panel and a test selector. Buttons get their actions as click listeners, and Advance adds
 * a ConditionalEventTrigger whose listener ends the tutorial's current phase when the tutorial is
 * in one of the given phases. The order of steps matters: the tutorial must exist before any
 * Advance call, and the weapon shop must be built before the tutorial's fields are set, because
 * those read its grid and find its buttons by name.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Build;

/// <summary>The menu scene (build index 0), built as the editor's scene would hold it.</summary>
public static class MenuScene
{
    public static void Create()
    {
        Named.Clear();
        var camera = Obj("Main Camera", null, 0, 0, tag: "MainCamera");
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioListener>();

        Obj("Audio Manager").AddComponent<AudioManager>();
        var music = Obj("Music Manager");
        var musicA = Audio(Obj("Music A", music), "Theme A", 10f);
        var musicB = Audio(Obj("Music B", music), "Theme B", 10f);
        // Sequence builds one fade step from two sources with fixed curves and a duration of 2f;
        // MusicManager gets two of them with the sources swapped, (musicA, musicB) then (musicB,
        // musicA), and a sourceIndex of 0.
        MusicManager.FadeSequence Sequence(AudioSource one, AudioSource two) => new MusicManager.FadeSequence
        {
            sourceOne = one, sourceTwo = two, fadeOutCurve = Curve(0, 1, 1, 0), fadeInCurve = Curve(0, 0, 1, 1), duration = 2f,
        };
        music.Add<MusicManager>(("sequences", new[] { Sequence(musicA, musicB), Sequence(musicB, musicA) }), ("sourceIndex", 0));
        Obj("Achievements").AddComponent<AchievementUIManag>();

        var canvas = Obj("Canvas", null, 0, 0, 5);
        var menuScreen = Obj("Menu Screen", canvas);
        var knightScreen = Obj("Knight Screen", canvas, active: false);
        var weaponScreen = Obj("Weapon Screen", canvas, active: false);
        var tutorialObject = Obj("Tutorial", canvas);
        var loadScreen = Obj("Load Screen", canvas, active: false);
        var thankScreen = Obj("Thank You Screen", canvas, active: false);
        var bugPanel = Obj("Bug Report", canvas, active: false);
        // The TutorialManager is created before Advance is first called, because each trigger that
        // Advance builds binds IsPhase and EndCurrentPhase from this instance.
        var tutorial = tutorialObject.AddComponent<TutorialManager>();

        // Buttons that advance the tutorial in their own phase carry a ConditionalEventTrigger.
        UnityAction Advance(GameObject target, params int[] phases)
        {
            // Each call adds a separate ConditionalEventTrigger to the target, holding one
            // conditional that passes the phases array to tutorial.IsPhase and, when that holds,
            // runs tutorial.EndCurrentPhase. The returned TriggerEvent is added as an extra click
            // listener after the button's own action, so for the weapon button (phase 2) the
            // screen opens first and the phase ends second.
            var trigger = target.Add<ConditionalEventTrigger>(("conditionals", new[]
            {
                new ConditionalEventTrigger.Conditonal
                {
                    arguments = phases, conditional = tutorial.IsPhase, actionsToTrigger = new Action[] { tutorial.EndCurrentPhase }, breakCondition = true,
                },
            }));
            return trigger.TriggerEvent;
        }

        var mainMenu = Obj("Main Menu").AddComponent<MainMenu>();
        var coinText = Text("Coin Text", menuScreen);
        var scoreText = Text("Score Text", menuScreen);
        // Set assigns a field by name and returns the component, so calls chain; MainMenu gets
        // both labels and the inactive load screen.
        mainMenu.Set("coinText", coinText).Set("scoreText", scoreText).Set("loadScreen", loadScreen);

        var loadout = Obj("Loadout", menuScreen);
        // One child object is made per name in GameScene.Knights and GameScene.Weapons, in the
        // same order, so the loadout's arrays line up index for index with the game scene's lists.
        loadout.Add<KnightLoadout>(("knights", GameScene.Knights.Select(k => Obj("Loadout Knight " + k, loadout)).ToArray()),
            ("weapons", GameScene.Weapons.Select(w => Obj("Loadout Weapon " + w, loadout)).ToArray()));
        // Turning the loadout off and then on makes it receive its disable and enable messages
        // again; both shops' Return buttons call this after closing their screen.
        void RefreshLoadout() { loadout.SetActive(false); loadout.SetActive(true); }

        var knightButton = Button("Knight Select Button", menuScreen, () => knightScreen.SetActive(true));
        var weaponButton = Button("Weapon Select Button", menuScreen, () => weaponScreen.SetActive(true));
        weaponButton.onClick.AddListener(Advance(weaponButton.gameObject, 2));
        var play = Button("Play Button", menuScreen, mainMenu.Play);
        play.gameObject.Add<KeyedButton>(("key", KeyCode.Return));
        // Mute's own Image goes to AudioToggleButton, while the Speaker child's Image gets
        // ImageToggle, so a single click runs ToggleAudio and then Toggle, swapping both images.
        var mute = Button("Mute Button", menuScreen);
        var speaker = Image("Speaker", mute.gameObject);
        var imageToggle = speaker.gameObject.Add<ImageToggle>(("untoggledSprite", Art("Speaker On")), ("toggledSprite", Art("Speaker Off")));
        var audioToggle = mute.gameObject.Add<AudioToggleButton>(("image", mute.GetComponent<Image>()), ("mutedIcon", Art("Muted")), ("unmutedIcon", Art("Unmuted")));
        mute.onClick.AddListener(audioToggle.ToggleAudio);
        mute.onClick.AddListener(imageToggle.Toggle);
        var ads = Obj("Ads").AddComponent<Ads>();
        ads.coinReward = 25;
        ads.thankScreen = thankScreen;
        var adButton = Button("Ad Button", menuScreen, ads.ShowAd);
        var bugButton = Button("Bug Report Button", menuScreen, () => bugPanel.SetActive(true));
        // The Tutorial Button starts the tutorial at PhaseOne directly, with no phase check.
        Button("Tutorial Button", menuScreen, tutorial.PhaseOne);
        // These four triggers are added after each button's own listener, so Mute, Ad, Bug Report
        // and Play act first and then end phases 9, 10, 11 and 12 respectively, if the tutorial is
        // in that phase.
        mute.onClick.AddListener(Advance(mute.gameObject, 9));
        adButton.onClick.AddListener(Advance(adButton.gameObject, 10));
        bugButton.onClick.AddListener(Advance(bugButton.gameObject, 11));
        play.onClick.AddListener(Advance(play.gameObject, 12));

        // Shops.
        Shop(knightScreen, "Knight", GameScene.Knights, "SelectedCharacter", false, RefreshLoadout, null);
        // Only the weapon shop receives Advance; the knight shop gets null, so none of its buttons
        // take part in the tutorial.
        Shop(weaponScreen, "Weapon", GameScene.Weapons, "SelectedWeapon", true, RefreshLoadout, Advance);

        // Tutorial overlay: the black screen, one text per phase.
        var black = Obj("Black Screen", tutorialObject, active: false);
        black.AddComponent<Image>();
        var blackButton = black.AddComponent<Button>();
        blackButton.onClick.AddListener(Advance(black, 0, 1, 8));
        // Range(1, 13) yields 1 to 13, so there are thirteen inactive texts, "Phase 1 Text" to
        // "Phase 13 Text", matching the thirteen entries of tutorialPhases; the array holds their
        // transforms.
        var phaseTexts = Enumerable.Range(1, 13).Select(i => Text("Phase " + i + " Text", tutorialObject, "Tutorial phase " + i, false).transform).ToArray();
        // The weapon screen's first child is the grid that Shop creates first, and its children 0
        // and 1 are the first two weapon slots, the same ones Shop ties to phases 3 and 4.
        var grid = weaponScreen.transform.GetChild(0);
        // The buy, return and inspect buttons are found by the names Shop gives them, which with
        // kind "Weapon" become "Weapon Buy Button" and so on, so renaming them in Shop breaks
        // these lookups.
        tutorial.Set("blackScreenTransform", black.transform).Set("phaseSpecificTransforms", phaseTexts)
            .Set("knightSelectScreenButtonTransform", knightButton.transform).Set("weaponSelectScreenButtonTransform", weaponButton.transform)
            .Set("swordButton", grid.GetChild(0)).Set("weaponToBuyButton", grid.GetChild(1)).Set("playButton", play.transform)
            .Set("buyButton", Get("Weapon Buy Button").transform).Set("returnButton", Get("Weapon Return Button").transform)
            .Set("inspectButton", Get("Weapon Inspect Button").transform).Set("menuScreenTransform", menuScreen.transform)
            .Set("weaponScreenTransform", weaponScreen.transform).Set("weaponPurchaseGridTransform", grid)
            .Set("muteButton", mute.transform).Set("adButton", adButton.transform).Set("bugReportButton", bugButton.transform);
        // tutorialPhases[i] and endPhases[i] both belong to phase i + 1, so index 0 holds PhaseOne
        // and EndPhaseOne; the two arrays must keep the same thirteen-item order.
        tutorial.tutorialPhases = new Action[]
        {
            tutorial.PhaseOne, tutorial.PhaseTwo, tutorial.PhaseThree, tutorial.PhaseFour, tutorial.PhaseFive, tutorial.PhaseSix, tutorial.PhaseSeven,
            tutorial.PhaseEight, tutorial.PhaseNine, tutorial.PhaseTen, tutorial.PhaseEleven, tutorial.PhaseTwelve, tutorial.PhaseThirteen,
        };
        tutorial.endPhases = new Action[]
        {
            tutorial.EndPhaseOne, tutorial.EndPhaseTwo, tutorial.EndPhaseThree, tutorial.EndPhaseFour, tutorial.EndPhaseFive, tutorial.EndPhaseSix,
            tutorial.EndPhaseSeven, tutorial.EndPhaseEight, tutorial.EndPhaseNine, tutorial.EndPhaseTen, tutorial.EndPhaseEleven,
            tutorial.EndPhaseTwelve, tutorial.EndPhaseThirteen,
        };

        // Bug report.
        var bugMenu = bugPanel.AddComponent<BugReportMenu>();
        var input = Obj("Report Input", bugPanel).AddComponent<TMPro.TMP_InputField>();
        // PostConditions receives the new text each time the input's text changes.
        input.onValueChanged.AddListener(bugMenu.PostConditions);
        var post = Button("Post Button", bugPanel, bugMenu.Post);
        // The Post button starts non-interactable, so a click on it runs nothing until
        // interactable is set true.
        post.interactable = false;
        Button("Close Bug Report Button", bugPanel, () => bugPanel.SetActive(false));
        bugMenu.Set("postButton", post).Set("reportText", input);

        var selector = Obj("Test Character Selector").AddComponent<TestCharacterSelector>();
        selector.characterInputField = Obj("Character Input", selector.gameObject).AddComponent<InputField>();
        selector.weaponInputField = Obj("Weapon Input", selector.gameObject).AddComponent<InputField>();
    }

    /// <summary>
    /// Builds one purchase screen: a grid with one slot button per item, a cost text, Buy, Inspect
    /// and Return buttons, a hidden inspection panel, and finally the PurchaseScreenUI that holds
    /// them. selectionKey is the save key for the chosen item, and weapons marks the weapon screen;
    /// advance, when given, ties slot and button clicks to tutorial phases.
    /// </summary>
    private static PurchaseScreenUI Shop(GameObject screen, string kind, string[] items, string selectionKey, bool weapons,
        Action refreshLoadout, Func<GameObject, int[], UnityAction> advance)
    {
        var grid = Obj(kind + " Grid", screen);
        // The button actions close over this variable and read it at click time; it is assigned
        // only when PurchaseScreenUI is added at the end, so a click during construction would
        // find null.
        PurchaseScreenUI shop = null;
        for (int i = 0; i < items.Length; i++)
        {
            // A for loop keeps one i for all iterations, so without this copy every slot would
            // call SelectPurchaseInfo with items.Length, 3 for three items, instead of its own
            // index.
            int index = i;
            var slot = Button(kind + " Slot " + items[i], grid, () => shop.SelectPurchaseInfo(index));
            // With advance, slot 0 ends phase 3 and slot 1 ends phase 4; later slots get no
            // trigger.
            if (advance != null && i < 2) slot.onClick.AddListener(advance(slot.gameObject, new[] { 3 + i }));
            // saveInfo is the kind plus the item, so kind "Weapon" and item "Axe" give "Weapon
            // Axe", the same string as the matching PurchaseInfo's saveInfo below, which pairs
            // each slot with its info.
            slot.gameObject.Add<PurchaseSlotUI>(("unlockedImage", Image(kind + " Unlocked " + items[i], slot.gameObject)),
                ("lockedImage", Image(kind + " Locked " + items[i], slot.gameObject)), ("saveInfo", kind + " " + items[i]),
                ("selectedColor", new Color(1, 0.9f, 0.4f)));
        }
        var cost = Text(kind + " Cost Text", screen);
        var buy = Button(kind + " Buy Button", screen, () => shop.Purchase());
        var inspection = Obj(kind + " Inspection", screen, active: false);
        var inspect = Button(kind + " Inspect Button", screen, () => shop.ShowInfo());
        // Besides closing the screen, Return gets refreshLoadout, so the menu's loadout is
        // re-enabled once the shop closes.
        var back = Button(kind + " Return Button", screen, () => screen.SetActive(false), refreshLoadout);
        // One InspectInfo is made per item: kind "Weapon" with item "Axe" at index 2 gives icon
        // art "Weapon Axe", description "The axe weapon" and stats "Tier 3".
        var inspectionUI = inspection.Add<InspectionUI>(("iconImage", Image(kind + " Inspect Icon", inspection)),
            ("nameText", Text(kind + " Inspect Name", inspection)), ("descText", Text(kind + " Inspect Description", inspection)),
            ("statText", Text(kind + " Inspect Stats", inspection)),
            ("information", items.Select((item, i) => new InspectionUI.InspectInfo
            {
                icon = Art(kind + " " + item), name = item, description = "The " + item.ToLower() + " " + kind.ToLower(), stats = "Tier " + (i + 1),
            }).ToList()));
        Button(kind + " Close Inspection Button", inspection, () => inspection.SetActive(false));
        // Buy, Inspect and Return end phases 5, 6 and 7, each listener added after the button's
        // own action.
        if (advance != null)
        {
            buy.onClick.AddListener(advance(buy.gameObject, new[] { 5 }));
            inspect.onClick.AddListener(advance(inspect.gameObject, new[] { 6 }));
            back.onClick.AddListener(advance(back.gameObject, new[] { 7 }));
        }
        // PurchaseScreenUI is added after every button that uses it, and this assignment fills the
        // captured shop. Costs rise by 50 per index, 0, 50 and 100 for three items, and every item
        // starts locked.
        shop = screen.Add<PurchaseScreenUI>(("inspectionUI", inspectionUI), ("costText", cost), ("purchaseButton", buy),
            ("purchaseInfos", items.Select((item, i) => new PurchaseInfo { saveInfo = kind + " " + item, cost = i * 50, locked = true }).ToArray()),
            ("weaponScreen", weapons), ("selectionSaveInfo", selectionKey));
        return shop;
    }
}
