// Stand-in for CreativeSpore.SuperTilemapEditor.STETilemap and TilemapUtils (a grid of tiles a host fills, in local cells).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CreativeSpore.SuperTilemapEditor
{
    public class STETilemap : MonoBehaviour
    {
        public Vector2 CellSize = Vector2.one;
        [NonSerialized] readonly Dictionary<(int, int), Tile> tiles = new Dictionary<(int, int), Tile>();

        public Tile GetTile(int gridX, int gridY)
        {
            Tile tile;
            tiles.TryGetValue((gridX, gridY), out tile);
            return tile;
        }

        public void SetTile(int gridX, int gridY, Tile tile)
        {
            if (tile == null) tiles.Remove((gridX, gridY)); else tiles[(gridX, gridY)] = tile;
        }
    }

    public static class TilemapUtils
    {
        public static int GetGridX(STETilemap tilemap, Vector2 locPosition) { return Mathf.FloorToInt(locPosition.x / tilemap.CellSize.x); }
        public static int GetGridY(STETilemap tilemap, Vector2 locPosition) { return Mathf.FloorToInt(locPosition.y / tilemap.CellSize.y); }
    }
}
