using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI coinText;
    [SerializeField] private TextMeshProUGUI scoreText;
    [SerializeField] private GameObject loadScreen;

    private void Start()
    {
        Application.targetFrameRate = 60;
        QualitySettings.vSyncCount = 0;
        QualitySettings.antiAliasing = 0;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        coinText.text = GameManager.Singleton.CollectedCoins.ToString();
        scoreText.text = "High Score : " + PlayerPrefs.GetInt("High Score");

        GameManager.Singleton.CoinUpdateHandler += OnCoinUpdate;
    }

    private void OnCoinUpdate(int coinValue)
    {
        coinText.text = GameManager.Singleton.CollectedCoins.ToString();
    }

    private void OnDestroy() => GameManager.Singleton.CoinUpdateHandler -= OnCoinUpdate;

    public void Play()
    {
        loadScreen.SetActive(true);
        StartCoroutine(AsyncLoad(1));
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

    public void SelectKnight(byte index)
    {
        GameManager.Singleton.SelectedCharacter = index;
    }

    public void SelectWeapon(byte index)
    {
        GameManager.Singleton.SelectedWeapon = index;
    }
}
