/*
 * Bobs the object up and down on a sine wave around yStartPosition in local space, starting the
 * loop each time it is enabled. Fall moves the object from its current local position to finalPos
 * over fallDuration seconds.
 */
using System.Collections;
using UnityEngine;

public class Hover : MonoBehaviour
{
    [SerializeField]
    private float period;
    [SerializeField]
    private float yStartPosition;
    [SerializeField]
    private float amplitude;
    [SerializeField]
    private Vector3 finalPos;
    private Coroutine moveCoroutine;

    private void OnEnable()
    {
        moveCoroutine = StartCoroutine(Move());
    }

    private IEnumerator Move()
    {
        float elapsed = 0;        
        while (true)
        {
            // x and z are forced to 0 and one cycle lasts period seconds: with period 2, elapsed
            // 0.5 gives sin(π/2), the top of the swing at yStartPosition + amplitude.
            transform.localPosition = new Vector3(0, yStartPosition + amplitude * Mathf.Sin(elapsed / period * Mathf.PI * 2), 0);
            yield return null;
            elapsed += Time.deltaTime;
        }
    }

    private IEnumerator Fall(float fallDuration)
    {
        float elapsed = 0;
        Vector3 origPos = transform.localPosition;
        while (elapsed < fallDuration)
        {
            // With fallDuration 1, elapsed 0.5 places the object halfway between origPos and
            // finalPos.
            transform.localPosition = Vector3.Lerp(origPos, finalPos, Mathf.Clamp01(elapsed / fallDuration));
            yield return null;
            elapsed += Time.deltaTime;
        }
    }
}
