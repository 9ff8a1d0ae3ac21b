/*
 * Forwards presses on an on-screen ability button to the current player's PlayerCombat. On each
 * spawn it caches the player's IActive and PlayerCombat, reads whether the ability is a toggle,
 * and shows its icon. Until the first spawn playerCombat is null, so every handler returns early.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class AbilityButton : MonoBehaviour, IPointerDownHandler, IPointerClickHandler, IPointerUpHandler {

    [SerializeField] private Image iconImage;
    private PlayerCombat playerCombat;
    private IActive activeUsed;
    private bool toggledActive;

    private void Start() {
        FindObjectOfType<LevelManager>().SpawnHandler += (t) => {
            activeUsed = t.GetComponent<IActive>();
            playerCombat = t.GetComponent<PlayerCombat>();
            // This flag decides which handlers act: one-shot abilities fire on click, while
            // toggles start on press and end on release.
            toggledActive = activeUsed.Toggle;
            iconImage.sprite = activeUsed.Icon;
        };
    }

    public void OnPointerClick(PointerEventData eventData) {
        if (toggledActive || !playerCombat) return;

        playerCombat.AttemptAbility();
    }

    public void OnPointerDown(PointerEventData eventData) {
        if (!toggledActive || !playerCombat) return;

        playerCombat.AttemptStartAbilityToggle();
    }

    public void OnPointerUp(PointerEventData eventData) {
        if (!toggledActive || !playerCombat) return;

        playerCombat.EndAbilityToggle();
    }
}
