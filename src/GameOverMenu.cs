using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameOverMenu : MonoBehaviour
{
    [SerializeField] private GameObject gameOverMenu;
    [SerializeField] private GameObject continueScreen;
    [SerializeField] private Button coinContinueButton;
    [SerializeField] private Button adContinueButton;
    [SerializeField] private int coinCost;
    [SerializeField] private TextMeshProUGUI scoreText;
    private Color normalScoreColor;
    private Color highScoreColor;
    [SerializeField] private TextMeshProUGUI highScoreText;
    [SerializeField] private Color newHighScoreColor;
    [SerializeField] private GameObject loadScreen;
    [SerializeField] private Button continueButton;
    private bool continued;
    [SerializeField] private GameObject pauseButton;
    public string placementId = "rewardedVideo";

    private void Start()
    {
        continued = false;
        continueButton.interactable = true;
        normalScoreColor = scoreText.color;
        highScoreColor = highScoreText.color;

        GameManager.Singleton.GameOverUpdateHandler += OnGameOver;
        GameManager.Singleton.DistanceTravelled = 0;
        GameManager.Singleton.HighScoreUpdateHandler += OnHighScoreUpdate;
    }

    private void OnDestroy()
    {
        GameManager.Singleton.GameOverUpdateHandler -= OnGameOver;
        GameManager.Singleton.HighScoreUpdateHandler -= OnHighScoreUpdate;
    }

    private void OnHighScoreUpdate(int obj)
    {
        scoreText.color = newHighScoreColor;
        highScoreText.color = newHighScoreColor;

        scoreText.text = "Your Score : " + obj + "!";
        highScoreText.text = "High Score : " + obj + "!";
    }

    public void OnGameOver(bool gameOver)
    {
        if (gameOver)
        {
            pauseButton.SetActive(false);
            scoreText.color = normalScoreColor;
            highScoreText.color = highScoreColor;

            scoreText.text = "Your Score : " + GameManager.Singleton.DistanceTravelled;
            highScoreText.text = "High Score : " + PlayerPrefs.GetInt("High Score", 0);
            if (gameOverMenu != null)
            {
                gameOverMenu.SetActive(true);
                coinContinueButton.interactable = GameManager.Singleton.CollectedCoins >= coinCost;
            }
        }
    }

    private IEnumerator AsyncLoad(int index)
    {
        var loading = SceneManager.LoadSceneAsync(index);

        while (!loading.isDone)
        {
            yield return null;
        }

        loadScreen.SetActive(false);
    }

    public void CoinContinue()
    {
        continued = true;
        continueButton.interactable = false;
        GameManager.Singleton.GameOver = false;
        GameManager.Singleton.CollectedCoins -= coinCost;
        GameManager.Singleton.InvokeReviveEvent();
        gameOverMenu.SetActive(false);
        pauseButton.SetActive(true);
    }

    public void Continue(bool continuing)
    {
        if (continuing)
        {
            AnalyticsEvent.AdComplete(true);

            GameManager.Singleton.GameOver = false;
            GameManager.Singleton.InvokeReviveEvent();
            continueButton.interactable = false;
            gameOverMenu.SetActive(false);
            pauseButton.SetActive(true);
        }
        else
        {
            continueScreen.SetActive(false);
        }
    }

    // Implement a function for showing a rewarded video ad:
    public void ShowAd()
    {
        if (Advertisement.IsReady(placementId))
        {
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show(placementId, options);
        }
        else
        {
            continued = true;
            continueButton.interactable = false;
            Continue(true);
        }
    }

    private void HandleShowResult(ShowResult result)
    {
        Continue(result == ShowResult.Finished);
    }

    public void Restart()
    {
        GameManager.Singleton.InCoinRoom = false;
        GameManager.Singleton.GameOver = false;
        SceneManager.LoadScene(1);
    }

    public void ReturnToMainMenu()
    {
        GameManager.Singleton.InCoinRoom = false;
        GameManager.Singleton.GameOver = false;
        loadScreen.SetActive(true);
        StartCoroutine(AsyncLoad(0));
        Time.timeScale = 1f;
    }
}
