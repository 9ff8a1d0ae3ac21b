/*
 * Plays the engine's part in a scripted session: it seeds randomness, registers the scenes, signs
 * in, loads the menu and prints it, then clicks Play, passes the tutorial's two continue screens
 * and plays each run by jumping until it is over. After a game over it takes the ad continue when
 * the Continue button is interactable; otherwise it returns to the menu and prints it. Finally it
 * prints how many exceptions scripts logged, and up to five of them.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using static Build;

/// <summary>The start: plays the engine's part, loading the menu, then a run of the game with its one continue.</summary>
public static class Program
{
    private static string Label(string name) => Get(name).GetComponent<TextMeshProUGUI>().text;

    private static void PrintMenu() =>
        Console.WriteLine($"Menu: coins {Label("Coin Text")}, {Label("Score Text")}");

    public static void Main()
    {
        // A fixed seed makes every run of this program play out the same way.
        UnityEngine.Random.InitState(7);
        Scenes.Register();
        Social.localUser.Authenticate(ok => Console.WriteLine("Signed in: " + ok));
        SceneManager.LoadScene(Scenes.Menu);
        // Frames must pass before the labels are read, so that the load and the new scene's Start
        // messages have run.
        Host.Step(2);
        PrintMenu();

        Host.Click(Get("Play Button"));
        Host.Step(2);
        Console.WriteLine("Game scene loaded; the tutorial pauses it.");
        Host.Click(Get("Tutorial Continue Button"));
        Host.Step();
        Console.WriteLine($"Tutorial: {Label("Tutorial Description")} - {Label("Tutorial Controls")}");
        Host.Click(Get("Tutorial Continue Button"));
        // 90 frames make 1.5 seconds at 60 frames a second.
        Host.Step(90);
        var player = UnityEngine.Object.FindObjectOfType<PlayerManager>();
        Console.WriteLine(player != null ? $"Spawned {player.name} at {player.transform.position}" : "No player spawned");

        // Each pass is one run: after an ad continue the loop goes round for the revived run, a
        // run with no continue returns to the menu and stops, and if the game-over menu never
        // shows, the loop ends at once.
        while (Play())
        {
            bool offered = Get("Continue Button").GetComponent<UnityEngine.UI.Button>().interactable;
            Console.WriteLine($"Game over: {Label("Score Text")}, {Label("High Score Text")}, continue offered: {offered}");
            if (offered)
            {
                // No ad is ready here, so the ad continue revives at once; a run has one continue.
                Host.Click(Get("Continue Button"));
                Host.Click(Get("Ad Continue Button"));
                Host.Step(90);
                Console.WriteLine("Continued with the ad continue.");
                continue;
            }
            Host.Click(Get("Menu Button"));
            Host.Step(3);
            PrintMenu();
            break;
        }
        Console.WriteLine($"Exceptions logged: {Host.LoggedExceptions.Count}");
        foreach (var e in Host.LoggedExceptions.Take(5)) Console.WriteLine(e);
    }

    /// <summary>Jumps (now and then attacking or using the ability) until the game is over; true once its menu shows.</summary>
    private static bool Play()
    {
        string[] extras = { "Slash Button", "Stab Button", "Ability Tap Button" };
        // There are at most 60 taps of 60 frames (one second) each, stopping as soon as
        // GameManager reports game over.
        for (int tap = 1; tap <= 60 && !GameManager.Singleton.GameOver; tap++)
        {
            // Every fifth tap adds one extra press: tap 5 gives index 1, Stab; tap 10 gives index
            // 2, Ability Tap; tap 15 gives index 0, Slash.
            if (tap % 5 == 0) Host.Click(Get(extras[tap / 5 % extras.Length]));
            Host.Step(20);
            Host.Click(Get("Jump Button"));
            Host.Step(40);
            Console.WriteLine($"Jump {tap}: distance {Label("Distance Text")}, coins {Label("Coin Text")}, health {Label("Health Debugger")}");
        }
        // This waits up to 6000 frames, 100 seconds, for the game-over menu to appear after the
        // jumps.
        for (int frame = 0; frame < 6000 && !Get("Game Over Menu").activeSelf; frame++) Host.Step();
        return Get("Game Over Menu").activeSelf;
    }
}
