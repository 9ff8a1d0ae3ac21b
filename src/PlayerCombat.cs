/*
 * Turns attack and ability requests into animations on the player and its weapon, and mirrors
 * damage and death onto the weapon. Each Attempt method checks the same gate on PlayerManager
 * flags, then plays its state and raises CombatEvent with 0 for slash, 1 for stab and 2 for the
 * ability. Attacking stays set until CompleteAttack clears it, and while it is set every Attempt
 * call is refused. Flash settings are copied from PlayerManager once in Start, so later changes
 * there are not seen here.
 */
using System.Collections;
using UnityEngine;

public class PlayerCombat : MonoBehaviour
{
    [SerializeField] GameObject weaponObject;
    private Animator weaponAnimator;
    private Animator playerAnimator;
    private SpriteRenderer weaponRenderer;
    private PlayerManager playerManager;
    private SpriteMask weaponMask;

    private float takeDamageFlashDuration;
    private float invulnerabilityFlashDuration;
    private int invulnerabilityFlashCount;
    private Color invulnerabilityFlashColor;

    public event System.Action<int> CombatEvent;

    private int slashID;
    private int stabID;
    private int startActiveID;
    private int endActiveID;

    private void Start()
    {

        slashID = Animator.StringToHash("Slash");
        stabID = Animator.StringToHash("Stab");
        startActiveID = Animator.StringToHash("Start Active");
        endActiveID = Animator.StringToHash("End Active");
        weaponMask = GetComponentInChildren<SpriteMask>();
        weaponMask.gameObject.SetActive(false);
        playerManager = GetComponent<PlayerManager>();
        playerAnimator = GetComponent<Animator>();

        PlayerMovement playerMovement = GetComponent<PlayerMovement>();

        playerManager.DeathHandler += OnDeath;
        playerManager.TakeDamageHandler += OnTakeDamage;

        // The handler reads weaponAnimator only when invoked, so it works even though that field
        // is assigned further down in Start.
        playerMovement.JumpEvent += () => {
            weaponAnimator.SetTrigger("Jump");
        };

        // The first direct child tagged Weapon replaces the serialized weaponObject; with no such
        // child the serialized one is kept.
        foreach (Transform child in transform) {
            if (child.CompareTag("Weapon")) {
                weaponObject = child.gameObject;
                break;
            }
        }
        weaponAnimator = weaponObject.GetComponentInChildren<Animator>();
        weaponRenderer = weaponAnimator.GetComponentInChildren<SpriteRenderer>();
        takeDamageFlashDuration = playerManager.takeDamageFlashDuration;
        invulnerabilityFlashColor = playerManager.invulnerabilityFlashColor;
        invulnerabilityFlashCount = playerManager.invulnerabilityFlashCount;
        invulnerabilityFlashDuration = playerManager.invulnerabilityFlashDuration;
    }

    private void OnTakeDamage()
    {
        StartCoroutine(InvulnerabilityFlashCoroutine());
    }

    /// <summary>
    /// For takeDamageFlashDuration the mask copies the weapon sprite every frame so it follows the
    /// weapon animation. After that the weapon tint pulses invulnerabilityFlashCount times. For
    /// example, a 0.2 second flash duration gives 0.1 seconds toward the flash colour and 0.1
    /// seconds back per pulse.
    /// </summary>
    private IEnumerator InvulnerabilityFlashCoroutine()
    {
        weaponMask.sprite = weaponRenderer.sprite;
        weaponMask.gameObject.SetActive(true);
        Color origColor = weaponRenderer.color;
        float elapsed = 0;
        float progress = 0;


        while (elapsed < takeDamageFlashDuration) {
            progress = Mathf.Clamp01(elapsed / takeDamageFlashDuration);
            weaponMask.sprite = weaponRenderer.sprite;
            yield return null;
            elapsed += Time.deltaTime;
        }

        weaponMask.gameObject.SetActive(false);

        for (int i = 0; i < invulnerabilityFlashCount; i++) {
            elapsed = 0;
            progress = 0;
            while (elapsed < (invulnerabilityFlashDuration / 2)) {
                progress = Mathf.Clamp01(elapsed / (invulnerabilityFlashDuration / 2));
                weaponRenderer.color = Color32.Lerp(origColor, invulnerabilityFlashColor, progress);
                yield return null;
                elapsed += Time.deltaTime;
            }
            // elapsed starts here from where the rise ended, so the tint eases back to origColor
            // over the same half duration.
            while (elapsed > 0) {
                progress = Mathf.Clamp01(elapsed / (invulnerabilityFlashDuration / 2));
                weaponRenderer.color = Color32.Lerp(origColor, invulnerabilityFlashColor, progress);
                yield return null;
                elapsed -= Time.deltaTime;
            }
        }
    }

    private void OnDeath()
    {
        weaponObject.SetActive(false);
    }

    public void AttemptAbility()
    {
        if (weaponObject == null || !playerManager.Alive || !playerManager.CanAct ||
            playerManager.PerformingActive || playerManager.Attacking) {
            return;
        }

        if (playerManager.ActiveAvailable) {
            // Normalized time 0 restarts the Start Active state even if it is already playing.
            playerAnimator.Play(startActiveID, -1, 0);
            CombatEvent?.Invoke(2);
        }
    }

    /// <summary>
    /// Uses the same gate and has the same effect as AttemptAbility.
    /// </summary>
    public void AttemptStartAbilityToggle()
    {
        if (weaponObject == null || !playerManager.Alive || !playerManager.CanAct ||
            playerManager.PerformingActive || playerManager.Attacking) {
            return;
        }

        if (playerManager.ActiveAvailable) {
            playerAnimator.Play(startActiveID, -1, 0);
            CombatEvent?.Invoke(2);
        }
    }

    public void EndAbilityToggle()
    {
        playerAnimator.SetTrigger(endActiveID);        
    }

    public void AttemptStab()
    {
        if (weaponObject == null || !playerManager.Alive || !playerManager.CanAct ||
            playerManager.PerformingActive || playerManager.Attacking) {
            return;
        }

        // The flag is set before the animations start, so a second attempt in the same frame is
        // refused.
        playerManager.Attacking = true;

        playerAnimator.Play(stabID, -1, 0);
        weaponAnimator.Play(stabID, -1, 0);

        CombatEvent?.Invoke(1);
    }

    public void AttemptSlash()
    {
        if (weaponObject == null || !playerManager.Alive || !playerManager.CanAct ||
            playerManager.PerformingActive || playerManager.Attacking) {
            return;
        }

        playerManager.Attacking = true;

        playerAnimator.Play(slashID, -1, 0);
        weaponAnimator.Play(slashID, -1, 0);
        CombatEvent?.Invoke(0);
    }

    /// <summary>
    /// Hides the weapon while an ability plays; OnEndActive shows it again.
    /// </summary>
    public void OnStartActive()
    {
        weaponObject.SetActive(false);
    }

    public void OnEndActive()
    {
        weaponObject.SetActive(true);
    }

    /// <summary>
    /// Clears the Attacking flag that AttemptStab and AttemptSlash set, which opens the gate again.
    /// </summary>
    public void CompleteAttack()
    {
        playerManager.Attacking = false;
    }
}
