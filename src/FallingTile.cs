/*
 * Makes a tile shake and then drop once the player lands on it. The first Player collision clears
 * Active and starts two coroutines side by side: one plays a sound and jiggles the tile around its
 * starting position, the other waits supportDuration, frees the rigidbody's position, and disables
 * the object eight seconds later.
 */
using System.Collections;
using UnityEngine;

public class FallingTile : MonoBehaviour, ITrap
{
    public bool Active { get; set; }

    [SerializeField]
    private float supportDuration;
    [SerializeField]
    private float waveFrequency;
    [SerializeField]
    private float horizMagnitude;
    [SerializeField]
    private float vertMagnitude;
    [SerializeField]
    private AnimationCurve horizShakeCurve;
    [SerializeField]
    private AnimationCurve vertShakeCurve;
    private Rigidbody2D rb2d;

    public int audioIndex;
    public AudioSource audioSource;

    private void Start()
    {
        // Requires the main camera to have a child at audioIndex with an AudioSource; the public
        // audioSource value is overwritten here.
        audioSource = Camera.main.transform.GetChild(audioIndex).GetComponent<AudioSource>();
        Active = true;
        rb2d = GetComponent<Rigidbody2D>();
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (!Active) return;
        if (collision.collider.CompareTag("Player"))
        {
            Active = false;
            StartCoroutine(VFX());
            StartCoroutine(DelayFall());
        }
    }

    private IEnumerator VFX()
    {
        audioSource.Play();
        float elapsedTime = 0;
        Vector2 origPos = transform.position;
        // Shaking ends 0.25 s before DelayFall frees the body, and the curves are sampled on
        // elapsed/supportDuration, so with supportDuration 2.5 they run from 0 to about 0.9.
        while (elapsedTime < supportDuration - 0.25f)
        {
            float horizShake = Mathf.Sin(elapsedTime * waveFrequency) * horizShakeCurve.Evaluate(elapsedTime / supportDuration) * horizMagnitude;
            float vertShake = Mathf.Sin(elapsedTime * waveFrequency) * vertShakeCurve.Evaluate(elapsedTime / supportDuration) * vertMagnitude;
            transform.position = origPos + new Vector2(horizShake, vertShake);

            elapsedTime += Time.deltaTime;
            yield return null;
        }
    }
    
    private IEnumerator DelayFall()
    {
        yield return new WaitForSeconds(supportDuration);
        // Replacing the constraints with FreezeRotation alone leaves position free, so the body
        // can fall without spinning.
        rb2d.constraints = RigidbodyConstraints2D.FreezeRotation;
        yield return new WaitForSeconds(8);
        gameObject.SetActive(false);
    }
}
