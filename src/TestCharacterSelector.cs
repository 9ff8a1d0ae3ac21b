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
                GameManager.Singleton.SelectedCharacter = byte.Parse(s);
            }
        );

        weaponInputField.onEndEdit.AddListener(
            (string s) =>
            {
                GameManager.Singleton.SelectedWeapon = byte.Parse(s);
            }
        );
    }
}
