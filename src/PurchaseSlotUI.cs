/*
 * Shows one shop slot as locked or unlocked from its PlayerPrefs key, where 0 means locked, and
 * tints its Image with selectedColor while Selected, white otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PurchaseSlotUI : MonoBehaviour, IRefreshable
{
    private Image slotImage;
    [SerializeField]
    private Image unlockedImage;
    [SerializeField]
    private Image lockedImage;

    private bool locked;

    [SerializeField]
    private string saveInfo;

    [SerializeField]
    private Color selectedColor;

    private bool _selected;

    public bool Selected 
    { 
        get => _selected;
        set
        {
            _selected = value;

            // The Image is fetched on the first set, so Selected can be assigned before any other
            // setup.
            if(!slotImage)
                slotImage = GetComponent<Image>();

            slotImage.color = _selected ? selectedColor : Color.white;
        }
    }

    private void OnEnable() {
        Refresh();
    }

    public void Refresh()
    {
        locked = PlayerPrefs.GetInt(saveInfo) == 0;
        lockedImage.enabled = locked;
        unlockedImage.enabled = !locked;

        // Assigning Selected to itself reruns the setter and reapplies the tint.
        Selected = Selected;
    }
}
