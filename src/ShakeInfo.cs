using UnityEngine;

[System.Serializable]
public struct ShakeInfo
{
    public float duration, speed;
    public Vector2 magnitudes;
}
