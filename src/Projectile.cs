/*
 * Straight-flying projectile: Initialize must run first to record the start point, face the
 * projectile along the direction and set its velocity. It explodes on entering a trigger in
 * affectedLayers, or after travelling maxDistance.
 */
using UnityEngine;

public class Projectile : MonoBehaviour
{
    [SerializeField] private float speed = default;
    [SerializeField] private int damage = default;
    [SerializeField] private LayerMask affectedLayers = default;

    new private Rigidbody2D rb2d;

    [SerializeField] private GameObject collisionFx = default;

    [SerializeField] private float maxDistance = default;
    private Vector2 originalPosition;

    public void Initialize(Vector2 direction)
    {
        originalPosition = transform.position;
        rb2d = GetComponent<Rigidbody2D>();
        transform.right = direction;
        rb2d.velocity = direction.normalized * speed;
    }

    private void Update()
    {
        if(((Vector2)transform.position - originalPosition).magnitude > maxDistance)
        {
            OnHitDamageable();
        }
    }

    private void OnTriggerEnter2D(Collider2D coll)
    {
        // OR-ing in the layer's bit leaves the mask unchanged only when that bit is already set:
        // with mask 0b0100 and layer 2, 0b0100 | 0b0100 equals the mask.
        if ((affectedLayers | (1 << coll.gameObject.layer)) == affectedLayers)
        {
            IDamageable damageable = coll.GetComponent<IDamageable>();
            if (damageable != null)
            {
                damageable.TakeDamage(damage);
            }
            OnHitDamageable();
        }
    }

    private void OnHitDamageable()
    {
        Instantiate(collisionFx, transform.position, Quaternion.identity);
        Destroy(gameObject);
    }
}
