/*
 * A toggle ability that makes the player invulnerable while it is on, so TakeDamage turns hits
 * into blocks during it.
 */
using UnityEngine;

[RequireComponent(typeof(PlayerManager))]
public class Shield : MonoBehaviour, IActive
{
    private PlayerManager playerManager;
    private bool active;
    [SerializeField] private Sprite icon;
    private Animator playerAnim;

    public bool Ongoing => active;

    public bool Toggle => true;

    public Sprite Icon => icon;

    private void Start()
    {
        active = false;
        playerManager = GetComponent<PlayerManager>();
        playerAnim = GetComponent<Animator>();
    }

    public void BeginActive()
    {
        // Clears any queued Block trigger so an earlier block does not play when the shield
        // starts.
        playerAnim.ResetTrigger("Block");
        active = true;
    }

    public void StartActive()
    {
        playerAnim.ResetTrigger("Block");
        active = true;
        playerManager.Invulnerable = true;
    }

    public void EndActive()
    {
    }

    public void CompleteActive()
    {
        // Clears the invulnerability set in StartActive.
        playerManager.Invulnerable = false;
        active = false;
    }
}
