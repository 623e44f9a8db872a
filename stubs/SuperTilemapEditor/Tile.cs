// Stand-in for CreativeSpore.SuperTilemapEditor.Tile (a tile with its collider kind).
using System;

namespace CreativeSpore.SuperTilemapEditor
{
    public enum eTileCollider { None, Full, Polygon }

    [Serializable]
    public struct TileColliderData
    {
        public eTileCollider type;
    }

    [Serializable]
    public class Tile
    {
        public TileColliderData collData;
    }
}
