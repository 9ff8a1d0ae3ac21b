/*
 * Runs a shop screen over a PurchaseInfo list, each entry keyed to a PlayerPrefs int that reads 0
 * while locked and 1 once bought. On enable it restores the saved selection. SelectPurchaseInfo
 * marks the matching child slot, saves the index only for owned items and refreshes every
 * IRefreshable child. Purchase deducts the cost, unlocks and reselects the item, then raises a
 * weapon or armor achievement count for signed-in users. Refresh enables buying only for a locked
 * item the coins cover, and shows its cost, or dashes once it is owned.
 */
using TMPro;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public struct PurchaseInfo
{
    public string saveInfo;
    public int cost;
    public bool locked;
    /// <summary>
    /// Reading Locked also overwrites the locked field; a missing key reads 0, so an item counts as
    /// locked until it is saved as 1.
    /// </summary>
    public bool Locked => locked = PlayerPrefs.GetInt(saveInfo) == 0;
}


public class PurchaseScreenUI : MonoBehaviour, IRefreshable
{
    [SerializeField]
    private InspectionUI inspectionUI;

    [SerializeField]
    private TextMeshProUGUI costText;

    [SerializeField]
    private Button purchaseButton;

    [SerializeField]
    private PurchaseInfo[] purchaseInfos;

    private IRefreshable[] refreshables;

    public bool weaponScreen;

    private int selectedPurchaseInfoIndex;

    public bool Selected {get;set;}

    [SerializeField]
    private string selectionSaveInfo;

    [SerializeField]
    private void Awake() {
        // GetComponentsInChildren returns this object's own IRefreshable first, so entry 0 is this
        // screen.
        refreshables = GetComponentsInChildren<IRefreshable>();
    }

    public void OnEnable()
    {
        selectedPurchaseInfoIndex = PlayerPrefs.GetInt(selectionSaveInfo);
        SelectPurchaseInfo(selectedPurchaseInfoIndex);

        foreach (IRefreshable refreshable in refreshables)
            refreshable.Refresh();
    }

    public void Purchase()
    {
        GameManager.Singleton.CollectedCoins -= purchaseInfos[selectedPurchaseInfoIndex].cost;
        PlayerPrefs.SetInt(purchaseInfos[selectedPurchaseInfoIndex].saveInfo, 1);
        SelectPurchaseInfo(selectedPurchaseInfoIndex);
        if(Social.localUser.authenticated == false)
            return;
        
        if(weaponScreen)
        {
            FindObjectOfType<AchievementUIManag>().IncrementWeapon();
        }
        else
        {
            FindObjectOfType<AchievementUIManag>().IncrementArmor();
        }
    }

    public void Refresh() {
        purchaseButton.interactable = CanPurchaseSelected(1);
        costText.text = purchaseInfos[selectedPurchaseInfoIndex].Locked?string.Empty + purchaseInfos[selectedPurchaseInfoIndex].cost : "---";
    }

    private bool CanPurchaseSelected(int value)
    {
        if(value == 1)
            return purchaseInfos[selectedPurchaseInfoIndex].Locked && !(GameManager.Singleton.CollectedCoins < purchaseInfos[selectedPurchaseInfoIndex].cost);

        return !(purchaseInfos[selectedPurchaseInfoIndex].Locked && !(GameManager.Singleton.CollectedCoins < purchaseInfos[selectedPurchaseInfoIndex].cost));
    }

    public void SelectPurchaseInfo(int index)
    {
        selectedPurchaseInfoIndex = index;
        // Child i stands for purchase index i-1 because entry 0 is this screen; for example, index
        // 2 marks refreshables[3] as selected.
        for(int i = 1; i < refreshables.Length; i++)
        {
            refreshables[i].Selected = i == selectedPurchaseInfoIndex + 1;
        }

        if (!purchaseInfos[selectedPurchaseInfoIndex].Locked)
        {
            PlayerPrefs.SetInt(selectionSaveInfo, selectedPurchaseInfoIndex);
        }
        foreach (IRefreshable refreshable in refreshables)
            refreshable.Refresh();
    }

    public void ShowInfo()
    {
        inspectionUI.Initialize(selectedPurchaseInfoIndex);
        inspectionUI.gameObject.SetActive(true);
    }

    public bool IsUnlocked(int oneIsTrue) => purchaseInfos[selectedPurchaseInfoIndex].Locked == (oneIsTrue == 1);

    [Button(Sirenix.OdinInspector.ButtonSizes.Small)]
    public void Reset()
    {
        foreach (PurchaseInfo info in purchaseInfos)
        {
            PlayerPrefs.SetInt(info.saveInfo, 0);
        }
        // After clearing, the first entry is unlocked again, so one item is always owned.
        PlayerPrefs.SetInt(purchaseInfos[0].saveInfo, 1);
    }
}
