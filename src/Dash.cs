/*
 * Dash ability: StartActive picks a landing point on the first tile found at or beyond
 * dashDistance columns to the right. DashCoroutine then kills an enemy there, fires the jump event
 * once per unit of dashDistance, and slides the player to that point over dashDuration.
 * BeginActive and CompleteActive switch the rigidbody into and out of kinematic, zero-velocity
 * mode, and the active flag they share backs Ongoing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(PlayerManager))]
public class Dash : MonoBehaviour, IActive
{
    [SerializeField] private int dashDistance = default;
    [SerializeField] private LayerMask tileLayers = default;
    private Vector2 dashLocation;
    [SerializeField] private float dashDuration = default;
    private bool active;
    private Animator anim;
    private PlayerMovement movement;
    new private Rigidbody2D rigidbody;
    [SerializeField] private LayerMask enemyLayers = default;
    [SerializeField] private Sprite icon = default;

    public bool Ongoing => active;
    public bool Toggle => false;
    public Sprite Icon => icon;


    // Start is called before the first frame update
    void Start()
    {
        rigidbody = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();
        movement = GetComponent<PlayerMovement>();
    }

    public void BeginActive()
    {
        rigidbody.isKinematic = true;
        rigidbody.velocity = Vector2.zero;

        active = true;
    }

    public void StartActive()
    {
        active = true;
        
        int offset = dashDistance;

        // The ray starts 100 units below the player and runs 200 up, so it finds the lowest tile
        // in the player's column; a trap on that tile is switched off.
        RaycastHit2D hit = Physics2D.Raycast((Vector2)transform.position + new Vector2(0f, -100f), Vector2.up, 200f, tileLayers);

        if(hit.collider != null)
        {
            ITrap trap = hit.collider.GetComponent<ITrap>();
            if(trap != null)
            {
                trap.Active = false;
            }
        }

        RaycastHit2D landingHit;

        // Checks one column per pass, starting dashDistance units to the right: with dashDistance
        // 3, an empty column at +3 and a tile at +4, the landing tile is the one at +4.
        do
        {
            landingHit = Physics2D.Raycast((Vector2)transform.position + new Vector2(offset, -10f), Vector2.up, 20f, tileLayers);
            offset++;
        } while (landingHit.collider == null);

        dashLocation = (Vector2)landingHit.collider.transform.position + Vector2.up * 1.25f;

        StartCoroutine(DashCoroutine());
    }

    public void EndActive()
    {

    }

    public void CompleteActive()
    {
        active = false;
        rigidbody.velocity = Vector2.zero;
        rigidbody.isKinematic = false;
    }

    private IEnumerator DashCoroutine()
    {
        Collider2D coll = Physics2D.OverlapBox(dashLocation, new Vector2(0.5f, 100f), 0f, enemyLayers);
        if(coll != null)
        {
            IDamageable damageable = coll.GetComponent<IDamageable>();
            if(damageable != null)
            {
                damageable.CurrentHealth = -1;
            }
        }

        float elapsed = 0f;

        Vector2 origPos = transform.position;
        
        for (int i = 0; i < dashDistance; i++)
        {
            movement.InvokeJumpEvent();
        }

        while (elapsed < dashDuration)
        {
            elapsed += Time.deltaTime;
            transform.position = Vector3.Lerp(origPos, dashLocation, Mathf.Clamp01(elapsed / dashDuration));
            yield return null;
        }

        // Distance travelled grows by dashDistance, not by the number of columns the search
        // actually moved.
        anim.SetTrigger("End Active");
        GameManager.Singleton.DistanceTravelled += dashDistance;
    }
}
