/*
 * Damages each collider tagged Enemy that enters its trigger by a fixed amount, and when disabled
 * restores its starting local position and default sprite and re-enables the parent's renderer, so
 * it is in the same state for the next use.
 */
using UnityEngine;

public class Boomerang : MonoBehaviour
{
    [SerializeField] private int damage;
    [SerializeField] private SpriteRenderer parentRenderer;
    private SpriteRenderer spriteRenderer;
    [SerializeField] private Sprite defaultSprite;
    [SerializeField] private Vector3 startPos;
    private Animator animator;
    private int id;
    // Start is called before the first frame update
    private void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        animator = transform.parent.GetComponent<Animator>();
        id = Animator.StringToHash("Reset");
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Enemy"))
        {
            // Every collider tagged Enemy must carry an IDamageable component here.
            collision.GetComponent<IDamageable>().TakeDamage(damage);
        }
    }

    private void OnDisable()
    {
        transform.localPosition = startPos;
        spriteRenderer.sprite = defaultSprite;
        parentRenderer.enabled = true;
    }
}
