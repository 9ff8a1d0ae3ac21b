using UnityEngine;

public class NormalWeapon : MonoBehaviour, IWeapon
{
    [SerializeField] private int damage;
    [SerializeField] private int range;
    [SerializeField] private LayerMask affectedLayers;

    public int Damage => damage;

    public int Range => range;

    public void OnAttack()
    {
        var hit = Physics2D.BoxCast(transform.position, new Vector2(.1f, .5f), 0, Vector2.right, range, affectedLayers);
        if (hit.collider != null)
        {
            Debug.Log(hit.collider.gameObject.name);
            IDamageable enemy = hit.collider.GetComponent<IDamageable>();
            enemy.TakeDamage(damage);
        }
    }

    public void OnAltAttack()
    {
        var hit = Physics2D.BoxCast(transform.position, new Vector2(.1f, .5f), 0, Vector2.right, range, affectedLayers);
        if (hit.collider != null)
        {
            IDamageable enemy = hit.collider.GetComponent<IDamageable>();
            enemy.TakeDamage(damage);
        }
    }
}
