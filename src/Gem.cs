/*
 * Pickup that marks the gem collected on the GameManager when the player or net touches it, then
 * destroys itself.
 */
using UnityEngine;

public class Gem : Pickup
{
    protected override void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.CompareTag("Player") || coll.CompareTag("Net"))
        {
            GameManager.Singleton.CollectedGem = true;
            if (useFx != null)
                Instantiate(useFx, transform.position, Quaternion.identity);
            
            Destroy(gameObject);
        }
    }
}
