/*
 * Drives a scripted hop. AttemptJump checks the player's state and a downward ground ray, then
 * plays the Jump animation and raises JumpEvent. TriggerJump starts a coroutine that moves the
 * transform jumpDistance sideways and jumpCurve times jumpMaxHeight upward over jumpDuration. The
 * coroutine then snaps x to a whole number and counts one unit of distance. The jumping flag
 * blocks new attempts until the coroutine ends or CancelJump runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    [Sirenix.OdinInspector.TabGroup("Jump Details")]
    [SerializeField] private float jumpDistance;
    [Sirenix.OdinInspector.TabGroup("Jump Details")]
    [SerializeField] private float jumpMaxHeight;
    [Sirenix.OdinInspector.TabGroup("Jump Details")]
    [SerializeField] private float jumpDuration;
    [Sirenix.OdinInspector.TabGroup("Jump Details")]
    [SerializeField] private AnimationCurve jumpCurve;
    [Sirenix.OdinInspector.TabGroup("Jump Check")]
    [SerializeField] private Sprite jumpSprite;
    [Sirenix.OdinInspector.TabGroup("Jump Check")]
    [SerializeField] private float jumpCastLength;
    [Sirenix.OdinInspector.TabGroup("Jump Check")]
    [SerializeField] private LayerMask tileLayers;

    private AudioSource audioSource;

    private Animator animator;

    private bool jumping;

    private PlayerManager playerManager;

    private Coroutine jumpCoroutine;

    private int jumpID;

    public event Action JumpEvent;

    /// <summary>
    /// True when a ray of jumpCastLength cast straight down from the position hits a collider on
    /// tileLayers.
    /// </summary>
    public bool CanJump => Physics2D.Raycast(transform.position, Vector2.down, jumpCastLength, tileLayers).collider != null;

    private void Start()
    {
        audioSource = Camera.main.transform.GetChild(0).GetComponent<AudioSource>();
        jumpID = Animator.StringToHash("Jump");

        playerManager = GetComponent<PlayerManager>();
        animator = GetComponent<Animator>();
    }

    public void AttemptJump()
    {
        if (!playerManager.Alive || !playerManager.CanAct || playerManager.PerformingActive) return;

        if (CanJump && !playerManager.Attacking && !jumping)
        {
            // Normalized time 0 restarts the Jump state from its beginning, even if it is already
            // playing.
            animator.Play(jumpID, -1, 0f);
            InvokeJumpEvent();
        }
    }

    public void TriggerJump()
    {
        jumping = true;
        jumpCoroutine = StartCoroutine(JumpCoroutine());
        audioSource.Play();
    }

    public void CancelJump()
    {
        jumping = false;
        if (jumpCoroutine != null) StopCoroutine(jumpCoroutine);
    }

    private IEnumerator JumpCoroutine()
    {
        Vector2 originalPosition = transform.position;
        float elapsed = 0f;

        while (elapsed < jumpDuration)
        {
            float progress = Mathf.Clamp01(elapsed / jumpDuration);

            // Past the midpoint, ground below ends the jump early; checking only after 0.5 keeps
            // the ground the jump started from from stopping it at once.
            if(progress > 0.5f && CanJump) break;

            float horizontal = progress * jumpDistance;
            float vertical = jumpCurve.Evaluate(progress) * jumpMaxHeight;
            transform.position = originalPosition + new Vector2(horizontal, vertical);

            // Time is added after the move, so the first frame places the player at progress 0.
            elapsed += Time.deltaTime;

            yield return null;
        }

        jumping = false;
        // Rounding x, for example 2.97 to 3, keeps the player on whole-unit columns; the
        // two-argument Vector3 also sets z to 0.
        transform.position = new Vector3(Mathf.RoundToInt(transform.position.x), transform.position.y);
        GameManager.Singleton.DistanceTravelled++;
    }

    public void InvokeJumpEvent() => JumpEvent?.Invoke();
}
