/*
 * An inspector-editable bundle of transforms with one shared speed, offset and trailing range.
 */
using UnityEngine;

[System.Serializable]
public struct ParallaxGroup {
    public Transform[] elements;
    public float speed;
    public float offset;
    public float trailingRange;
}
