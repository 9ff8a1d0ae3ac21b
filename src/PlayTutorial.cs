/*
 * Shows a two-step pop-up that pauses the HUD on Start. The first Continue swaps phase one for
 * phase two and fills the icon and texts from the TutInfo at the selected character index. The
 * second Continue hides phase two, resumes the HUD and deactivates this object.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PlayTutorial : MonoBehaviour
{
    [SerializeField] private GameObject phaseOne;
    [SerializeField] private GameObject phaseTwo;

    private HUDManager hudManager;

    [SerializeField] private Image secondPhaseIcon;
    [SerializeField] private TextMeshProUGUI descriptionText;
    [SerializeField] private TextMeshProUGUI controlDescriptionText;

    [SerializeField] private TutInfo[] tutInfos;

    private void Start()
    {
        hudManager = FindObjectOfType<HUDManager>();
        hudManager.Pause();
    }

    public void Continue()
    {
        // With neither phase active, Continue does nothing.
        if(phaseOne.activeInHierarchy)
        {
            phaseOne.SetActive(false);
            phaseTwo.SetActive(true);

            // The selected character is used straight as an array index, so tutInfos must hold an
            // entry at that index or the lookup throws.
            Initialize(GameManager.Singleton.SelectedCharacter);
        }
        else if(phaseTwo.activeInHierarchy)
        {
            phaseTwo.SetActive(false);
            hudManager.Resume();
            gameObject.SetActive(false);
        }
    }

    private void Initialize(int index)
    {
        secondPhaseIcon.sprite = tutInfos[index].icon;
        controlDescriptionText.text = tutInfos[index].controlDescription;
        descriptionText.text = tutInfos[index].description;
    }

    [System.Serializable]
    public struct TutInfo
    {
        public string description;
        public Sprite icon;
        public string controlDescription;
    }
}
