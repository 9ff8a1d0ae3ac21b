/*
 * Pairs a tile prefab with its category and its spawn chance.
 */
using UnityEngine;

public enum TileType {
    Normal, Trap, Consumable, Special
}

[System.Serializable]
public struct Tile {
    public GameObject tile;
    public TileType type;
    public float spawnChance;
}
