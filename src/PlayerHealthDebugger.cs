/*
 * Writes the tracked PlayerManager's current health into the attached text every frame, and
 * switches to the newly spawned player's component each time the LevelManager's SpawnHandler event
 * fires.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class PlayerHealthDebugger : MonoBehaviour
{
    private TextMeshProUGUI text;
    private PlayerManager playerManager;

    private void Start()
    {
        text = GetComponent<TextMeshProUGUI>();
        playerManager = FindObjectOfType<PlayerManager>();
        FindObjectOfType<LevelManager>().SpawnHandler += OnSpawn;
    }

    private void OnSpawn(Transform obj)
    {
        playerManager = obj.GetComponent<PlayerManager>();
    }

    private void Update()
    {
        if(playerManager == null) return;

        text.text = playerManager.CurrentHealth + string.Empty;
    }
}
