/*
 * Sets the parent Animator's Within flag each frame to whether the player is within range units
 * horizontally, switching to each new PlayerManager the LevelManager spawns.
 */
using UnityEngine;

public class KeyTrigger : MonoBehaviour
{
    private Animator anim;
    [SerializeField]
    private float range;
    private PlayerManager playerManager;

    /// <summary>
    /// With range 2 and this object at x 10, a player anywhere from x 8 to x 12 counts as within; a
    /// null player counts as outside.
    /// </summary>
    private bool PlayerWithin => playerManager != null && playerManager.transform.position.x + range >= transform.position.x && playerManager.transform.position.x - range <= transform.position.x;

    private void Start()
    {
        playerManager = FindObjectOfType<PlayerManager>();
        FindObjectOfType<LevelManager>().SpawnHandler += (t) => playerManager = t.GetComponent<PlayerManager>();
        anim = GetComponentInParent<Animator>();
    }

    private void Update()
    {
        anim.SetBool("Within", PlayerWithin);
    }
}
