using UnityEngine;

public class TitleScreen : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
