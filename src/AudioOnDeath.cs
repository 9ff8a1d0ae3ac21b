/*
 * Plays the AudioSource on the main camera's child number index when this object is destroyed.
 */
using UnityEngine;

public class AudioOnDeath : MonoBehaviour {

    [SerializeField] private int index;
    private AudioSource src;

    private void Start() {
        src = Camera.main.transform.GetChild(index).GetComponent<AudioSource>();
    }

    private void OnDestroy() {
        if (src != null) src.Play();
    }
}
