/*
 * Keeps game-wide run state in a lazily created singleton: coins, gem and key pickups, distance,
 * high score and the chosen character and weapon. Each property setter stores its value and raises
 * a matching event for listeners. Coins, high score and the selections are also written to
 * PlayerPrefs so they survive restarts. The first access to Singleton hooks OnLoadScene, which
 * reloads coins and clears the gem and key on every scene load. Other classes use the Invoke
 * methods to raise events they cannot raise directly.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Sirenix.OdinInspector;
public class GameManager
{
    private static GameManager singleton;
    public static GameManager Singleton
    {
        get
        {
            if(singleton == null)
            {
                singleton = new GameManager();
                // This runs only when the instance is first created, so the scene hook is added
                // exactly once.
                SceneManager.sceneLoaded += singleton.OnLoadScene;
            }
            return singleton;
        }
    }

    [SerializeField]
    private int collectedCoins;
    [ShowInInspector]
    private bool collectedGem;
    [ShowInInspector]
    private bool collectedKey;
    private int distanceTravelled;
    private bool gameOver;

    #region Delegates/Events
    public event Action<int> CoinUpdateHandler;
    public event Action<bool> GemUpdateHandler;
    public event Action<bool> KeyUpdateHandler;
    public event Action<bool> GameOverUpdateHandler;
    public event Action<int> DistanceTravelledUpdateHandler;
    public event Action<int> HighScoreUpdateHandler;
    public event Action ReviveHandler;
    public event Action GemReviveHandler;
    public event Action EnterCoinRoomHandler;
    public event Action ExitCoinRoomHandler;
    #endregion
    private byte _selectedCharacter;
    private byte _selectedWeapon;
    private int highScore;
    public bool InCoinRoom { get; set; }


    public GameManager()
    {
        // These assignments go through the setters, so coins are written back and events fire,
        // though nothing can have subscribed yet during construction.
        CollectedCoins = PlayerPrefs.GetInt("Coins");
        highScore = PlayerPrefs.GetInt("High Score", 0);
        CollectedGem = false;
        CollectedKey = false;
    }

    #region Properties
    /// <summary>
    /// A game over while holding the gem spends the gem and raises GemReviveHandler instead of
    /// GameOverUpdateHandler. The high score check runs on every assignment, true or false: with
    /// distance 120 and high score 100, 120 is saved and announced.
    /// </summary>
    public bool GameOver
    {
        get => gameOver;
        set
        {
            gameOver = value;

            if(gameOver && CollectedGem)
            {
                CollectedGem = false;
                GemReviveHandler?.Invoke();
            }
            else
            {
                GameOverUpdateHandler?.Invoke(gameOver);
            }

            if(distanceTravelled > highScore)
            {
                highScore = distanceTravelled;
                PlayerPrefs.SetInt("High Score", distanceTravelled);
                HighScoreUpdateHandler?.Invoke(distanceTravelled);
            }
        }
    }

    public int CollectedCoins
    {
        get => collectedCoins;
        set
        {
            collectedCoins = value;
            PlayerPrefs.SetInt("Coins", CollectedCoins);
            CoinUpdateHandler?.Invoke(collectedCoins);
            // The coin achievement goes up by one on every assignment, whatever the new count, and
            // only when the local user is signed in.
            if (Social.localUser.authenticated)
            {
                GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement("ACHIEVEMENT_ID_COINS", 1, (bool success) =>
                {
                    Debug.Log(" bags Increment: " + success);
                });
            }
        }

    }
    public bool CollectedGem
    {
        get => collectedGem;
        set
        {
            collectedGem = value;
            GemUpdateHandler?.Invoke(collectedGem);
        }
    }
    public bool CollectedKey
    {
        get => collectedKey;
        set
        {
            collectedKey = value;
            KeyUpdateHandler?.Invoke(collectedKey);
        }
    }
    public int DistanceTravelled
    {
        get => distanceTravelled;
        set
        {
            // Inside the coin room distance changes are dropped, so neither the value nor its
            // event updates.
            if (InCoinRoom)
                return;
            distanceTravelled = value;
            DistanceTravelledUpdateHandler?.Invoke(distanceTravelled);
        }
    }
    public byte SelectedCharacter
    {
        get
        {
            // Each read reloads from PlayerPrefs, which returns 0 when nothing is saved, and the
            // cast keeps only the low byte.
            _selectedCharacter = (byte)PlayerPrefs.GetInt("SelectedCharacter");
            return _selectedCharacter;
        }
        set
        {
            _selectedCharacter = value;
            PlayerPrefs.SetInt("SelectedCharacter", _selectedCharacter);
        }
    }
    public byte SelectedWeapon
    {
        get
        {
            _selectedWeapon = (byte)PlayerPrefs.GetInt("SelectedWeapon");
            return _selectedWeapon;
        }
        set
        {
            _selectedWeapon = value;
            PlayerPrefs.SetInt("SelectedWeapon", _selectedWeapon);
        }
    }
    #endregion
    public void OnLoadScene(Scene sceneLoaded, LoadSceneMode loadMode)
    {
        CollectedCoins = PlayerPrefs.GetInt("Coins");
        CollectedGem = false;
        CollectedKey = false;
    }

    /// <summary>
    /// C# events can only be raised inside their own class, so these methods let other code fire
    /// them.
    /// </summary>
    public void InvokeReviveEvent()
    {
        ReviveHandler?.Invoke();
    }

    public void InvokeEnterCoinRoom()
    {
        EnterCoinRoomHandler?.Invoke();
    }
    public void InvokeExitCoinRoom()
    {
        ExitCoinRoomHandler?.Invoke();
    }
}
