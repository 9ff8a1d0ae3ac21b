/*
 * Eases the camera toward the player while Following is set, and switches to each newly spawned
 * player.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    [SerializeField, Range(0, 10)] private float slerpSpeed;
    [SerializeField] private Vector2 offset;

    private Transform playerTransform;

    public bool Following { get; set; }

    private void Start()
    {
        PlayerManager p = FindObjectOfType<PlayerManager>();
        if (p) playerTransform = p.transform;
        FindObjectOfType<LevelManager>().SpawnHandler += OnSpawn;
    }

    private void OnSpawn(Transform playerTransform)
    {
        this.playerTransform = playerTransform;
        Following = true;
    }

    private void Update()
    {
        if (playerTransform == null)
        {
            return;
        }
        // The y term cancels the player's height, so the camera keeps its own y and follows only x
        // and z plus offset. Each frame it moves a deltaTime*slerpSpeed fraction of the gap, about
        // 0.08 at 60 fps with speed 5.
        if (Following)
            transform.position = Vector3.Slerp(transform.position, playerTransform.position + new Vector3(offset.x, -playerTransform.position.y + transform.position.y, offset.y), Time.deltaTime * slerpSpeed);
    }
}
