/*
 * Runs a plating ability. When the ability ends, it scans tiles to the right of the player that
 * sit at the same height, spawns a plate on each, then slides the player along them. EndActive
 * starts PlatingExpansion, which fills tileTransforms and plateRenderers in step and starts Surge.
 * SurgeMovement waits until both lists have the same length before moving. BeginActive must run
 * before each use because it clears those shared lists. If fewer than two plates fit, the ability
 * is cancelled and completed at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Plate : MonoBehaviour, IActive
{
    [SerializeField] private GameObject plateObject;
    [SerializeField] private GameObject puffFx;
    [SerializeField] private LayerMask tileLayers;
    private bool active;
    [SerializeField] private ShakeInfo tileSpawnShakeInfo;

    [SerializeField] private float puffSpawnDelay;
    [SerializeField] private Sprite[] plateSurgeSprites;
    [SerializeField] private Sprite normalPlateSprite;
    [SerializeField] private float tileSpawnInterval;
    [SerializeField] private float fallDelay;
    [SerializeField] private float riseDelay;
    [SerializeField] private float surgeDuration;
    [SerializeField] private Sprite icon;

    private PlayerManager playerManager;
    private Animator anim;
    private PlayerMovement playerMovement;

    private int fallID;
    private int riseID;
    private int cancelID;

    /// <summary>
    /// PlatingExpansion fills these lists in index order, so entry i of plateRenderers sits on
    /// entry i of tileTransforms.
    /// </summary>
    private List<SpriteRenderer> plateRenderers = new List<SpriteRenderer>();
    private List<Transform> tileTransforms = new List<Transform>();

    public Sprite Icon => icon;
    public bool Toggle => false;
    public bool Ongoing => active;

    private void Start()
    {
        fallID = Animator.StringToHash("Fall");
        riseID = Animator.StringToHash("Rise");
        cancelID = Animator.StringToHash("Cancelled");
        playerManager = GetComponent<PlayerManager>();
        anim = GetComponent<Animator>();
        playerMovement = playerManager.GetComponent<PlayerMovement>();
    }

    public void BeginActive()
    {
        plateRenderers.Clear();
        tileTransforms.Clear();
        active = true;
    }

    public void StartActive()
    {
        BeginActive();
    }

    /// <summary>
    /// Casts a 20-unit ray upward from 10 units below the player at x offsets 0, 1, 2 and so on. It
    /// stops at the first column with no tile, a tile whose y differs from the previous one by more
    /// than 0.05, or a trap. Each accepted tile costs one frame.
    /// </summary>
    private IEnumerator PlatingExpansion()
    {
        int offset = 0;
        RaycastHit2D nextPosition;

        nextPosition = Physics2D.Raycast((Vector2)transform.position + new Vector2(0, -10), Vector2.up,
                       20, tileLayers);

        Vector2 lastPosition = nextPosition.collider != null ? (Vector2)nextPosition.collider.transform.position : Vector2.zero;

        List<Vector2> platingPositions = new List<Vector2>();

        while (true) {
            nextPosition = Physics2D.Raycast((Vector2)transform.position + new Vector2(offset, -10), Vector2.up,
                           20, tileLayers);
            offset++;

            if (nextPosition.collider == null ||
                Mathf.Abs(nextPosition.transform.position.y - lastPosition.y) > 0.05f ||
                nextPosition.collider.GetComponent<ITrap>() != null) {
                break;
            }

            tileTransforms.Add(nextPosition.collider.transform);
            platingPositions.Add((Vector2)nextPosition.collider.transform.position + Vector2.up * 0.5f);
            lastPosition = nextPosition.collider.transform.position;
            yield return null;
        }

        // At least two plates are needed; for example, a one-tile ledge gives one position and
        // takes the cancel branch.
        if (platingPositions.Count > 1) {
            StartCoroutine(Surge());
            for (int i = 0; i < platingPositions.Count; i++) {
                // Each plate is parented to its tile, so it moves and is destroyed with that tile.
                plateRenderers.Add(Instantiate(plateObject, platingPositions[i], Quaternion.identity,
                tileTransforms[i]).GetComponent<SpriteRenderer>());
                ScreenShake.Singleton.StartShake(tileSpawnShakeInfo);
                StartCoroutine(PuffSpawn(platingPositions[i], tileTransforms[i]));
                yield return new WaitForSeconds(tileSpawnInterval);
            }
        } else {
            anim.SetTrigger(cancelID);
            // Sends OnEndActive to every component on this GameObject that has that method, so
            // they can react to the cancel.
            gameObject.SendMessage("OnEndActive");
            CompleteActive();
        }
    }

    private IEnumerator PuffSpawn(Vector2 pos, Transform tileTransform)
    {
        yield return new WaitForSeconds(puffSpawnDelay);
        Instantiate(puffFx, pos, Quaternion.identity, tileTransform);
    }

    /// <summary>
    /// Runs alongside plate spawning; after fallDelay it makes the player invulnerable and plays
    /// the fall animation.
    /// </summary>
    private IEnumerator Surge()
    {
        yield return new WaitForSeconds(fallDelay);
        playerManager.Invulnerable = true;
        anim.SetTrigger(fallID);
    }

    private void TriggerSurgeMovement()
    {
        StartCoroutine(SurgeMovement());
    }

    private IEnumerator SurgeMovement()
    {
        // Blocks until PlatingExpansion has spawned a plate for every collected tile.
        yield return new WaitUntil(() => plateRenderers.Count == tileTransforms.Count);

        // The surge time is split evenly; for example, 1.2 seconds over 4 plates gives 0.3 seconds
        // per plate.
        float timePerPlate = surgeDuration / plateRenderers.Count;

        // Moves the player one unit right per step for every plate but the last, which is handled
        // after the loop.
        for (int i = 0; i < plateRenderers.Count - 1; i++) {
            float elapsed = 0;
            Vector3 origPos = transform.position;
            PlatedTile platedTile = null;

            playerMovement.InvokeJumpEvent();

            while (elapsed < timePerPlate) {
                float progress = Mathf.Clamp01(elapsed / timePerPlate);
                transform.position = Vector3.Lerp(origPos, origPos + Vector3.right, progress);
                elapsed += Time.deltaTime;

                // Halfway across a plate, the previous plate goes back to the normal sprite and
                // enemies above the current plate are killed, once per plate.
                if (platedTile == null && progress > 0.5f) {
                    if (i > 0) {
                        plateRenderers[i - 1].sprite = normalPlateSprite;
                    }
                    platedTile = plateRenderers[i].GetComponent<PlatedTile>();
                    platedTile.KillEnemiesAboveTile();
                }

                if (plateRenderers[i] == null)
                    yield break;

                // Picks a surge frame from progress. With 4 sprites, progress 0 gives index 0,
                // 0.25 gives 1, 0.6 gives 2 and 1 gives 3. Index 2 is read just below, so at least
                // three sprites are needed.
                plateRenderers[i].sprite =
                    plateSurgeSprites[(int)((progress + 0.1f) * (plateSurgeSprites.Length - 1))];

                // Once the current plate reaches the third frame, the next plate starts its first
                // frame.
                if (plateRenderers[i].sprite == plateSurgeSprites[2]) {
                    plateRenderers[i + 1].sprite = plateSurgeSprites[0];
                }

                yield return null;
            }
        }

        plateRenderers[plateRenderers.Count - 1].sprite = plateSurgeSprites[0];

        yield return new WaitForSeconds(timePerPlate / 4);

        plateRenderers[Mathf.Max(0, plateRenderers.Count - 2)].sprite = normalPlateSprite;
        plateRenderers[plateRenderers.Count - 1].sprite = plateSurgeSprites[1];
        plateRenderers[plateRenderers.Count - 1].GetComponent<PlatedTile>().KillEnemiesAboveTile();

        yield return new WaitForSeconds(timePerPlate / 4);

        plateRenderers[plateRenderers.Count - 1].sprite = plateSurgeSprites[2];

        yield return new WaitForSeconds(timePerPlate / 4);

        plateRenderers[plateRenderers.Count - 1].sprite = normalPlateSprite;
        // Puts the player exactly one unit above the last tile, wherever the per-frame lerps left
        // them.
        transform.position = tileTransforms[tileTransforms.Count - 1].position + Vector3.up;

        yield return new WaitForSeconds(riseDelay);

        anim.SetTrigger(riseID);
    }

    private void TriggerRise()
    {
        playerManager.Invulnerable = false;
    }

    public void EndActive()
    {
        StartCoroutine(PlatingExpansion());
    }

    public void CompleteActive()
    {
        active = false;
    }
}
