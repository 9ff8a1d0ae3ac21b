/*
 * Moves a lava surface that rises steadily toward the top of heightRange and kills the player on
 * contact. Each player jump pushes it down by reduceAmount, a respawn lowers it to the bottom, and
 * a game over freezes it. The reducing flag is shared by these paths: while it is set, Update
 * stops climbing and the trigger ignores the player. Only one lowering coroutine runs at a time,
 * since each start stops the previous one.
 */
using System.Collections;
using UnityEngine;

public class Lava : MonoBehaviour
{
    [SerializeField]
    private float climbSpeed;
    [SerializeField]
    private Vector2 heightRange;
    private Transform playerTransform;
    private PlayerMovement playerMovement;
    [SerializeField]
    private float reduceAmount;
    [SerializeField]
    private float reduceSpeed;
    private Coroutine reduceCoroutine;
    private bool reducing;

    private LevelManager levelManager;
    #region Unity Methods
    // Start is called before the first frame update
    void Start()
    {
        levelManager = FindObjectOfType<LevelManager>();

        GameManager.Singleton.GameOverUpdateHandler += OnGameOver;
        levelManager.SpawnHandler += OnSpawn;
    }

    private void OnGameOver(bool obj)
    {
        if (reduceCoroutine != null)
        {
            StopCoroutine(reduceCoroutine);
        }
        // With reducing left set and no coroutine to clear it, climbing and contact kills stay off
        // until the next spawn.
        reducing = true;
    }

    private void OnSpawn(Transform obj)
    {
        reducing = false;
        playerTransform = obj;
        playerMovement = playerTransform.GetComponent<PlayerMovement>();
        playerMovement.JumpEvent += Reduce;

        if (reduceCoroutine != null)
        {
            StopCoroutine(reduceCoroutine);
        }
        reduceCoroutine = StartCoroutine(ResetCoroutine());
    }

    public void ResetLava()
    {
        if (reduceCoroutine != null)
        {
            StopCoroutine(reduceCoroutine);
        }
        reduceCoroutine = StartCoroutine(ResetCoroutine());
    }

    // Update is called once per frame
    void Update()
    {
        if (playerTransform == null || reducing)
            return;
        // Height is turned into a fraction of heightRange, advanced by climbSpeed per second and
        // mapped back, with Lerp clamping the fraction to 0..1. With range 0 to 10, y 5,
        // climbSpeed 0.1 and a 0.02 s frame, 0.5 becomes 0.502 and y becomes 5.02.
        float currentScrollPercent = (transform.position.y - heightRange.x) / (heightRange.y - heightRange.x);
        transform.position = Vector2.Lerp(new Vector2(transform.position.x, heightRange.x), new Vector2(transform.position.x, heightRange.y), currentScrollPercent + climbSpeed * Time.deltaTime);
    }
    #endregion
    private void OnTriggerEnter2D(Collider2D coll)
    {
        if (reducing)
            return;
        if (coll.CompareTag("Player"))
        {
            coll.GetComponent<Rigidbody2D>().gravityScale = 0.75f;
            coll.GetComponent<IDamageable>().CurrentHealth = -1;
        }
    }

    private void Reduce()
    {
        // StartCoroutine cannot start on an inactive object, so jumps while the lava is inactive
        // are ignored.
        if(!gameObject.activeInHierarchy)
            return;
        if(reduceCoroutine != null)
        {
            StopCoroutine(reduceCoroutine);
        }
        reduceCoroutine = StartCoroutine(ReduceCoroutine());
    }

    IEnumerator ReduceCoroutine()
    {
        reducing = true;
        Vector2 origPos = transform.position;
        // Stops after dropping reduceAmount below the starting height or on reaching the bottom,
        // whichever comes first.
        while((origPos.y - transform.position.y < reduceAmount) && transform.position.y > heightRange.x)
        {
            float currentScrollPercent = (transform.position.y - heightRange.x) / (heightRange.y - heightRange.x);
            transform.position = Vector2.Lerp(new Vector2(transform.position.x, heightRange.x), new Vector2(transform.position.x, heightRange.y), currentScrollPercent - reduceSpeed * Time.deltaTime);
            yield return null;
        }
        reducing = false;
    }
    #region Supporting Methods

    private void OnDestroy()
    {
        GameManager.Singleton.GameOverUpdateHandler -= OnGameOver;
        levelManager.SpawnHandler -= OnSpawn;

    }
    private IEnumerator ResetCoroutine()
    {
        reducing = true;
        Vector2 origPos = transform.position;
        // Lerp clamps at heightRange.x, so the height reaches the bottom exactly and the loop
        // ends.
        while ((transform.position.y > heightRange.x))
        {
            float currentScrollPercent = (transform.position.y - heightRange.x) / (heightRange.y - heightRange.x);
            transform.position = Vector2.Lerp(new Vector2(transform.position.x, heightRange.x), new Vector2(transform.position.x, heightRange.y), currentScrollPercent - reduceSpeed * Time.deltaTime);
            yield return null;
        }
        reducing = false;
    }
    #endregion
}
