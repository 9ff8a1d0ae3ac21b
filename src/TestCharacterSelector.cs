/*
 * Debug inputs that set the selected character and weapon in GameManager when editing ends; text
 * that is not a whole number from 0 to 255 is ignored.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestCharacterSelector : MonoBehaviour
{
    public InputField characterInputField;
    public InputField weaponInputField;
    // Start is called before the first frame update
    void Start()
    {
        characterInputField.onEndEdit.AddListener(
            (string s) =>
            {
                if (byte.TryParse(s, out byte character)) GameManager.Singleton.SelectedCharacter = character;
            }
        );

        weaponInputField.onEndEdit.AddListener(
            (string s) =>
            {
                if (byte.TryParse(s, out byte weapon)) GameManager.Singleton.SelectedWeapon = weapon;
            }
        );
    }
}
