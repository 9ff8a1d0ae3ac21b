/*
 * Pulls nearby coins toward the player when the ability ends and doubles their value. EndActive
 * finds colliders tagged Coin within collectionRadius and starts one AttractCoin coroutine per
 * coin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Wealth : MonoBehaviour, IActive
{
    private bool active;
    [SerializeField] private float collectionRadius;
    [SerializeField] private float attractDuration;
    [SerializeField] private LayerMask affectedLayers;
    private ParticleSystem wealthParticles;
    [SerializeField] private Sprite icon;

    public bool Toggle => false;
    public bool Ongoing => active;
    public Sprite Icon => icon;

    private void Start()
    {
        wealthParticles = GetComponentInChildren<ParticleSystem>();
    }

    public void StartActive()
    {
        BeginActive();
    }

    public void EndActive()
    {
        wealthParticles.Play();
        Collider2D[] availableCoins = Physics2D.OverlapCircleAll(transform.position, collectionRadius,
                                                                 affectedLayers);

        foreach (Collider2D coin in availableCoins) {
            if (coin.CompareTag("Coin")) {
                StartCoroutine(AttractCoin(coin.transform));
            }
        }
    }

    public void CompleteActive()
    {
        active = false;
    }

    private IEnumerator AttractCoin(Transform coinTransform)
    {
        coinTransform.GetComponent<Pickup>().coinValue = 2;

        float elapsed = 0;

        // The coin is first placed on the circle's edge, in its own direction from the player, and
        // then moved in a straight line to where the player stood when the pull began. For
        // example, with radius 3 and a coin 1 unit right of the player, the coin jumps to 3 units
        // right, then slides back to the player's start point over attractDuration.
        Vector2 pointOnOuterCircle = (((Vector2)coinTransform.position
                                    - (Vector2)transform.position).normalized * collectionRadius);
        pointOnOuterCircle += (Vector2)transform.position;

        // If the coin sits exactly on the player, the normalized vector is zero and the coin stays
        // where it is.
        Vector2 dirToPlayer = (Vector2)transform.position - pointOnOuterCircle;

        while (elapsed < attractDuration) {
            // Handles if coin is collected during effect does not allow null error.
            if (coinTransform == null) { break; }

            float progress = Mathf.Clamp01(elapsed / attractDuration);
            coinTransform.position = pointOnOuterCircle + (dirToPlayer * progress);
            elapsed += Time.deltaTime;
            yield return null;
        }
    }

    public void BeginActive()
    {
        active = true;
    }
}
