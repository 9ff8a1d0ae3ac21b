/*
 * Kills the first enemy found within 10 units straight above this tile, setting its health to -1
 * when that collider carries an IDamageable.
 */
using UnityEngine;

public class PlatedTile : MonoBehaviour
{
    [SerializeField] private LayerMask enemyLayers = default;

    public void KillEnemiesAboveTile()
    {
        RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.up, 10f, enemyLayers);
        if(hit.collider == null)
        {
            return;
        }

        IDamageable enemyDamageable = hit.collider.GetComponent<IDamageable>();
        if(enemyDamageable != null)
        {
            enemyDamageable.CurrentHealth = -1;
        }
    }
}
