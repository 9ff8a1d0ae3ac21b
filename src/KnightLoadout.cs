/*
 * Each time this object is enabled, shows only the knight and weapon matching the GameManager's
 * selected character and weapon indices.
 */
using UnityEngine;

public class KnightLoadout : MonoBehaviour
{
    [SerializeField]
    private GameObject[] knights;
    [SerializeField]
    private GameObject[] weapons;

    private void OnEnable()
    {
        foreach (GameObject item in knights)
        {
            item.SetActive(false);
        }
        // The selected index must fall inside the array.
        knights[GameManager.Singleton.SelectedCharacter].SetActive(true);
        
        foreach (GameObject item in weapons)
        {
            item.SetActive(false);
        }
        weapons[GameManager.Singleton.SelectedWeapon].SetActive(true);
    }
}
