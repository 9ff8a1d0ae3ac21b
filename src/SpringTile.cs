using System.Collections;
using UnityEngine;
///<summary>
/// Handles the logic behind the spring tile.
///</summary>

public class SpringTile : MonoBehaviour, ITrap
{
    public Sprite launchSprite;
    private Animator animator;
    private SpriteRenderer spriteRenderer;
    [SerializeField] private AnimationCurve launchCurve;
    [SerializeField] private float launchDuration;
    [SerializeField] private float launchHeight;
    [SerializeField] private Vector2Int launchDistanceRange;
    private bool launched;
    [SerializeField] private float actDelay;
    [SerializeField] private LayerMask tileLayers;

    public bool Active { get; set; }
    public int audioIndex;
    private AudioSource audioSource;

    /// <summary>
    /// Grab animator component & set the spring to be active.
    /// </summary>
    private void Start()
    {
        audioSource = Camera.main.transform.GetChild(audioIndex).GetComponent<AudioSource>();
        Active = true;
        animator = GetComponentInParent<Animator>();
        spriteRenderer = GetComponentInParent<SpriteRenderer>();
    }

    /// <summary>
    /// When the player has collided on the spring launch them up into the air using a custom curve.
    /// </summary>
    /// <param name="collision">The object the player is colliding with</param>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!Active) return;
        if (collision.CompareTag("Player") && !launched)
        {
            StartCoroutine(RenablePlayerControl(collision.GetComponent<PlayerManager>()));
            animator.SetTrigger("Launch");
            launched = true;
            StartCoroutine(Extensions.AnimationDelay(launchSprite, () =>
            {
                Launch(collision.transform);
            }, spriteRenderer));
        }
    }

    private void Launch(Transform player)
    {
        audioSource.Play();
        player.GetComponent<PlayerMovement>().CancelJump();
        StartCoroutine(JumpCoroutine(player));
    }

    /// <summary>
    /// Take the curve and apply it to the player transform.
    /// </summary>
    /// <param name="playerTransform">The player's transform to launch</param>
    /// <returns></returns>
    private IEnumerator JumpCoroutine(Transform playerTransform)
    {
        Vector2 originalPosition = playerTransform.position;
        int distance = Random.Range(launchDistanceRange.x, launchDistanceRange.y + 1);
        float elapsed = 0;
        FindObjectOfType<LevelCreator>().GenerateTiles(distance);

        while (elapsed < launchDuration)
        {
            float progress = Mathf.Clamp01(elapsed / launchDuration);

            // If we reach the last 20% of the jump, check if there is ground 0.52 below,
            // if we have found ground, break the loop
            if (progress > 0.8f)
            {
                if (Physics2D.Raycast(playerTransform.position, Vector2.down, 0.52f, tileLayers).collider != null) break;
            }

            float horizontal = progress * distance;
            float vertical = launchCurve.Evaluate(progress) * launchHeight;
            playerTransform.position = originalPosition + new Vector2(horizontal, vertical);
            elapsed += Time.deltaTime;
            yield return null;
        }
        playerTransform.position = new Vector3(Mathf.RoundToInt(playerTransform.position.x), playerTransform.position.y);
        GameManager.Singleton.DistanceTravelled += 1;
    }

    /// <summary>
    /// Renables player control after a given amount of time.
    /// </summary>
    /// <param name="playerManager">The player that needs to control reenabled</param>
    /// <returns></returns>
    private IEnumerator RenablePlayerControl(PlayerManager playerManager)
    {
        playerManager.CanAct = false;
        yield return new WaitForSeconds(actDelay);
        playerManager.CanAct = true;
    }
}
