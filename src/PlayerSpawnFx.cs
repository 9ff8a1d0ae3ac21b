/*
 * Spawn-effect helpers: ask LevelManager to spawn the player, play this object's AudioSource, or
 * destroy the effect.
 */
using UnityEngine;
using UnityEngine.Events;

public class PlayerSpawnFx : MonoBehaviour {

    public void TriggerSpawn() {
        FindObjectOfType<LevelManager>().TriggerSpawn();
    }

    public void PlaySfx() {
        GetComponent<AudioSource>().Play();
    }
    
    public void TriggerDestruction() {
        Destroy(gameObject);
    }
}
