using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HUDManager : Sirenix.OdinInspector.SerializedMonoBehaviour
{
    [SerializeField] private HeartUI[] heartImages;
    [SerializeField] private TextMeshProUGUI coinText;
    [SerializeField] private Image gemImage;
    [SerializeField] private Image keyImage;
    [SerializeField] private TextMeshProUGUI distanceText;
    [SerializeField] private Image fadeScreen;
    [SerializeField] private IDamageable damageable;
    [SerializeField] private Button pauseButton;
    [SerializeField] private Button resumeButton;

    private float coinWorldTransitionFadeDuration;

    private void Start()
    {
        LevelManager lm = FindObjectOfType<LevelManager>();
        coinWorldTransitionFadeDuration = lm.coinWorldTransitionDuration;
        GameManager.Singleton.EnterCoinRoomHandler += OnEnterCoinRoom;
        GameManager.Singleton.ExitCoinRoomHandler += OnExitCoinRoom;
        GameManager.Singleton.CoinUpdateHandler += OnCoinUpdate;
        GameManager.Singleton.GemUpdateHandler += OnGemUpdate;
        GameManager.Singleton.KeyUpdateHandler += OnKeyUpdate;
        GameManager.Singleton.DistanceTravelledUpdateHandler += OnDistanceUpdate;

        if (coinText != null) coinText.text = string.Empty + GameManager.Singleton.CollectedCoins;
        if (distanceText != null) distanceText.text = "0";
        lm.SpawnHandler += OnSpawn;
    }

    private void OnDestroy()
    {
        GameManager.Singleton.EnterCoinRoomHandler -= OnEnterCoinRoom;
        GameManager.Singleton.ExitCoinRoomHandler -= OnExitCoinRoom;
        GameManager.Singleton.CoinUpdateHandler -= OnCoinUpdate;
        GameManager.Singleton.GemUpdateHandler -= OnGemUpdate;
        GameManager.Singleton.KeyUpdateHandler -= OnKeyUpdate;
        GameManager.Singleton.DistanceTravelledUpdateHandler -= OnDistanceUpdate;
    }

    private void OnExitCoinRoom() => StartCoroutine(FadeCoroutine());

    private void OnEnterCoinRoom() => StartCoroutine(FadeCoroutine());

    private IEnumerator FadeCoroutine()
    {
        float elapsed = 0;
        fadeScreen.gameObject.SetActive(true);
        while (elapsed < coinWorldTransitionFadeDuration / 2f)
        {
            fadeScreen.color = Color.Lerp(Color.clear, Color.black, elapsed / (coinWorldTransitionFadeDuration / 2f));
            elapsed += Time.deltaTime;
            yield return null;
        }
        while (elapsed > 0)
        {
            fadeScreen.color = Color.Lerp(Color.clear, Color.black, elapsed / (coinWorldTransitionFadeDuration / 2f));
            elapsed -= Time.deltaTime;
            yield return null;
        }
        fadeScreen.gameObject.SetActive(false);
    }

    private void OnSpawn(Transform playerTransform)
    {
        damageable = playerTransform.GetComponent<IDamageable>();
        damageable.HealthUpdateHandler += OnHealthUpdate;
    }

    private void OnCoinUpdate(int obj)
    {
        if (coinText != null) coinText.text = string.Empty + GameManager.Singleton.CollectedCoins;
    }

    private void OnGemUpdate(bool hasGem)
    {
        if (gemImage != null) gemImage.enabled = hasGem;
    }

    private void OnKeyUpdate(bool hasKey)
    {
        if (keyImage != null) keyImage.enabled = hasKey;
    }

    private void OnDistanceUpdate(int distance)
    {
        if (distanceText != null) distanceText.text = string.Empty + GameManager.Singleton.DistanceTravelled;
    }

    private void OnHealthUpdate(int value)
    {
        for (int i = 0; i < value && i < heartImages.Length; i++)
        {
            if (i > -1 && i < heartImages.Length) heartImages[i].Alive = true;
        }
        for (int i = value; i < heartImages.Length; i++)
        {
            if (i > -1 && i < heartImages.Length) heartImages[i].Alive = false;
        }   
    }

    public void Pause()
    {
        Time.timeScale = 0f;
    }

    public void Resume()
    {
        Time.timeScale = 1f;
    }

    private void OnApplicationPause(bool pause)
    {
        // Check the pauseStatus to see if we are in the foreground
        // or background
        if (pause)
        {
            pauseButton.onClick.Invoke();
        }
        else
        {
            resumeButton.onClick.Invoke();
        }
    }
}
