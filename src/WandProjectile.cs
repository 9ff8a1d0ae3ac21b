using UnityEngine;

public class WandProjectile : MonoBehaviour
{
    private int damage;
    [SerializeField] private GameObject hitFx;
    [SerializeField] private GameObject mask;
    [SerializeField] private float maskDuration;

    [SerializeField] private float maxDuration;

    [SerializeField] private float flySpeed;

    public void Initialize(int damage)
    {
        this.damage = damage;
        Destroy(gameObject, maxDuration);
        Destroy(mask, maskDuration);
        GetComponent<Rigidbody2D>().velocity = Vector2.right * flySpeed;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.collider.CompareTag("Player"))
            return;

        var enemy = collision.collider.GetComponent<IDamageable>();

        if (enemy != null)
        {
            enemy.TakeDamage(damage);
        }

        if (hitFx != null)
        {
            Instantiate(hitFx, collision.GetContact(0).point, Quaternion.identity);
        }

        Destroy(gameObject);

    }
}
