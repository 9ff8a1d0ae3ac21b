/*
 * Takes a trap on the tile just right of the player out of action for a while and marks the tile
 * with a slime effect. BeginActive must run before EndActive, because it finds the LevelCreator
 * transform that the trap search uses.
 */
using UnityEngine;
using System.Collections;

public class Slime : MonoBehaviour, IActive
{
    private bool active;
    [SerializeField] private float deactivationDuration;
    [SerializeField] private GameObject slimeFx;
    [SerializeField] private LayerMask tileLayers;
    [SerializeField] private Sprite icon;
    private Transform levelGenerator;

    public Sprite Icon => icon;
    public bool Toggle => false;
    public bool Ongoing => active;

    public void StartActive()
    {
        BeginActive();
    }

    public void BeginActive()
    {
        active = true;
        levelGenerator = FindObjectOfType<LevelCreator>().transform;
    }

    public void EndActive()
    {
        // Casts a 20-unit ray upward, starting 10 units below the player and one unit to the
        // right.
        RaycastHit2D raycastHit = Physics2D.Raycast((Vector2)transform.position + new Vector2(1, -10), Vector2.up,
                                  20, tileLayers);

        ITrap trap = null;

        if (raycastHit.collider != null) {
            trap = raycastHit.collider.GetComponentInChildren<ITrap>();
            // Falls back to searching the tile's siblings under its parent, unless that parent is
            // the level root itself.
            if (trap == null && raycastHit.collider.transform.parent != levelGenerator.transform) {
                trap = raycastHit.collider.transform.parent.GetComponentInChildren<ITrap>();
            }
        }

        if (raycastHit.collider == null) {
            return;
        }

        StartCoroutine(DeactivateTrap(trap, raycastHit.collider.transform, 
                       (Vector2)raycastHit.collider.transform.position + Vector2.up * 0.25f));
    }

    public void CompleteActive()
    {
        active = false;
    }

    private IEnumerator DeactivateTrap(ITrap trap, Transform tileTransform, Vector2 position)
    {
        if (trap != null) {
            trap.Active = false;
        }

        // The effect is parented to the tile, so it goes away if the tile is destroyed first,
        // which the null check below accounts for.
        GameObject slime = Instantiate(slimeFx, position, Quaternion.identity, tileTransform);

        yield return new WaitForSeconds(deactivationDuration);

        if (slime != null) {
            Destroy(slime);
        }

        // The trap is turned back on only if its tile still exists.
        if (trap != null && tileTransform != null) {
            trap.Active = true;
        }
    }
}
