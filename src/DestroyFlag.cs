/*
 * Shake starts a screen shake with shakeInfo only when shakeScreen is set. TriggerDestruction
 * destroys this GameObject.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class DestroyFlag : MonoBehaviour {

    [SerializeField] private bool shakeScreen;
    [ShowIf("shakeScreen", true)] [SerializeField] private ShakeInfo shakeInfo;

    public void Shake() {
        if (shakeScreen) ScreenShake.Singleton.StartShake(shakeInfo);
    }

    public void TriggerDestruction() {
        Destroy(gameObject);
    }
}
