/*
 * Sets the player's health to -1 once the tracked player falls below y = -30, at most once per
 * life. A new spawn replaces the tracked transform and clears executed so the check can fire
 * again.
 */
using UnityEngine;

public class CoinRoomExecutor : MonoBehaviour {

    private Transform playerTransform;
    private bool executed;

    private void OnEnable() {
        // This covers a player that already exists before any spawn event.
        var player = FindObjectOfType<PlayerMovement>();
        if (player != null) playerTransform = player.transform;

        FindObjectOfType<LevelManager>().SpawnHandler += (Transform t) => {
            playerTransform = t;
            executed = false;
        };
    }

    private void Update() {
        if (playerTransform != null && !executed) {
            if (playerTransform.position.y < -30) {
                FindObjectOfType<PlayerManager>().CurrentHealth = -1;
                executed = true;
            }
        }
    }
}
