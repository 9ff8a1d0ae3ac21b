/*
 * Keeps the mute setting in PlayerPrefs and applies it to Unity's global audio listener, pausing
 * audio with volume 0 when muted and setting volume 1 otherwise.
 */
using UnityEngine;

/// <summary>
/// Stores values of current set volumes
/// </summary>
public class AudioManager : MonoBehaviour
{
    private AudioListener listener;

    public static AudioManager Singleton => singleton ?? (singleton = FindObjectOfType<AudioManager>());
    private static AudioManager singleton;

    public bool Muted
    {
        // Any stored value other than 0 counts as muted, and a missing key reads as 0, so the
        // default is unmuted.
        get => !(PlayerPrefs.GetInt("Muted", 0) == 0);
        set
        {
            PlayerPrefs.SetInt("Muted", value ? 1 : 0);
            UpdateListeners();
        }
    }

    private void Start()
    {
        UpdateListeners();
    }

    public void ToggleMuted()
    {
        Muted = !Muted;
    }

    public void UpdateListeners()
    {
        AudioListener.pause = Muted;
        if (Muted)
            AudioListener.volume = 0;
        else
            AudioListener.volume = 1;
    }
}
