/*
 * Shows the muted or unmuted icon that matches AudioManager's mute state, refreshing it on enable
 * and again after each toggle.
 */
using UnityEngine;
using UnityEngine.UI;

public class AudioToggleButton : MonoBehaviour {

    [SerializeField] private Image image;
    [SerializeField] private Sprite mutedIcon;
    [SerializeField] private Sprite unmutedIcon;

    private void OnEnable() {
        UpdateImage();
    }

    public void UpdateImage() {
        image.sprite = AudioManager.Singleton.Muted ? mutedIcon : unmutedIcon;
    }

    public void ToggleAudio() {
        AudioManager.Singleton.ToggleMuted();
        UpdateImage();
    }
}
