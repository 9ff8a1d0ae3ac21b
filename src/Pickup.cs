/*
 * A collectible that bobs in place. When a collider tagged Player or Net touches it, it adds coins
 * to the game total (doubled for Net) and health to the current player, spawns an optional effect
 * and removes itself. The player reference is found on Awake and replaced on each spawn event.
 */
using System.Collections;
using UnityEngine;

public class Pickup : MonoBehaviour
{
    public int coinValue;
    [SerializeField] private int healthValue;
    [SerializeField] protected float hoverTime;
    [SerializeField] protected float hoverMaxHeight;
    [SerializeField] protected GameObject useFx;

    protected PlayerManager player;

    private Vector2 startPosition;

    protected void Awake()
    {
        player = FindObjectOfType<PlayerManager>();
        FindObjectOfType<LevelManager>().SpawnHandler += (t) => { player = t.GetComponent<PlayerManager>(); };
        startPosition = transform.localPosition;
    }

    private void OnEnable()
    {
        if (hoverTime > 0)
        {
            StartCoroutine(Hover());
        }
    }

    protected IEnumerator Hover()
    {
        var origPosition = startPosition;
        float elapsedTime = 0;

        while (hoverTime > Mathf.Epsilon)
        {
            // sin/2 + 0.5 maps to 0..1, so the pickup swings between its start and hoverMaxHeight
            // above it. One full cycle takes 2π × hoverTime seconds, about 6.3 s for hoverTime 1.
            transform.localPosition = Vector2.Lerp(origPosition, origPosition + Vector2.up * hoverMaxHeight, Mathf.Sin(elapsedTime / hoverTime) / 2f + 0.5f);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
    }

    protected virtual void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player") || collision.CompareTag("Net"))
        {
            GameManager.Singleton.CollectedCoins += collision.CompareTag("Net") ? coinValue * 2 : coinValue;
            player.CurrentHealth += healthValue;
            if (useFx != null)
            {
                Instantiate(useFx, transform.position, Quaternion.identity);
            }
            Destroy(gameObject);
        }
    }
}
