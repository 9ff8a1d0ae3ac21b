/*
 * Drives a water jet that repeatedly bursts and carries the player up toward heightTransform.
 * Timing loops while Active: it waits burstInterval, triggers Warn and the sound, waits until
 * StartBurst sets bursting, holds for burstDuration, then triggers Retract. A Player entering the
 * trigger is made kinematic and its jump cancelled; Update then moves it toward heightTransform
 * each frame. The player is let go when it drifts too far sideways, when EndBurst runs, when it
 * exits outside a burst, or when Active is cleared.
 */
using System.Collections;
using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

public class HydroPillar : MonoBehaviour, ITrap
{
    [TabGroup("Timing Info")]
    [SerializeField]
    private float burstInterval;
    [TabGroup("Timing Info")]
    [SerializeField]
    private float burstDuration;

    [TabGroup("Burst Info")]
    [SerializeField]
    private float heightOffset;
    [TabGroup("Burst Info")]
    [SerializeField]
    private float lerpSpeed;
    
    private bool bursting;
    private AudioSource audioSource;
    public int audioIndex;
    private Animator anim;
    private Transform playerTransform;
    [SerializeField]
    private AnimationCurve heightCurve;
    [SerializeField]
    private Transform heightTransform;

    private bool _active;
    /// <summary>
    /// Clearing Active also releases any held player and restores its physics, so turning the
    /// pillar off lets the player go.
    /// </summary>
    public bool Active {
        get {
            return _active;
        }
        set {
            _active = value; 
            if (!Active)
            {
                if (playerTransform != null)
                {
                    playerTransform.GetComponent<Rigidbody2D>().isKinematic = false;
                }
                playerTransform = null;
            }
        }
    }

    private void Start()
    {
        audioSource = GetComponentInChildren<AudioSource>();
        Active = true;
        anim = GetComponent<Animator>();
    }

    private void OnEnable()
    {
        // OnEnable runs before Start, so on first load Timing begins while Active is still false
        // and waits at its first WaitUntil until Start sets it.
        StartCoroutine(Timing());
    }

    private void OnDisable()
    {
        // anim is null if the object is disabled before Start has run.
        if (anim != null)
            anim.SetTrigger("Reset");
    }

    private IEnumerator Timing()
    {
        while (true)
        {
            // Active is checked only at the top of each cycle, so a deactivated pillar finishes
            // its current burst and pauses before the next one.
            yield return new WaitUntil(() => Active);
            yield return new WaitForSeconds(burstInterval);
            anim.SetTrigger("Warn");
            audioSource.Play();
            
            // After the warning the coroutine stays here until StartBurst sets bursting.
            yield return new WaitUntil(() => bursting);
            yield return new WaitForSeconds(burstDuration);
            anim.SetTrigger("Retract");
            audioSource.Stop();
        }
    }

    public void StartBurst()
    {
        bursting = true;
    }

    public void EndBurst()
    {
        bursting = false;
        if (playerTransform)
        {
            playerTransform.GetComponent<Rigidbody2D>().isKinematic = false;
        }
        playerTransform = null;
    }
    
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!Active) return;
        if (other.CompareTag("Player"))
        {
            playerTransform = other.transform;
            // Kinematic stops gravity acting on the player while Update drags it toward
            // heightTransform.
            other.GetComponent<Rigidbody2D>().isKinematic = true;
            other.GetComponent<PlayerMovement>().CancelJump();
        }
    }
    
    private void OnTriggerStay2D(Collider2D collision)
    {
        if (!Active) return;
        if (collision.CompareTag("Player"))
        {
            // Refreshing playerTransform each physics step picks the player up again for Update
            // while it remains inside the trigger.
            playerTransform = collision.transform;
        }
    }
    
    private void Update()
    {
        if (playerTransform == null)
            return;
        // More than 0.5 world units horizontally from the pillar's centre, the player is released
        // and its physics restored.
        if (Mathf.Abs(transform.position.x - playerTransform.position.x) > 0.5f)
        {
            playerTransform.GetComponent<Rigidbody2D>().isKinematic = false;
            playerTransform = null;
            return;
        }

        playerTransform.position = Vector3.MoveTowards(playerTransform.position, heightTransform.position, lerpSpeed * Time.deltaTime);
    }
    
    private void OnTriggerExit2D(Collider2D other)
    {
        if (!Active) return;
        // During a burst the player is not released on exit; EndBurst or the distance check in
        // Update releases it instead.
        if (other.CompareTag("Player") && !bursting)
        {
            playerTransform = null;
            other.GetComponent<Rigidbody2D>().isKinematic = false;
        }
    }
}
