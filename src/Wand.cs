using UnityEngine;

public class Wand : MonoBehaviour, IWeapon
{
    [SerializeField] private int damage;
    [SerializeField] private int projectileDamage;
    [SerializeField] private int range;
    [SerializeField] private LayerMask affectedLayers;
    [SerializeField] private WandProjectile projectile;
    [SerializeField] private Transform spawnPosition;

    public int Damage => damage;

    public int Range => range;

    public void OnAttack()
    {
        var hit = Physics2D.BoxCast(transform.position, new Vector2(.1f, .5f), 0, Vector2.right, range, affectedLayers);
        if (hit.collider != null)
        {
            IDamageable enemy = hit.collider.GetComponent<IDamageable>();
            enemy.TakeDamage(damage);
        }
    }

    public void OnAltAttack()
    {

    }

    //release launch projectile from casting stick
    public void Launch()
    {
        WandProjectile projectileClone = Instantiate(projectile, spawnPosition.position, Quaternion.identity);
        projectileClone.Initialize(projectileDamage);
    }
}
