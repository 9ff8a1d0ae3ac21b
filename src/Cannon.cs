/*
 * A trap that, while Active, fires its parent Animator's Explode trigger every explosionInterval
 * seconds. TriggerTrap damages whatever the upward raycast hits, launches the Fireball and plays
 * the sound. Setting Active stops any running timer, then either restarts it or fires the Reset
 * trigger.
 */
using System.Collections;
using UnityEngine;

public class Cannon : MonoBehaviour, ITrap {

    [SerializeField] private int explosionDamage;
    [SerializeField] private LayerMask affectedLayers;
    [SerializeField] private float explosionInterval;

    private Animator animator;
    private AudioSource source;
    private bool _active;
    public bool Active { get { return _active; }
    set {
        _active = value;
        if (gameObject != null) {
                StopAllCoroutines();
                if (_active)
                    StartCoroutine(ModulateExplosions());
                else
                    animator.SetTrigger(resetId);
            }
        }
    }

    /// <summary>
    /// The hashes are static and shared by all cannons, with 0 meaning not yet computed, so only
    /// the first Start hashes each name.
    /// </summary>
    private static int resetId = 0;
    private static int explodeId = 0;
    private Fireball fireball;

    private void Start() {
        if(resetId == 0)
            resetId = Animator.StringToHash("Reset");
        if(explodeId == 0)
            explodeId = Animator.StringToHash("Explode");
            
        fireball = GetComponent<Fireball>();
        animator = GetComponentInParent<Animator>();
        source = GetComponentInChildren<AudioSource>();
    }

    private void OnEnable() {
        // Re-enabling the component always restarts the explosion timer.
        Active = true;
    }
    
    private IEnumerator ModulateExplosions() {
        while (true) {
            // Setting Active to false also stops this loop through StopAllCoroutines; this check
            // ends it if the flag was cleared another way.
            if (!Active) yield break;

            yield return new WaitForSeconds(explosionInterval);
            animator.SetTrigger(explodeId);
        }
    }

    private void PlayAudio() {
        source.Play();
    }

    public void TriggerTrap() {
        // Explode does nothing while inactive, but the fireball launch and audio below still run.
        Explode();
        fireball.LaunchFireball();
        PlayAudio();
    }

    private void Explode() {
        if (!Active) return;

        // Casts 2 units straight up from the cannon, against affectedLayers only, and damages just
        // the first collider hit.
        RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.up, 2, affectedLayers);
        if (hit.collider != null) {
            IDamageable damageable = hit.collider.GetComponent<IDamageable>();
            damageable.TakeDamage(explosionDamage);
        }
    }
}
