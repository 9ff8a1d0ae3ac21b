/*
 * Fireball in flight: Initialize stores the arc settings and starts LaunchCoroutine, which moves
 * the fireball rightward along launchCurve. Hitting a Tile stops that coroutine and, when
 * bounceDistance exceeds 0.5, starts BounceCoroutine along bounceCurve. Hitting its target side
 * (enemies for a player fireball, the player otherwise), or anything more than half a unit to its
 * right, explodes it and damages tagged targets. As an IDamageable it can also be shot down,
 * exploding once its health drops below 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FireballProjectile : MonoBehaviour, IDamageable
{
    [SerializeField] private GameObject explodeFx = default;

    private int fireballDamage;
    private float launchDistance;
    private float launchHeight;
    private float launchDuration;
    private AnimationCurve launchCurve;

    private float bounceDistance;
    private float bounceHeight;
    private float bounceDuration;
    private AnimationCurve bounceCurve;

    private bool bounced;

    private Vector2 originalPosition;

    private Coroutine launchCoroutine;

    private int _currentHealth;

    public bool playerFireball;

    [SerializeField] private int _maximumHealth;

    public event Action<int> HealthUpdateHandler;

    public int CurrentHealth
    {
        get
        {
            return _currentHealth;
        }
        set
        {
            _currentHealth = value;
            if(_currentHealth < 1)
            {
                Instantiate(explodeFx, transform.position, Quaternion.identity);
                Destroy(gameObject);
            }
        }
    }

    public int MaximumHealth
    {
        get
        {
            return _maximumHealth;
        }
        set
        {
            _maximumHealth = value;
        }
    }


    public void Initialize(Vector2 origPosition, int fireballDamage, float launchDistance, float launchHeight, float launchDuration, AnimationCurve launchCurve, float bounceDistance, float bounceHeight, float bounceDuration, AnimationCurve bounceCurve)
    {
        // This goes through the setter, so a _maximumHealth below 1 explodes the fireball at once.
        CurrentHealth = _maximumHealth;
        originalPosition = origPosition;
        this.fireballDamage = fireballDamage;
        this.launchDistance = launchDistance;
        this.launchHeight = launchHeight;
        this.launchDuration = launchDuration;
        this.launchCurve = launchCurve;
        this.bounceDistance = bounceDistance;
        this.bounceHeight = bounceHeight;
        this.bounceDuration = bounceDuration;
        this.bounceCurve = bounceCurve;

        launchCoroutine = StartCoroutine(LaunchCoroutine());
    }

    private IEnumerator LaunchCoroutine()
    {
        // The clock starts from how far the fireball already sits from the origin horizontally, as
        // a fraction of launchDistance: a spawn 0.5 units right of the origin with launchDistance
        // 5 starts at elapsed 0.1.
        float elapsed = Mathf.Abs((transform.position.x - originalPosition.x) / launchDistance);
        while(elapsed < launchDuration)
        {
            float progress = Mathf.Clamp01(elapsed / launchDuration);
            float horizontal = progress * launchDistance;
            float vertical = launchCurve.Evaluate(progress) * launchHeight;
            // Position is recomputed from the origin every frame rather than accumulated.
            transform.position = originalPosition + new Vector2(horizontal, vertical);

            elapsed += Time.deltaTime;
            yield return null;
        }
    }

    private IEnumerator BounceCoroutine()
    {
        float elapsed = 0f;
        Vector2 bouncePosition = transform.position;

        // The unflown rest of the launch is added to the bounce: origin x 0, launchDistance 5,
        // impact at x 3 and bounceDistance 2 give 2 + (0 + 5 - 3) = 4, so the bounce ends at x 7.
        float actualBounceDistance = bounceDistance + (originalPosition.x + launchDistance - bouncePosition.x);

        while (elapsed < bounceDuration)
        {
            float progress = Mathf.Clamp01(elapsed / bounceDuration);
            float horizontal = progress * actualBounceDistance;
            float vertical = bounceCurve.Evaluate(progress) * bounceHeight;
            transform.position = bouncePosition + new Vector2(horizontal, vertical);

            elapsed += Time.deltaTime;
            yield return null;
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (playerFireball)
        {
            // A collider positioned more than 0.5 units right of the fireball counts as a head-on
            // hit even if it is not a target; only tagged targets take damage.
            if (collision.transform.position.x - transform.position.x > 0.5f || collision.collider.CompareTag("Enemy"))
            {
                if (collision.collider.CompareTag("Enemy"))
                {
                    collision.collider.GetComponent<IDamageable>().TakeDamage(fireballDamage);
                }

                Instantiate(explodeFx, collision.GetContact(0).point, Quaternion.identity);
                Destroy(gameObject);
                return;

            }
        } 
        else
        {
            if (collision.transform.position.x - transform.position.x > 0.5f || collision.collider.CompareTag("Player"))
            {
                if (collision.collider.CompareTag("Player"))
                {
                    collision.collider.GetComponent<IDamageable>().TakeDamage(fireballDamage);
                }

                Instantiate(explodeFx, collision.GetContact(0).point, Quaternion.identity);
                Destroy(gameObject);
                return;
                
            }
        }


        // Any collision after a bounce explodes the fireball.
        if (bounced)
        {
            Instantiate(explodeFx, collision.GetContact(0).point, Quaternion.identity);
            Destroy(gameObject);
        }

        if (collision.collider.CompareTag("Tile"))
        {
            if(launchCoroutine != null)
            {
                // Only the launch coroutine is tracked, and stopping it here hands the motion over
                // to the bounce.
                StopCoroutine(launchCoroutine);
            }
            if(bounceDistance > 0.5f)
            {
                StartCoroutine(BounceCoroutine());
                bounced = true;
            } else
            {
                Instantiate(explodeFx, collision.GetContact(0).point, Quaternion.identity);
                Destroy(gameObject);
            }
        }
    }

    public void TakeDamage(int amount)
    {
        // Damage is skipped once health is at or below zero, so a dying fireball does not run the
        // setter's explode branch again.
        if(CurrentHealth > 0)
        {
            CurrentHealth -= amount;
        }
    }
}
