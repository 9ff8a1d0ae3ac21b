/*
 * Plays the Animator's "Gem Revive" trigger when GameManager raises a gem revive, and unsubscribes
 * on destroy. TriggerRevive clears GameOver and raises the revive event.
 */
using UnityEngine;

public class GemReviveUI : MonoBehaviour {

    private Animator anim;

    private void Start() {
        anim = GetComponent<Animator>();
        GameManager.Singleton.GemReviveHandler += OnGemRevive;
    }

    private void OnDestroy() {
        GameManager.Singleton.GemReviveHandler -= OnGemRevive;
    }

    private void OnGemRevive() {
        anim.SetTrigger("Gem Revive");
    }

    private void TriggerRevive() {
        GameManager.Singleton.GameOver = false;
        GameManager.Singleton.InvokeReviveEvent();
    }
}
