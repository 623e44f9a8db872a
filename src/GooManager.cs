/*
 * Holds the single manager that GooChunk and GooCleaner reach through instance. At Awake it builds
 * each goo type's eight-entry prefab array from the inspector settings. Chunks read these arrays,
 * place tiles as children of the manager, and probe cells with CheckTileValidity, which uses
 * FindGooTileFromPos to detect existing goo.
 */
using System.Collections.Generic;
using UnityEngine;
using CreativeSpore.SuperTilemapEditor;


public class GooManager : MonoBehaviour
{
    [System.Serializable]
    public class SplatPrefabs
    {
        public GameObject ceiling;
        public GameObject leftWall;
        public GameObject rightWall;
        public GameObject ground;

        /// <summary>
        /// Index layout shared with GooChunk's prefab IDs: 1 ground, 3 right wall, 4 left wall, 6
        /// ceiling. Entries 0, 2, 5 and 7 stay null, so PlaceGoo makes nothing at corner cells.
        /// </summary>
        public GameObject[] BuildArray()
        {
            GameObject[] returnArray = new GameObject[8];
            returnArray[0] = null;
            returnArray[1] = ground;
            returnArray[2] = null;
            returnArray[3] = rightWall;
            returnArray[4] = leftWall;
            returnArray[5] = null;
            returnArray[6] = ceiling;
            returnArray[7] = null;
            return returnArray;
        }
    }

    [System.Serializable]
    public class GooSettings
    {
        public string name;
        public Goo.GooType gooType;
        public SplatPrefabs splatPrefabs;
        [HideInInspector]
        public GameObject[] gooTileIDs;
        public void BuildTileList()
        {
            gooTileIDs = splatPrefabs.BuildArray();
        }
    }

    public static GooManager instance;

    public List<GooSettings> gooSettings = new List<GooSettings>();
    private List<GooSplat> gooSplats = new List<GooSplat>();

    [HideInInspector]
    public float maxPlayerWalkSpeed;

    public GameObject[] slipperySizePrefabs;

    private void Awake()
    {
        // A newly awakened manager destroys the previous manager's whole GameObject, so the latest
        // one wins.
        if (instance != null)
            Destroy(instance.gameObject);
        instance = this;
        for (int i = 0; i < gooSettings.Count; i++)
        {
            gooSettings[i].BuildTileList();
        }
    }

    // Use this for initialization
    void Start()
    {
        UpdateWalkSpeed();
    }
    private void Update()
    {
        // Only shrinks the list's spare capacity; it removes no entries.
        gooSplats.TrimExcess();
    }

    #region Getters

    public void UpdateWalkSpeed()
    {
        // Requires Player.player to exist; Start calls this once.
        maxPlayerWalkSpeed = Player.player.maxWalkVel;
    }

    /// <summary>
    /// The first settings entry with a matching type wins; the result is null when no entry has the
    /// type.
    /// </summary>
    public GameObject[] GetTileIDsFromType(Goo.GooType type)
    {
        for (int i = 0; i < gooSettings.Count; i++)
        {
            if (gooSettings[i].gooType == type)
                return gooSettings[i].gooTileIDs;
        }
        return null;
    }

    #endregion

    public void AddSplatToList(GooSplat newSplat)
    {
        gooSplats.Add(newSplat);
    }

    public void DestroyGoo(GameObject toDestroy)
    {
        Debug.Log("Wha?");
        // Only objects carrying a GooTile are affected, and removal goes through that tile's own
        // splat holder.
        if (toDestroy.GetComponent<GooTile>() != null)
        {
            GooTile gooThisTile = toDestroy.GetComponent<GooTile>();
            gooThisTile.GetSplatHolder().DestroyGoo(gooThisTile);
        }
    }

    public GameObject PlaceGoo(Vector2 pos, GameObject splatPrefab)
    {
        if (splatPrefab != null)
        {
            // The new tile is parented under the manager, then moved to pos in world space.
            GameObject temp = Instantiate(splatPrefab, instance.gameObject.transform);
            temp.transform.position = pos;
            return temp;
        }
        return null;
    }
    #region Validity Checking

    public enum ValidityStatus
    {
        Pass,
        AlreadyGoo,
        NoTileFound
    };

    public bool CheckAlreadyGooed(Vector2 pos)
    {
        foreach (GooTile gooTile in FindGooTileFromPos(pos))
        {
            // Returns true as soon as any GooTile is found at the point.
            return true;
        }
        return false;
    }

    /// <summary>
    /// Checks validity of where to spread next. Pass means goo can go there, AlreadyGoo means the spot already holds goo, and NoTileFound means there is nothing to spread onto.
    /// </summary>
    public ValidityStatus CheckTileValidity(GameObject levelTileMap, Vector2 pos)
    {
        Tile tileAtPos = Tools.GetTileFromPosition(levelTileMap, pos);
        int levelTileLayer = (1 << LayerMask.NameToLayer("Default")) + (1 << LayerMask.NameToLayer("GooBorder"));
        // Existing goo is checked first, so a gooed cell reports AlreadyGoo even when it is solid.
        // A tile whose collider type is None gives NoTileFound.
        if (CheckAlreadyGooed(pos))
            return ValidityStatus.AlreadyGoo;
        if (tileAtPos != null)
        {
            if (tileAtPos.collData.type != eTileCollider.None)
                return ValidityStatus.Pass;
        }
        else
        {
            // With no tile at the point, a zero-direction raycast there on the Default and
            // GooBorder layers passes only for a OneWay-tagged collider.
            RaycastHit2D hit = Physics2D.Raycast(pos, Vector2.zero, 0.1f, levelTileLayer);
            if (hit.collider != null)
                if (hit.collider.tag == "OneWay")
                    return ValidityStatus.Pass;
        }
        return ValidityStatus.NoTileFound;
    }

    public List<GooTile> FindGooTileFromPos(Vector2 pos)
    {
        List<GooTile> gooList = new List<GooTile>();
        int gooLayer = (1 << LayerMask.NameToLayer("Default")) + (1 << LayerMask.NameToLayer("GooBorder"));
        // Every collider at the point on the Default and GooBorder layers that carries a GooTile
        // is collected, so one cell can yield several tiles; an empty list means no goo.
        Collider2D[] colArray = Physics2D.OverlapPointAll(pos, gooLayer);
        if (colArray.Length > 0)
        {
            GooTile gooTile = null;
            for (int i = 0; i < colArray.Length; i++)
            {
                gooTile = colArray[i].GetComponent<GooTile>();
                if (gooTile != null)
                {
                    gooList.Add(gooTile);
                }
            }
        }
        return gooList;
    }
    #endregion
}
