/*
 * Runs one enemy: it tracks health, takes hits, starts a repeating attack animation once the
 * player comes within horizontal range, and plays death effects before removing itself. Start
 * finds the player, the level manager and two audio sources on the main camera. A respawn from the
 * level manager swaps in the new player and stops the attack, so detection starts over. Health
 * changes go through CurrentHealth, which clamps, calls Die below 1 and raises
 * HealthUpdateHandler. The object is destroyed by the OnDeath animation event, or in OnDisable if
 * it is already dead.
 */
using System;
using System.Collections;
using UnityEngine;
using Sirenix.OdinInspector;
public class Enemy : MonoBehaviour, IDamageable
{

    public enum EnemyType { Bat, Slime, Shroom};
    public EnemyType enemyType;
    // Delegates and events
    public event Action<int> HealthUpdateHandler;

    // Private variables with inspector access
    [TabGroup("Stats")]
    [ReadOnly]
    private int currentHealth;
    [TabGroup("Stats")]
    [SerializeField]
    private int maxHealth;
    [TabGroup("Attack")]
    [SerializeField]
    private int attackDamage;
    [TabGroup("Attack")]
    [SerializeField]
    private int attackRange;
    [TabGroup("Attack")]
    [SerializeField]
    private float attackDelay;
    [TabGroup("Attack")]
    [SerializeField]
    private float attackInterval;
    [TabGroup("Attack")]
    [SerializeField]
    private LayerMask affectedLayers;
    [TabGroup("Screen Shake")]
    [SerializeField]
    private float shakeDuration;
    [TabGroup("Screen Shake")]
    [SerializeField]
    private Vector2 shakeMagnitudes;
    [TabGroup("Screen Shake")]
    [SerializeField]
    private float shakeSpeed;

    // Private variables
    private AudioSource enemyHitSource;
    private AudioSource enemyDieSource;
    private Transform playerTransform;
    private Animator anim;
    private int hitID;
    private int dieID;
    private int attackID;
    private bool detected;
    private Coroutine attackCoroutine;
    private LevelManager levelManager;


    #region propterties
    /// <summary>
    /// Values below 1 call Die, and values above MaximumHealth are clamped; the event fires with
    /// the stored value in either case, so with a maximum of 3, setting 5 stores 3 and raises 3.
    /// </summary>
    public int CurrentHealth
    {
        get => currentHealth;
        set
        {
            currentHealth = value;
            if(currentHealth < 1)
            {
                Die();
            }
            else if(currentHealth > MaximumHealth)
            {
                currentHealth = MaximumHealth;
            }
            HealthUpdateHandler?.Invoke(currentHealth);
        }
    }
    public int MaximumHealth
    {
        get => maxHealth;
        set => maxHealth = value;
    }
    #endregion
    #region Unity Methods
    // Start is called before the first frame update
    void Start()
    {
        // Going through the setter raises HealthUpdateHandler with the full starting health.
        CurrentHealth = MaximumHealth;
        GameObject t = GameObject.FindGameObjectWithTag("Player");
        if (t != null)
        {
            playerTransform = t.transform;
        }
        levelManager = FindObjectOfType<LevelManager>();
        levelManager.SpawnHandler += OnPlayerSpawn;

        // The hit and death sounds come from the main camera's second and third children, so that
        // hierarchy must exist when Start runs.
        enemyHitSource = Camera.main.transform.GetChild(1).GetComponent<AudioSource>();
        enemyDieSource = Camera.main.transform.GetChild(2).GetComponent<AudioSource>();

        hitID = Animator.StringToHash("Hit");
        dieID = Animator.StringToHash("Die");
        attackID = Animator.StringToHash("Attack");

        anim = GetComponentInChildren<Animator>();
    }

    /// <summary>
    /// A dead enemy is still removed if it is disabled before the death animation reaches OnDeath.
    /// </summary>
    private void OnDisable()
    {
        if(CurrentHealth < 1) // Check if we died, and destroy this gameObject.
        {
            GameObject.Destroy(gameObject);
        }
    }

    void OnPlayerSpawn(Transform t)
    {
        playerTransform = t;
        // Stopping the attack and clearing detected lets Update find the new player from scratch.
        if(attackCoroutine != null)
        {
            StopCoroutine(attackCoroutine);
        }
        detected = false;
    }

    public void TakeDamage(int amount)
    {
        // A dead enemy ignores further hits, so the sound, shake and Die are not repeated.
        if (CurrentHealth < 1)
            return;
        enemyHitSource.Play();
        // The subtraction goes through the setter, so a hit that leaves health below 1 runs Die
        // before the shake and hit trigger below.
        CurrentHealth -= amount;
        ScreenShake.Singleton.StartShake(shakeDuration, shakeMagnitudes, shakeSpeed);
        anim.SetTrigger(hitID);
    }

    // Update is called once per frame
    void Update()
    {
        // Detection happens once: after the player is in range, Update stops checking until
        // OnPlayerSpawn clears detected.
        if (playerTransform == null || detected)
            return;
        // Only horizontal distance counts, so a player directly above or below is detected at any
        // height.
        if(Mathf.Abs(playerTransform.position.x - transform.position.x) <= attackRange)
        {
            detected = true;
            attackCoroutine = StartCoroutine(AttackCoroutine());
        }

    }

    IEnumerator AttackCoroutine()
    {
        // The first attack waits attackDelay, then the Attack trigger repeats every attackInterval
        // until the coroutine is stopped or the object is gone.
        yield return new WaitForSeconds(attackDelay);
        while(true)
        {
            anim.SetTrigger(attackID);
            yield return new WaitForSeconds(attackInterval);
        }
    }

    void Die()
    {
        // Zero gravity and a disabled collider keep the body from falling and stop further
        // collisions while the death animation plays.
        if(GetComponent<Rigidbody2D>() != null)
        {
            GetComponent<Rigidbody2D>().gravityScale = 0;
        }
        GetComponent<Collider2D>().enabled = false;
        enemyDieSource.Play();
        anim.SetTrigger(dieID);


        // Achievement progress goes up by one per kill, only while the local user is signed in;
        // each callback only logs whether the increment succeeded.
        if (Social.localUser.authenticated)
        {
            switch (enemyType)
            {
                case EnemyType.Bat:
                    GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement("ACHIEVEMENT_ID_BAT", 1, (bool success) =>
                    {
                        Debug.Log(" fly swatter Increment: " + success);
                    });
                    break;
                case EnemyType.Slime:
                    GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement("ACHIEVEMENT_ID_SLIME", 1, (bool success) =>
                    {
                        Debug.Log(" splashy Increment: " + success);

                    });
                    break;
                case EnemyType.Shroom:
                    GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement("ACHIEVEMENT_ID_SHROOM", 1, (bool success) =>
                    {
                        Debug.Log(" fun guy Increment: " + success);

                    });
                    break;
                default:
                    break;
            }
        }
    }

    // Called by an animation event
    void OnDeath()
    {
        GameObject.Destroy(gameObject);
    }

    /// <summary>
    /// Unsubscribing keeps the level manager from calling into a destroyed enemy on the next spawn.
    /// </summary>
    private void OnDestroy()
    {
        levelManager.SpawnHandler -= OnPlayerSpawn;
    }

    /// <summary>
    /// Hits the first IDamageable found in a square of side attackRange placed left of the enemy:
    /// with attackRange 4 the box is centred 2 units left and spans 4 by 4, from the enemy's x
    /// minus 4 up to its x. Only one target takes attackDamage, even when several overlap.
    /// </summary>
    void Attack()
    {
        Collider2D[] collider2Ds = Physics2D.OverlapBoxAll((Vector2)transform.position + Vector2.left * (attackRange / 2f), attackRange * Vector2.one, 0, affectedLayers);
        IDamageable damageable = null;
        foreach (Collider2D c in collider2Ds)
        {
            damageable = c.GetComponent<IDamageable>();
            if(damageable != null)
            {
                break;
            }
        }
        if (damageable == null)
            return;
        damageable.TakeDamage(attackDamage);
    }

    /// <summary>
    /// Touching the player deals a fixed 1 damage, separate from attackDamage, and a dead enemy
    /// deals none.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (CurrentHealth <= 0)
            return;
        if (collision.CompareTag("Player"))
        {
            collision.GetComponent<IDamageable>().TakeDamage(1);
        }
           
    }
    #endregion
}
