/*
 * Holds the player's health, invulnerability and action flags, and plays the damage, death and
 * coin room transition effects. TakeDamage routes each hit. A dead player ignores it, and an
 * invulnerable one may play a block. Otherwise it starts invulnerability, the flash and the damage
 * event before lowering health. Entering or leaving a coin room fades the player's sprites out and
 * waits for GameManager's InCoinRoom flag to flip, keeping CanAct false for that wait, then fades
 * them back in.
 */
using System.Collections;
using UnityEngine;
using Sirenix.OdinInspector;

[ExecuteInEditMode]
public class PlayerManager : MonoBehaviour, IDamageable
{

    [TabGroup("Stats")]
    [ReadOnly] private int currentHealth;
    [TabGroup("Stats")]
    [SerializeField] private int maximumHealth;
    [TabGroup("Stats")]
    [SerializeField] private float invulnerabilityDuration;

    [TabGroup("Take Damage Effect")]
    public float invulnerabilityFlashDuration;
    [TabGroup("Take Damage Effect")]
    public int invulnerabilityFlashCount;
    [TabGroup("Take Damage Effect")]
    public Color invulnerabilityFlashColor;
    [TabGroup("Take Damage Effect")]
    public float takeDamageFlashDuration;

    [TabGroup("Screen Shake")]
    [SerializeField] private float shakeDuration;
    [TabGroup("Screen Shake")]
    [SerializeField] private Vector2 shakeMagnitudes;
    [TabGroup("Screen Shake")]
    [SerializeField] private float shakeSpeed;

    public bool Invulnerable { get; set; }

    private IActive active;

    public event System.Action<int> HealthUpdateHandler;
    public event System.Action TakeDamageHandler;
    public event System.Action DeathHandler;

    public bool ActiveAvailable { get; set; }
    /// <summary>
    /// Looks up the IActive component on first read and caches it.
    /// </summary>
    public bool PerformingActive => (active ?? (active = GetComponent<IActive>())).Ongoing;

    private SpriteRenderer spriteRenderer;
    private SpriteMask mask;
    private Animator anim;

    public int CurrentHealth
    {
        get
        {
            return currentHealth;
        }
        set
        {
            // Once stored health is below zero, assignments are ignored. A stored zero still
            // accepts a write, and Start relies on this for the first assignment.
            if (currentHealth < 0) {
                return;
            }

            currentHealth = value;
            // Listeners get the assigned value before the clamp below; for example, with maximum
            // 5, assigning 7 reports 7 and stores 5.
            HealthUpdateHandler?.Invoke(currentHealth);

            // Any value under 1 counts as death. For example, health 1 minus 3 stores -2, fires
            // DeathHandler and the Die trigger, and blocks all later writes.
            if (currentHealth < 1) {
                DeathHandler?.Invoke();
                anim.SetTrigger("Die");
            }
            else if (currentHealth > MaximumHealth) {
                currentHealth = MaximumHealth;
            }
        }
    }

    public int MaximumHealth
    {
        get
        {
            return maximumHealth;
        }
        set
        {
            maximumHealth = value;
        }
    }

    public bool Alive => CurrentHealth > 0;

    public bool Attacking { get; set; }

    public bool CanAct { get; set; }

    private AudioSource hitAudioSource;
    private AudioSource dieAudioSource;
    [SerializeField] private AudioClip blockSound;
    [SerializeField] private AudioClip[] deathSounds;

    private float transitionDuration;
    private int blockID;

    public void TakeDamage(int amount)
    {
        if (!Alive) { 
            return;
        }

        if (Invulnerable) {

            // A hit taken while invulnerable plays a block only during an ongoing ability, and
            // only if the Animator has a Block state on layer 0; otherwise the hit is dropped
            // silently.
            if (anim.HasState(0, blockID) && PerformingActive) {
                hitAudioSource.PlayOneShot(blockSound);
                anim.SetTrigger(blockID);
            }


            return;
        }

        hitAudioSource.Play();
        ScreenShake.Singleton.StartShake(shakeDuration, shakeMagnitudes, shakeSpeed);
        // Invulnerability starts before health drops, and TakeDamageHandler fires before the
        // subtraction, so listeners react even to a lethal hit.
        StartCoroutine(InvulnerabilityCoroutine());
        StartInvulnFX();
        TakeDamageHandler?.Invoke();
        CurrentHealth -= amount;
    }

    /// <summary>
    /// Odin shows this method as an inspector button, so the flash can be triggered by hand.
    /// </summary>
    [Button]
    private void StartInvulnFX()
    {
        StartCoroutine(InvulnerabilityFlashCoroutine());
    }

    private void Start()
    {
        // The audio sources are picked by child index under the main camera, so that camera's
        // child order must keep them in these slots.
        hitAudioSource = 
            Camera.main.transform.GetChild(7).GetComponent<AudioSource>();
        dieAudioSource =
            Camera.main.transform.GetChild(8).GetComponent<AudioSource>();
        CanAct = true;
        transitionDuration = FindObjectOfType<LevelManager>().coinWorldTransitionDuration;
        GameManager.Singleton.EnterCoinRoomHandler += OnEnterCoinRoom;
        GameManager.Singleton.ExitCoinRoomHandler += OnExitCoinRoom;
        ActiveAvailable = true;
        blockID = Animator.StringToHash("Block");
        mask = GetComponentInChildren<SpriteMask>();
        mask.gameObject.SetActive(false);
        // anim is assigned before the health assignment below, which sets the Die trigger if
        // MaximumHealth is under 1.
        anim = GetComponent<Animator>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        CurrentHealth = MaximumHealth;
    }

    private void OnExitCoinRoom()
    {
        StartCoroutine(FadeCoroutine());
        StartCoroutine(WaitForCoinWorldTransition());
    }

    /// <summary>
    /// Fades every child sprite from white to clear over half of transitionDuration. It then waits
    /// until InCoinRoom differs from its value at the start, fades back and makes the active
    /// ability available again. For example, a 1 second transition fades out over 0.5 seconds and
    /// back in over 0.5 seconds.
    /// </summary>
    private IEnumerator FadeCoroutine()
    {
        float elapsed = 0;
        bool inCoinWorld = GameManager.Singleton.InCoinRoom;
        SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>();
        while (elapsed < (transitionDuration / 2)) {
            for (int i = 0; i < renderers.Length; i++) {
                renderers[i].color = Color.Lerp(Color.white, Color.clear, elapsed / (transitionDuration / 2));
            }
            elapsed += Time.deltaTime;
            yield return null;
        }

        yield return new WaitUntil(() => inCoinWorld != GameManager.Singleton.InCoinRoom);

        while (elapsed > 0) {
            for (int i = 0; i < renderers.Length; i++) {
                renderers[i].color = Color.Lerp(Color.white, Color.clear, elapsed / (transitionDuration / 2));
            }
            elapsed -= Time.deltaTime;
            yield return null;
        }

        ActiveAvailable = true;
    }

    private void OnEnterCoinRoom()
    {
        StartCoroutine(FadeCoroutine());
        StartCoroutine(WaitForCoinWorldTransition());
    }

    private void Die()
    {
        // Random.Range with ints excludes the upper bound, so every death sound can be chosen.
        dieAudioSource.PlayOneShot(deathSounds[Random.Range(0, deathSounds.Length)]);
        GameManager.Singleton.GameOver = true;
    }

    private void RefuseAction()
    {
        CanAct = false;
    }

    private void AllowAction()
    {
        CanAct = true;
    }

    private IEnumerator InvulnerabilityCoroutine()
    {
        Invulnerable = true;
        yield return new WaitForSeconds(invulnerabilityDuration);
        Invulnerable = false;
    }

    private IEnumerator InvulnerabilityFlashCoroutine()
    {
        if (!spriteRenderer) {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        mask.sprite = spriteRenderer.sprite;
        mask.gameObject.SetActive(true);
        // The flash starts from plain white rather than the current tint, and the lookup above
        // covers a call made before Start has set spriteRenderer.
        Color origColor = Color.white;
        float elapsed = 0;
        float progress = 0;


        while (elapsed < takeDamageFlashDuration) {
            progress = Mathf.Clamp01(elapsed / takeDamageFlashDuration);
            mask.sprite = spriteRenderer.sprite;
            yield return null;
            elapsed += Time.deltaTime;
        }

        mask.gameObject.SetActive(false);

        for (int i = 0; i < invulnerabilityFlashCount; i++) {
            elapsed = 0;
            progress = 0;
            while (elapsed < (invulnerabilityFlashDuration / 2)) {
                progress = Mathf.Clamp01(elapsed / (invulnerabilityFlashDuration / 2));
                spriteRenderer.color = Color.Lerp(origColor, invulnerabilityFlashColor, progress);
                yield return null;
                elapsed += Time.deltaTime;
            }
            while (elapsed > 0) {
                progress = Mathf.Clamp01(elapsed / (invulnerabilityFlashDuration / 2));
                spriteRenderer.color = Color32.Lerp(origColor, invulnerabilityFlashColor, progress);
                yield return null;
                elapsed -= Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Blocks actions until the coin room flag flips. OnEnterCoinRoom and OnExitCoinRoom both start
    /// it together with FadeCoroutine, so both coroutines wait for the same change.
    /// </summary>
    private IEnumerator WaitForCoinWorldTransition()
    {
        RefuseAction();
        bool inCoinWorld = GameManager.Singleton.InCoinRoom;
        yield return new WaitUntil(()=> inCoinWorld != GameManager.Singleton.InCoinRoom);
        AllowAction();
    }

    /// <summary>
    /// Removes the GameManager subscriptions made in Start.
    /// </summary>
    private void OnDestroy()
    {
        GameManager.Singleton.EnterCoinRoomHandler -= OnEnterCoinRoom;
        GameManager.Singleton.ExitCoinRoomHandler -= OnExitCoinRoom;
    }
}
