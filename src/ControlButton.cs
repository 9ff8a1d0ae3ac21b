/*
 * Gives UI buttons Jump, Slash, Stab and Ability methods, which forward to the current player's
 * movement and combat components. References come from the scene at Start and are replaced on each
 * spawn. Each method does nothing while its reference is null.
 */
using UnityEngine;

public class ControlButton : MonoBehaviour {

    private PlayerMovement playerMovement;
    private PlayerCombat playerCombat;

    private void Start() {
        // This finds a player that already exists before the first spawn event.
        playerCombat = FindObjectOfType<PlayerCombat>();
        playerMovement = FindObjectOfType<PlayerMovement>();

        LevelManager lm = FindObjectOfType<LevelManager>();
        lm.SpawnHandler += OnSpawn;
    }

    private void OnSpawn(Transform obj) {
        playerCombat = obj.GetComponent<PlayerCombat>();
        playerMovement = obj.GetComponent<PlayerMovement>();
    }

    public void Jump() {
        if(playerMovement == null) return;

        playerMovement.AttemptJump();
    }

    public void Slash() {
        if(playerCombat == null) return;

        playerCombat.AttemptSlash();
    }

    public void Stab() {
        if(playerCombat == null) return;

        playerCombat.AttemptStab();
    }

    public void Ability() {
        if(playerCombat == null) return;

        playerCombat.AttemptAbility();
    }
}
