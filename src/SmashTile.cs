/*
 * A trap that fires its animator's Smash trigger every smashInterval seconds while running. The
 * animation calls back into the public methods to play the warning and smash sounds, shake the
 * screen, and switch the damaging smasher collider on and off. Setting Active restarts the timer,
 * or stops it and resets the animation.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Handles the logic behind the giant smasher tile 
/// </summary>
public class SmashTile : MonoBehaviour, ITrap
{
    [SerializeField] private float smashInterval;
    [SerializeField] private int damage;
    [SerializeField] private Collider2D smasher;
    [SerializeField] private ShakeInfo shakeInfo;

    private Animator anim;
    private AudioSource audioSource;
    [SerializeField] private AudioClip warn;
    [SerializeField] private AudioClip smash;

    public bool Active
    {
        get => _active;
        set
        {
            _active = value;
            // Unity's null check also catches a destroyed object, so setting Active after
            // destruction only stores the flag.
            if (gameObject != null)
            {
                StopAllCoroutines();
                if (_active)
                    StartCoroutine(Smash());
                else
                    anim.SetTrigger("Reset");
            }
        }
    }

    private bool _active;

    private void Start()
    {
        // This runs before anim is assigned. It works because the true branch only starts the
        // coroutine, and the first use of anim comes after smashInterval.
        Active = true;
        audioSource = GetComponentInChildren<AudioSource>();
        anim = GetComponent<Animator>();
        smasher.GetComponent<DamageTrigger>().Initialize(damage);
    }

    private void OnEnable()
    {
        if (anim != null)
        {
            anim.SetTrigger("Reset");
        }
        StartCoroutine(Smash());
    }

    private IEnumerator Smash()
    {
        while (true)
        {
            yield return new WaitForSeconds(smashInterval);
            anim.SetTrigger("Smash");
        }
    }

    // Animation Methods
    public void PlayWarning()
    {
        audioSource.Play();
    }

    public void StopWarning()
    {
        audioSource.Stop();
    }

    public void PlaySmash()
    {
        audioSource.PlayOneShot(smash, 1);
    }

    public void Shake()
    {
        ScreenShake.Singleton.StartShake(shakeInfo);
    }

    // Animation Events
    public void EnableSmasher()
    {
        smasher.enabled = true;
    }

    public void DisableSmasher()
    {
        smasher.enabled = false;
    }
}
