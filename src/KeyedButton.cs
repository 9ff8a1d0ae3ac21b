/*
 * Gives a UI Button a keyboard shortcut by invoking its onClick listeners on the frame the
 * configured key is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class KeyedButton : MonoBehaviour
{
    [SerializeField]
    private KeyCode key;
    private Button button;

    private void Start()
    {
        button = GetComponent<Button>();
    }

    private void Update()
    {
        if (Input.GetKeyDown(key))
        {
            button.onClick.Invoke();
        }
    }
}
