/*
 * Camera effects behind a singleton that is looked up or created on first use. StartShake turns
 * off CameraFollow and jitters the main camera around its starting point for a duration, then
 * restores it and turns following back on. Vibrate pulses the device every frame for a duration.
 * The cached instance is dropped on the next scene load, so a fresh one is looked up there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/*
 * The ScreenShaker handles effects on the screen such as screen shake or vibration
 */
public class ScreenShake : MonoBehaviour
{
    private static ScreenShake instance;
    public static ScreenShake Singleton
    {
        get
        {
            // An instance already in the scene is preferred; a new object is created only when
            // none exists.
            if (instance == null)
            {
                instance = FindObjectOfType<ScreenShake>();
                if (instance == null)
                {
                    instance = new GameObject("Screen Shaker").AddComponent<ScreenShake>();
                }
            }
            return instance;
        }
    }

    private Transform camTransform;
    private CameraFollow follow;

    void Awake()
    {
        // Reset unsubscribes itself on the first scene load, so each subscription clears the
        // static field once.
        SceneManager.sceneLoaded += Reset;
        camTransform = Camera.main.transform;
        follow = camTransform.GetComponent<CameraFollow>();
    }

    /*
     * Starts camera shake with the given duration, magnitudes and speed
     */
    public void StartShake(float duration, Vector2 magnitudes, float shakeSpeed)
    {
        follow.Following = false;
        StartCoroutine(Shake(duration, magnitudes, shakeSpeed));
    }

    /*
     * Starts camera shake from a ShakeInfo
     */
    public void StartShake(ShakeInfo shakeInfo)
    {
        follow.Following = false;
        StartCoroutine(Shake(shakeInfo.duration, shakeInfo.magnitudes, shakeInfo.speed));
    }

    /*
     * Coroutine to handle screen shake
     */
    private IEnumerator Shake(float duration, Vector2 magnitudes, float shakeSpeed)
    {
        Vector3 origPos = camTransform.position;

        float elapsed = 0.0f;

        // This is a do-while, so even a zero duration shakes for one frame before the camera is
        // restored.
        do
        {
            follow.Following = false;
            Vector2 previousPosition = camTransform.position;
            Vector3 offset = new Vector2(Random.Range(-magnitudes.x, magnitudes.x), Random.Range(-magnitudes.y, magnitudes.y));
            // Eases from the current position toward a fresh random offset: with shakeSpeed 30 and
            // a 0.016 s frame the camera covers about 48% of the gap, and Lerp clamps the factor
            // at 1.
            Vector3 lerpPos = Vector3.Lerp(previousPosition, origPos + offset, shakeSpeed * Time.deltaTime);
            camTransform.position = new Vector3(lerpPos.x, lerpPos.y, origPos.z);

            yield return null;

            elapsed += Time.deltaTime;
        } while (elapsed < duration);

        camTransform.position = origPos;
        follow.Following = true;
    }

    /*
     * Starts vibration effect
     */
    public void Vibrate(float duration)
    {
        StartCoroutine(VibrateCoroutine(duration));
    }

    /*
     * Coroutine to handle vibrations
     */
    private IEnumerator VibrateCoroutine(float duration)
    {
        float elapsed = 0f;
        while (elapsed < duration)
        {
            Handheld.Vibrate();
            elapsed += Time.deltaTime;
            yield return null;
        }
    }

    public static void Reset(Scene sceneLoaded, LoadSceneMode mode)
    {
        SceneManager.sceneLoaded -= Reset;
        instance = null;
    }
}
