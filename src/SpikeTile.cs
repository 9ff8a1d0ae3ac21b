/*
 * A spike trap whose coroutine fires the Extend trigger every spikeInterval seconds while Active.
 * Animation events then toggle the audio and call DealSpikeDamage, which hits the first
 * IDamageable within two units above the tile. Clearing Active stops the cycle and fires Reset.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Handles the logic behind the spike tile
/// </summary>
public class SpikeTile : MonoBehaviour, ITrap
{
    [SerializeField] private int damage;
    [SerializeField] private LayerMask affectedLayers;
    [SerializeField] private float spikeInterval;

    /// <summary>
    /// These animator hashes are shared by all instances. 0 marks a hash not yet computed, and the
    /// first Start fills them in.
    /// </summary>
    private static int resetId;
    private static int extendId;

    private Animator animator;
    private AudioSource source;

    public bool Active
    {
        get => _active;
        set
        {
            _active = value;
            if (gameObject != null)
            {
                StopAllCoroutines();
                if (_active)
                    StartCoroutine(ModulateSpikes());
                else
                    animator.SetTrigger(resetId);
            }
        }
    }

    private bool _active;

    private void Start()
    {
        if (resetId == 0)
            resetId = Animator.StringToHash("Reset");
        if (extendId == 0)
            extendId = Animator.StringToHash("Extend");
        animator = GetComponentInParent<Animator>();

        source = GetComponentInChildren<AudioSource>();
        // Starting disabled means the first PlayAudio call enables and plays the source, and later
        // calls alternate stop and start.
        source.enabled = false;

        Active = true;
    }

    private void OnEnable()
    {
        // On first activation OnEnable runs before Start, which works because the true branch does
        // not touch animator before Start assigns it.
        Active = true;
    }

    private IEnumerator ModulateSpikes()
    {
        while (true)
        {
            yield return new WaitUntil(()=> Active);
            yield return new WaitForSeconds(spikeInterval);
            animator.SetTrigger(extendId);
        }
    }

    public void PlayAudio()
    {
        source.enabled = !source.enabled;
        if (source.enabled)
        {
            source.Play();
        }
    }

    /// <summary>
    /// Called through animation events
    /// </summary>
    public void DealSpikeDamage()
    {
        if (!Active) return;
        RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.up, 2, affectedLayers);
        if (hit.collider != null)
        {
            IDamageable target = hit.collider.GetComponent<IDamageable>();
            target.TakeDamage(damage);
        }
    }
}
