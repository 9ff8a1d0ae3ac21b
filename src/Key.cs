/*
 * Pickup for the level key that greys itself out and turns off its collider while the GameManager
 * reports the key as held. Start syncs to the current CollectedKey value and subscribes to
 * KeyUpdateHandler; OnDestroy unsubscribes.
 */
using UnityEngine;

public class Key : Pickup
{
    private SpriteRenderer spriteRenderer;
    [SerializeField]
    private Color disabledColor;

    private bool active;
    private Collider2D coll;

    /// <summary>
    /// The setter touches spriteRenderer and coll, so Start fetches both before setting Active.
    /// </summary>
    public bool Active { get => active; set { active = value; spriteRenderer.color = active ? Color.white : disabledColor; coll.enabled = active; } }

    private void Start()
    {
        coll = GetComponent<Collider2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        Active = !GameManager.Singleton.CollectedKey;
        
        GameManager.Singleton.KeyUpdateHandler += Singleton_KeyUpdateHandler;
    }

    private void OnDestroy()
    {
        // Skips unsubscribing when no GameManager singleton exists, as can happen during shutdown.
        if (GameManager.Singleton != null)
        {
            GameManager.Singleton.KeyUpdateHandler -= Singleton_KeyUpdateHandler;
        }
    }

    private void Singleton_KeyUpdateHandler(bool hasKey)
    {
        Active = !hasKey;
    }

    protected override void OnTriggerEnter2D(Collider2D coll)
    {
        if (!coll.CompareTag("Player") && !coll.CompareTag("Net"))
            return;
        
        if (useFx != null)
            Instantiate(useFx, transform.position, Quaternion.identity);

        // Destroy takes effect at the end of the frame, so the line after it still runs.
        Destroy(gameObject);
        GameManager.Singleton.CollectedKey = true;
    }
}
