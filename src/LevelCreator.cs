/*
 * Builds an endless row of tiles and a separate temporary coin room. Start sorts the inspector
 * tiles by type and runs GenerateLevel, which lays a starting stretch and then sets outOfSpawn.
 * Only after that do jumps and GenerateTiles add tiles, and not while in the coin room or after
 * game over. Each tile sits tileSpacing right of the previous one, at a height that moves one step
 * after random-length runs. A queue tracks the tiles so the oldest can be destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Handles the spawning of level tiles
/// </summary>
public class LevelCreator : MonoBehaviour
{
    [SerializeField] private Tile[] levelTiles;
    [SerializeField, Range(0, 1)] private float basicTileSpawnChance;
    [SerializeField, Range(0, 1)] private float trapTileSpawnChance;
    [SerializeField, Range(0, 1)] private float consumableTileSpawnChance;
    [SerializeField, Range(0, 1)] private float specialTileSpawnChance;
    [SerializeField] private float tileSpacing;
    /// <summary>
    /// These are extra tiles kept behind the buffer: GenerateTile destroys the oldest once the
    /// queue holds more than tileBufferLength + trailingTiles.
    /// </summary>
    [SerializeField] private int trailingTiles;

    /// <summary>
    /// This is the run length range for one height. Random.Range with ints excludes y, so
    /// heightDuration lies in [x, y-1].
    /// </summary>
    [SerializeField] private Vector2Int heightDurationBounds;
    [SerializeField] private Vector2Int coinRoomLength;
    [SerializeField] private int tileBufferLength;
    [SerializeField] private Vector2 maxYBounds;
    [SerializeField] private float verticalTiling;
    [SerializeField] private Transform coinRoomTransform;
    [SerializeField] private GameObject unlockedDoor;
    [SerializeField] private Tile gemTile;
    /// <summary>
    /// Lets the gem tile come out at most once per LevelCreator lifetime, because it is reset only
    /// in Start.
    /// </summary>
    private bool gemTileSpawned = false;

    private readonly List<Tile> basicTiles = new List<Tile>();
    private readonly List<Tile> trapTiles = new List<Tile>();
    private readonly List<Tile> coinTiles = new List<Tile>();
    private readonly List<Tile> specialTiles = new List<Tile>();

    private Transform playerTransform;
    private Queue<Transform> tileBuffer;

    private float yPos;
    /// <summary>
    /// heightIndex counts the tiles placed at the current height, and a new height is rolled once
    /// it exceeds heightDuration.
    /// </summary>
    private int heightDuration;
    private int heightIndex;
    private Vector2 previousPosition;
    private float random;
    /// <summary>
    /// Stays false until GenerateLevel finishes, so jump and GenerateTiles requests made during the
    /// initial build are ignored.
    /// </summary>
    private bool outOfSpawn = false;

    private void Start()
    {
        outOfSpawn = false;
        gemTileSpawned = false;
        tileBuffer = new Queue<Transform>();
        LevelManager levelManager = FindObjectOfType<LevelManager>();
        levelManager.SpawnHandler += OnSpawn;
        levelManager.EnterCoinRoomHandler += GenerateCoinRoom;
        levelManager.ExitCoinRoomHandler += DestroyCoinRoom;

        // Find Tiles
        basicTiles.AddRange(levelTiles.Where(t => t.type == TileType.Normal));
        trapTiles.AddRange(levelTiles.Where(t => t.type == TileType.Trap));
        coinTiles.AddRange(levelTiles.Where(t => t.type == TileType.Consumable));
        specialTiles.AddRange(levelTiles.Where(t => t.type == TileType.Special));

        if (coinRoomTransform == null)
        {
            coinRoomTransform = GameObject.Find("Coin Room").transform;
        }
        StartCoroutine(GenerateLevel());
    }

    /// <summary>
    /// Removes every child of the coin room and does not read the position argument. Unity defers
    /// Destroy to the end of the frame, so the loop still visits every child.
    /// </summary>
    private void DestroyCoinRoom(Vector3 obj)
    {
        foreach (Transform tile in coinRoomTransform)
        {
            Destroy(tile.gameObject);
        }
    }

    /// <summary>
    /// Grab the transform of the currently spawned player
    /// </summary>
    /// <param name="playerTransform">The transform of the player</param>
    private void OnSpawn(Transform playerTransform)
    {
        this.playerTransform = playerTransform;
        playerTransform.GetComponent<PlayerMovement>().JumpEvent += OnJump;
    }

    public void GenerateTiles(int tileCount)
    {
        // The gate is checked once per call, so tiles already queued by TileGeneration keep coming
        // even if the state changes partway through.
        if (GameManager.Singleton.InCoinRoom || GameManager.Singleton.GameOver || !outOfSpawn) return;
        StartCoroutine(TileGeneration(tileCount));
    }

    private IEnumerator TileGeneration(int amount)
    {
        for (int i = 0; i < amount; i++)
        {
            yield return null;
            GenerateTile();
        }
    }

    /// <summary>
    /// Spawns a tile when the player jumps
    /// </summary>
    private void OnJump()
    {
        if (GameManager.Singleton.InCoinRoom || GameManager.Singleton.GameOver || !outOfSpawn) return;
        GenerateTile();
    }

    /// <summary>
    /// Create a tile and update the tile list
    /// </summary>
    private void GenerateTile()
    {
        // If the heightIndex is above the heightDuration
        // grab a new height duration
        if (heightIndex > heightDuration)
        {
            // random is -1, 0 or 1, and the loop retries while the height would not change. A drop
            // below the lower bound becomes one step up, and a rise above the upper bound becomes
            // one step down. For example, with step 1, previous y 0 and lower bound 0, a roll of
            // -1 gives yPos 1.
            do
            {
                random = Random.Range(-1, 2);
                yPos = previousPosition.y + random * verticalTiling;
                if (yPos < maxYBounds.x)
                {
                    yPos = previousPosition.y + verticalTiling;
                    break;
                }

                if (yPos > maxYBounds.y)
                {
                    yPos = previousPosition.y - random * verticalTiling;
                    yPos = previousPosition.y - verticalTiling;
                    break;
                }
            } while (Mathf.Approximately(yPos, previousPosition.y));

            // The new run starts at index 0 and continues while heightIndex <= heightDuration, so
            // a duration of 3 gives 4 tiles at that height.
            heightDuration = Random.Range(heightDurationBounds.x, heightDurationBounds.y);
            heightIndex = 0;
        }

        GameObject tile = Instantiate(GetTile().tile, previousPosition + new Vector2(tileSpacing, 0), Quaternion.identity, transform);
        tileBuffer.Enqueue(tile.transform);
        // For example, tileBufferLength 10 with trailingTiles 3 keeps 13 tiles, and enqueuing the
        // 14th destroys the oldest.
        if (tileBuffer.Count > tileBufferLength + trailingTiles)
        {
            Destroy(tileBuffer.Dequeue().gameObject);
        }

        // The final height is yPos clamped into the bounds measured from this object's y, and
        // previousPosition then takes that clamped value.
        tile.transform.position = new Vector3(tile.transform.position.x,
            Mathf.Clamp(yPos, transform.position.y + maxYBounds.x, transform.position.y + maxYBounds.y), 0);
        previousPosition = tile.transform.position;

        heightIndex++;
    }

    private IEnumerator GenerateLevel()
    {
        // Fills the starting stretch within one frame with tileBufferLength tiles, without
        // trimming the queue.
        previousPosition = transform.position;
        yPos = transform.position.y;
        heightDuration = Random.Range(heightDurationBounds.x, heightDurationBounds.y);
        heightIndex = 0;
        random = Random.Range(-1, 2);

        for (int i = 0; i < tileBufferLength; i++)
        {
            // The first four tiles are the first basic tile at the start height, giving a flat
            // opening, and they do not advance the height run.
            if (i < 4)
            {
                var tile = Instantiate(basicTiles[0].tile, previousPosition + new Vector2(tileSpacing, 0), Quaternion.identity, transform);
                tileBuffer.Enqueue(tile.transform);
                tile.transform.position = new Vector3(tile.transform.position.x,
                    Mathf.Clamp(tile.transform.position.y, transform.position.y + maxYBounds.x, transform.position.y + maxYBounds.y), 0);
                previousPosition = tile.transform.position;
                continue;
            }

            if (heightIndex > heightDuration)
            {
                // Unlike GenerateTile, this roll only rejects a zero step and leaves the bounds to
                // the clamp below.
                do
                {
                    random = Random.Range(-1, 2);
                    yPos = previousPosition.y + random * verticalTiling;
                } while (Mathf.Approximately(yPos, previousPosition.y));

                heightDuration = Random.Range(heightDurationBounds.x, heightDurationBounds.y);
                heightIndex = 0;
            }

            // Picks uniformly from all levelTiles and rerolls traps, so the opening has no traps
            // and ignores spawn chances. The loop needs at least one non-trap entry to finish.
            int index = Random.Range(0, levelTiles.Length);
            while (levelTiles[index].type == TileType.Trap)
            {
                index = Random.Range(0, levelTiles.Length);
            }

            var levelTile = Instantiate(levelTiles[index].tile, previousPosition + new Vector2(tileSpacing, 0), Quaternion.identity, transform);
            levelTile.transform.position = new Vector3(levelTile.transform.position.x,
                Mathf.Clamp(yPos, transform.position.y + maxYBounds.x, transform.position.y + maxYBounds.y), 0);
            previousPosition = levelTile.transform.position;
            heightIndex++;
            tileBuffer.Enqueue(levelTile.transform);
        }

        outOfSpawn = true;
        yield return null;
    }

    /// <summary>
    /// The local yPos, heightDuration, heightIndex and random shadow the fields, so building the
    /// room leaves the main path's height state untouched.
    /// </summary>
    public void GenerateCoinRoom(Vector3 startPos)
    {
        // Starting one unit left places the entry door at startPos.x - 1 + tileSpacing.
        Vector2 basePos = (Vector2)startPos + Vector2.left;
        float yPos = startPos.y;
        int roomLength = Random.Range(coinRoomLength.x, coinRoomLength.y + 1);
        int heightDuration = Random.Range(heightDurationBounds.x, heightDurationBounds.y);
        int heightIndex = 0;

        float random = Random.Range(-1, 2);
        GameObject roomDoor = Instantiate(unlockedDoor, basePos + new Vector2(tileSpacing, 0), Quaternion.identity, coinRoomTransform);
        roomDoor.transform.position = new Vector3(roomDoor.transform.position.x,
            Mathf.Clamp(yPos, transform.position.y + maxYBounds.x, transform.position.y + maxYBounds.y), 0);
        basePos = roomDoor.transform.position;
        roomDoor.GetComponentInChildren<Door>().used = true;

        // Fills the positions between the two doors, so roomLength 6 gives 4 coin tiles and 6
        // objects in all. A length of 2 or less gives no coin tiles.
        for (int i = 1; i < roomLength - 1; i++)
        {
            // Roll for height
            if (heightIndex > heightDuration)
            {
                do
                {
                    random = Random.Range(-1, 2);
                    yPos = basePos.y + random * verticalTiling;
                } while (Mathf.Approximately(yPos, basePos.y));

                heightDuration = Random.Range(heightDurationBounds.x, heightDurationBounds.y);
                heightIndex = 0;
            }
            // Coin tiles are chosen uniformly from coinTiles, ignoring spawnChance, and parented
            // under coinRoomTransform so that DestroyCoinRoom removes them.
            GameObject tile = Instantiate(coinTiles[Random.Range(0, coinTiles.Count)].tile, basePos + new Vector2(tileSpacing, 0), Quaternion.identity, coinRoomTransform);
            tile.transform.position = new Vector3(tile.transform.position.x,
                Mathf.Clamp(yPos, transform.position.y + maxYBounds.x, transform.position.y + maxYBounds.y), 0);
            basePos = tile.transform.position;
            heightIndex++;
        }

        GameObject endDoor = Instantiate(unlockedDoor, basePos + new Vector2(tileSpacing, 0), Quaternion.identity, coinRoomTransform);
        endDoor.transform.position = new Vector3(endDoor.transform.position.x,
            Mathf.Clamp(yPos, transform.position.y + maxYBounds.x, transform.position.y + maxYBounds.y), 0);
    }

    /// <summary>
    /// Retrieve a random tile based on spawn chances
    /// </summary>
    /// <returns>The new tile</returns>
    private Tile GetTile()
    {
        // Picks a category by weight, then a tile inside it. For example, chances 0.5, 0.2, 0.2
        // and 0.1 sum to 1, so a roll of 0.65 falls in [0.5, 0.7) and gives a trap. Random.value
        // can return exactly 1; then no branch matches and the Normal defaults stay.
        float randomTile = Random.value * (basicTileSpawnChance + trapTileSpawnChance + consumableTileSpawnChance + specialTileSpawnChance);
        TileType type = TileType.Normal;
        List<Tile> list = basicTiles;

        // Find the type of tile we are spawning
        if (randomTile < basicTileSpawnChance)
        {
            type = TileType.Normal;
            list = basicTiles;
        }
        else if (randomTile < basicTileSpawnChance + trapTileSpawnChance)
        {
            type = TileType.Trap;
            list = trapTiles;
        }
        else if (randomTile < basicTileSpawnChance + trapTileSpawnChance + consumableTileSpawnChance)
        {
            type = TileType.Consumable;
            list = coinTiles;
        }
        else if (randomTile < basicTileSpawnChance + trapTileSpawnChance + consumableTileSpawnChance + specialTileSpawnChance)
        {
            type = TileType.Special;
            list = specialTiles;
        }

        // If there is no chance of a special tile just spawn a normal tile
        if (specialTileSpawnChance < 0.001f && type == TileType.Special)
        {
            type = TileType.Normal;
            list = basicTiles;
        }

        // Combine all the spawn chances of the type together
        float finalValue = 1;
        switch (type)
        {
            case TileType.Normal:
                finalValue = basicTiles.Sum(t => t.spawnChance);
                break;
            case TileType.Consumable:
                finalValue = coinTiles.Sum(t => t.spawnChance);
                break;
            case TileType.Trap:
                finalValue = trapTiles.Sum(t => t.spawnChance);
                break;
            case TileType.Special:
                finalValue = specialTiles.Sum(t => t.spawnChance);
                break;
        }

        // Add the gem spawn chance
        if (!gemTileSpawned) finalValue += gemTile.spawnChance;

        // Pick the new spawn chance
        float tile = Random.value * finalValue;

        // Return the gem tile if only one spawned this round
        if (!gemTileSpawned && tile < gemTile.spawnChance)
        {
            gemTileSpawned = true;
            return gemTile;
        }

        // Find the list that matches the chance
        int index = 0;
        // Entry i wins when the roll is below the gem weight (while the gem is unspawned) plus the
        // weights of entries 0..i, and if none wins, entry 0 is used. For example, gem 0.1 with
        // weights 0.3 and 0.6: a roll of 0.05 gives the gem, 0.35 gives entry 0, and 0.7 gives
        // entry 1.
        for (int i = 0; i < list.Count; i++)
        {
            float sum = list[i].spawnChance + (gemTileSpawned ? 0 : gemTile.spawnChance);
            for (int j = 0; j < i; j++)
            {
                sum += list[j].spawnChance;
            }

            if (tile < sum)
            {
                index = i;
                break;
            }
        }

        return list[index];
    }
}
