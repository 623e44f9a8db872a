using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds every goo tile laid by one blob or one slippery block, so they can be removed or handed
/// on together; it goes once its last tile is gone.
/// </summary>
public class GooSplat : MonoBehaviour
{
    /// <summary>Other goo may not overwrite this splat's tiles.</summary>
    public bool blockOverride;

    private List<GooTile> tiles = new List<GooTile>();

    /// <summary>
    /// Registers the splat with the manager. Each tile keeps its own lifetime, so the lifetime,
    /// tilemap and type are not needed here.
    /// </summary>
    public void Initialize(float lifeTime, GameObject levelTileMap, Goo.GooType gooType)
    {
        Initialize(lifeTime, gooType);
    }

    public void Initialize(float lifeTime, Goo.GooType gooType)
    {
        GooManager.instance.AddSplatToList(this);
    }

    public void AddToWatchList(GooTile tile)
    {
        if (tile == null || tiles.Contains(tile))
            return;
        if (tile.GetSplatHolder() != null && tile.GetSplatHolder() != this)
            tile.GetSplatHolder().tiles.Remove(tile);
        tile.SetSplatHolder(this);
        tiles.Add(tile);
    }

    /// <summary>
    /// Takes over the other splat's tiles and removes the other splat.
    /// </summary>
    public void JoinSplat(GooSplat other)
    {
        if (other == null || other == this)
            return;
        foreach (GooTile tile in other.tiles.ToArray())
            AddToWatchList(tile);
        Destroy(other.gameObject);
    }

    /// <summary>
    /// The tile is deactivated at once so that goo spreading in the same frame finds its cell free.
    /// </summary>
    public void DestroyGoo(GooTile tile)
    {
        tiles.Remove(tile);
        if (tile != null)
        {
            tile.gameObject.SetActive(false);
            Destroy(tile.gameObject);
        }
        if (tiles.Count == 0 && !blockOverride)
            Destroy(gameObject);
    }
}
