/*
 * Swaps an Image between two sprites as an on/off state; Toggle flips the state and the Toggled
 * setter shows the matching sprite.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ImageToggle : MonoBehaviour
{
    [SerializeField]
    private bool toggled;
    [SerializeField]
    private Sprite untoggledSprite;
    [SerializeField]
    private Sprite toggledSprite;
    private Image image;

    /// <summary>
    /// The setter uses image, which Start assigns, so it works only after Start has run.
    /// </summary>
    public bool Toggled { get => toggled; set { toggled = value; image.sprite = toggled ? toggledSprite : untoggledSprite; } }

    private void Start()
    {
        image = GetComponent<Image>();
    }

    public void Toggle()
    {
        Toggled = !Toggled;
    }
}
