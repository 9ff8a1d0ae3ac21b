/*
 * A door that opens on combat event 1 while the player is inside its trigger, if it is unlocked or
 * a collected key is held. Every frame until it is used, it checks the player's horizontal
 * distance and drives the Animator's Within flag. unlockSprite turns white when the door can be
 * opened and is unused, and grey otherwise; it is refreshed on key changes. Each spawn swaps in
 * the new player's components and subscribes to its CombatEvent. EnterDoor switches between
 * entering and leaving the coin room.
 */
using UnityEngine;

public class Door : MonoBehaviour {

    private Animator anim;
    private bool playerInDoor;
    [SerializeField] private float range;
    public bool used;
    public bool locked = true;
    private PlayerManager playerManager;
    private PlayerCombat playerCombat;
    private LevelManager levelManager;

    [SerializeField] private SpriteRenderer unlockSprite;

    private int withinID, openID;

    private bool playerWithinRange;
    private bool PlayerWithinRange {
        get { return playerWithinRange; }
        set {
            playerWithinRange = value;
            // Within lights only when the player is in range and the door could actually open,
            // meaning it is unlocked or a key is held.
            anim.SetBool(withinID, playerWithinRange && (!locked || GameManager.Singleton.CollectedKey));
        }
    }

    private void Start() {
        withinID = Animator.StringToHash("Within");
        openID = Animator.StringToHash("Open");

        anim = GetComponent<Animator>();
        playerManager = FindObjectOfType<PlayerManager>();
        playerCombat = FindObjectOfType<PlayerCombat>();
        levelManager = FindObjectOfType<LevelManager>();

        GameManager.Singleton.KeyUpdateHandler += OnKeyUpdate;

        if (playerCombat != null)
            playerCombat.CombatEvent += OnCombatEvent;

        levelManager.SpawnHandler += (Transform t) => {
            playerManager = t.GetComponent<PlayerManager>();
            playerCombat = t.GetComponent<PlayerCombat>();
            playerCombat.CombatEvent += OnCombatEvent;
        };

        PlayerWithinRange = false;
        // This matches the OnKeyUpdate rule, using the current key state since no key event has
        // arrived yet.
        unlockSprite.color = (!locked || GameManager.Singleton.CollectedKey) && !used ? Color.white : Color.grey;
    }

    private void OnDestroy() {
        GameManager.Singleton.KeyUpdateHandler -= OnKeyUpdate;
    }

    private void OnKeyUpdate(bool hasKey) {
        unlockSprite.color = (hasKey || !locked) && !used ? Color.white : Color.grey;
    }

    private void OnCombatEvent(int arg) {
        switch (arg) {
            case 1:
                // Once used is set, a second event cannot reopen the door; a locked door consumes
                // the key, so one key opens one door.
                if (!used && playerInDoor) { 
                    if (!locked)
                        OpenDoor();
                    else if (GameManager.Singleton.CollectedKey) {
                        OpenDoor();
                        GameManager.Singleton.CollectedKey = false;
                    }
                }
                break;
        }
    }

    private void OpenDoor() {
        anim.SetTrigger(openID);
        used = true;
    }

    private void Update() {
        // For example, a door at x = 10 with range 2 counts a player at x from 8 to 12 inclusive;
        // after the door opens, Within keeps its last value.
        if (!used)
            PlayerWithinRange = playerManager != null && playerManager.transform.position.x + range >= transform.position.x && playerManager.transform.position.x - range <= transform.position.x;
    }

    public void EnterDoor() {
        // GameManager's InCoinRoom flag picks the direction, and the door's position is passed
        // only on entry.
        if (!GameManager.Singleton.InCoinRoom) {
            GameManager.Singleton.InvokeEnterCoinRoom();
            levelManager.EnterCoinRoom(transform.position);
        }
        else {
            GameManager.Singleton.InvokeExitCoinRoom();
            levelManager.ExitCoinRoom();
        }
    }

    private void OnTriggerEnter2D(Collider2D collision) {
        // Any collider entering or leaving the trigger sets or clears this flag, whichever object
        // it belongs to.
        playerInDoor = true;
    }

    private void OnTriggerExit2D(Collider2D collision) {
        playerInDoor = false;
    }
}
