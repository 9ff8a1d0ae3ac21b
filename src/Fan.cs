/*
 * Unity weapon with two attacks: the main attack casts a 2D ray to the right, up to range, against
 * the chosen layers and damages the first hit collider; the alternate attack spawns a projectile
 * at an offset and sends it right.
 */
using UnityEngine;

public class Fan : MonoBehaviour, IWeapon
{
    [SerializeField] private int damage;
    public int Damage { get { return damage; } }

    [SerializeField] private int range;
    public int Range { get { return range; } }

    [SerializeField] private LayerMask affectedLayers;

    [SerializeField] private Projectile slashProjectile;
    /// <summary>
    /// World-space offset added to the weapon's position; it ignores rotation and facing.
    /// </summary>
    [SerializeField] private Vector2 slashPosition;

    public void OnAltAttack()
    {
        Projectile _slashProjectile = Instantiate(slashProjectile, (Vector2)transform.position + slashPosition, Quaternion.identity);
        _slashProjectile.Initialize(Vector2.right);
    }

    public void OnAttack()
    {
        RaycastHit2D objectHit = Physics2D.Raycast(transform.position, Vector2.right, range, affectedLayers);

        if (objectHit.collider != null)
        {
            // A hit without an IDamageable component takes no damage.
            IDamageable damageable = objectHit.collider.GetComponent<IDamageable>();
            if (damageable != null)
                damageable.TakeDamage(damage);
        }
    }
}
