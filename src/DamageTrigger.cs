/*
 * Passes the damage amount set through Initialize to any IDamageable on a Player-tagged collider
 * entering this trigger.
 */
using UnityEngine;

public class DamageTrigger : MonoBehaviour
{
    private int damage;

    public void Initialize(int damageAmount)
    {
        damage = damageAmount;
    }
    
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.CompareTag("Player"))
            return;

        IDamageable dmg = other.GetComponent<IDamageable>();
        if (dmg != null)
        {
            dmg.TakeDamage(damage);
        }
    }
}
