/*
 * Runs player spawning and the coin-room transition for a level. Start clears the gem and key
 * flags, restores normal time, spawns, and subscribes Spawn to revives. Spawn only picks a usable
 * tile and places the spawn effect there; TriggerSpawn later creates the player and weapon at that
 * stored spawnPoint, so Spawn must run first. Entering and leaving the coin room are timed
 * coroutines that hide or show worldSpecificObjects, reset every registered Lava, and move the
 * player next to the stored door.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

/*
 * The LevelManager spawns the player when the current level has finished loading
 */
public class LevelManager : MonoBehaviour
{
    [TabGroup("Spawn Prefabs"), SerializeField] private GameObject[] playerPrefabs = default;
    [TabGroup("Spawn Prefabs"), SerializeField] private GameObject[] weaponPrefabs = default;
    [TabGroup("Spawn Info"), SerializeField] private GameObject spawnFx = default;
    [TabGroup("Spawn Info"), SerializeField] private LayerMask tileLayers = default;

    [TabGroup("Spawn FX"), SerializeField] private float shakeDuration = default;
    [TabGroup("Spawn FX"), SerializeField] private Vector2 shakeMagnitude = default;
    [TabGroup("Spawn FX"), SerializeField] private float shakeSpeed = default;

    [TabGroup("Spawn FX"), SerializeField] private GameObject[] worldSpecificObjects = default;

    private Transform playerTransform;
    private Vector2 spawnPoint;

    public event Action<Transform> SpawnHandler;
    public event Action<Vector3> EnterCoinRoomHandler;
    public event Action<Vector3> ExitCoinRoomHandler;

    public float coinWorldTransitionDuration;

    private Vector3 doorPosition;
    public LayerMask enemyLayerMask;

    public List<Lava> lavas = new List<Lava>();

    void Start()
    {
        GameManager.Singleton.CollectedGem = GameManager.Singleton.CollectedKey = false;
        Time.timeScale = 1f;
        Spawn();
        GameManager.Singleton.ReviveHandler += Spawn;
    }

    void OnDestroy()
    {
        GameManager.Singleton.ReviveHandler -= Spawn;
    }

    public void Spawn()
    {
        // A revive while in the coin room takes the exit path instead, which respawns at its end.
        if (GameManager.Singleton.InCoinRoom)
        {
            GameManager.Singleton.InvokeExitCoinRoom();
            ExitCoinRoomRevive();
            return;
        }

        spawnPoint = transform.position;
        // An existing player is replaced, and the respawn search starts from where that player
        // stood.
        if (playerTransform != null)
        {
            spawnPoint = playerTransform.position;
            Destroy(playerTransform.gameObject);
        }

        RaycastHit2D hit = Physics2D.Raycast(new Vector2(spawnPoint.x, -10f), Vector2.up, 20f, tileLayers);
        int offset = 0;
        // The search moves one column right while the column has no tile, a tile carrying a trap,
        // or the tile named Cinder Tile. Columns 0 to 30 are tried, and at 31 only the effect is
        // placed, at the world origin.
        while (hit.collider == null || hit.collider.GetComponentInChildren<ITrap>() != null || hit.collider.gameObject.name == "Cinder Tile")
        {
            offset++;
            hit = Physics2D.Raycast(new Vector2(spawnPoint.x + offset, -10f), Vector2.up, 20f, tileLayers);
            if (offset > 30)
            {
                Instantiate(spawnFx, Vector3.zero, Quaternion.identity);
                return;
            }
        }

        // The spawn point sits half a unit above the chosen tile, and TriggerSpawn adds another
        // half unit for the player.
        spawnPoint = new Vector2(hit.collider.transform.position.x, hit.collider.transform.position.y + 0.5f);

        // Kills the first enemy on a 20-unit vertical line centred on the spawn point.
        RaycastHit2D enemyHit = Physics2D.Linecast(spawnPoint - Vector2.up * 10f, spawnPoint + Vector2.up * 10f, enemyLayerMask);
        if(enemyHit.collider != null)
        {
            enemyHit.collider.GetComponent<Enemy>().CurrentHealth = -1;
        }

        Instantiate(spawnFx, spawnPoint, Quaternion.identity);
    }

    public void TriggerSpawn()
    {
        ScreenShake.Singleton.StartShake(shakeDuration, shakeMagnitude, shakeSpeed);
        // The selected character and weapon values index directly into the prefab arrays, and the
        // weapon is parented to the new player.
        playerTransform = Instantiate(playerPrefabs[GameManager.Singleton.SelectedCharacter], spawnPoint + Vector2.up * 0.5f, Quaternion.identity).transform;
        Instantiate(weaponPrefabs[GameManager.Singleton.SelectedWeapon], playerTransform);

        SpawnHandler?.Invoke(playerTransform);
    }

    public void EnterCoinRoom(Vector3 position)
    {
        // Player input is blocked for the whole transition; GenerateCoinRoom gives it back after
        // moving the player.
        playerTransform.GetComponent<PlayerManager>().CanAct = false;
        doorPosition = position;
        StartCoroutine(GenerateCoinRoom(position));
    }

    IEnumerator GenerateCoinRoom(Vector3 position)
    {
        // Waits half the transition before swapping the world.
        yield return new WaitForSeconds(coinWorldTransitionDuration / 2f);

        EnterCoinRoomHandler?.Invoke(position);

        for (int i = 0; i < worldSpecificObjects.Length; i++)
        {
            worldSpecificObjects[i].SetActive(false);
        }

        for (int i = 0; i < lavas.Count; i++)
        {
            lavas[i].ResetLava();
        }

        GameManager.Singleton.InCoinRoom = true;

        playerTransform.position = doorPosition + Vector3.up;
        playerTransform.GetComponent<PlayerManager>().CanAct = true;
    }

    public void ExitCoinRoom()
    {
        playerTransform.GetComponent<PlayerManager>().CanAct = false;
        StartCoroutine(ExitRoom());
    }

    public void ExitCoinRoomRevive()
    {
        StartCoroutine(ExitRoomRevive());
    }

    IEnumerator ExitRoom()
    {
        // The two waits add up to half the transition: with coinWorldTransitionDuration 2, the
        // player moves after 0.75 s and regains control 0.25 s later.
        yield return new WaitForSeconds(3f * coinWorldTransitionDuration / 8f);

        playerTransform.position = doorPosition + Vector3.up;
        // Snaps the camera to the player's x at height 1 and depth -10.
        Camera.main.transform.position = new Vector3(playerTransform.position.x, 1f, -10f);

        ExitCoinRoomHandler?.Invoke(doorPosition);

        for (int i = 0; i < worldSpecificObjects.Length; i++)
        {
            worldSpecificObjects[i].SetActive(true);
        }

        for (int i = 0; i < lavas.Count; i++)
        {
            lavas[i].ResetLava();
        }

        yield return new WaitForSeconds(coinWorldTransitionDuration / 8f);

        GameManager.Singleton.InCoinRoom = false;
        playerTransform.GetComponent<PlayerManager>().CanAct = true;
    }

    /// <summary>
    /// Runs the same exit steps as ExitRoom, but instead of restoring control it replaces the
    /// player through a new spawn search starting above the door.
    /// </summary>
    IEnumerator ExitRoomRevive()
    {
        yield return new WaitForSeconds(3f * coinWorldTransitionDuration / 8f);

        playerTransform.position = doorPosition + Vector3.up;
        Camera.main.transform.position = new Vector3(playerTransform.position.x, 1f, -10f);

        ExitCoinRoomHandler?.Invoke(doorPosition);

        for (int i = 0; i < worldSpecificObjects.Length; i++)
        {
            worldSpecificObjects[i].SetActive(true);
        }

        for (int i = 0; i < lavas.Count; i++)
        {
            lavas[i].ResetLava();
        }

        yield return new WaitForSeconds(coinWorldTransitionDuration / 8f);

        GameManager.Singleton.InCoinRoom = false;

        spawnPoint = transform.position;
        if (playerTransform != null)
        {
            spawnPoint = playerTransform.position;
            Destroy(playerTransform.gameObject);
        }

        RaycastHit2D hit = Physics2D.Raycast(new Vector2(spawnPoint.x, -10f), Vector2.up, 20f, tileLayers);
        int offset = 0;
        // Unlike Spawn, this search accepts any tile, including trapped or cinder ones, and clears
        // no enemies from the spawn column.
        while (hit.collider == null)
        {
            offset++;
            hit = Physics2D.Raycast(new Vector2(spawnPoint.x + offset, -10f), Vector2.up, 20f, tileLayers);
            if (offset > 30)
            {
                Instantiate(spawnFx, Vector3.zero, Quaternion.identity);
                yield break;
            }
        }

        spawnPoint = new Vector2(hit.collider.transform.position.x, hit.collider.transform.position.y + 0.5f);

        Instantiate(spawnFx, spawnPoint, Quaternion.identity);
    }
}
