/*
 * Turns a flying goo chunk into a splat of goo tiles laid along the level's tile surface. Each
 * physics step the chunk circle-casts ahead along its velocity. On a qualifying hit it either
 * hands the goo to a GooPlat or calls StartGooSpread, which snaps the hit point to a tile cell,
 * picks a surface prefab ID from the hit normal and places the first tile. CheckGooSpread then
 * walks cell by cell, recursing until gooSpread is used up and probing neighbours through
 * CheckLeftRight and CheckUpDown. The shared hitInfo, levelTileMap, initHitPos and splatHolder
 * fields tie these steps together, so StartGooSpread must run right after a cast and before any
 * probing.
 */
using System.Collections.Generic;
using UnityEngine;
using CreativeSpore.SuperTilemapEditor;

public class GooChunk : Goo
{
    /// <summary>
    /// Number of cells the spread may step away from the first tile along each direction it takes;
    /// with 2, a flat floor gets up to five tiles: the hit cell and two on each side. A value above
    /// 0 also lets the spread replace goo belonging to other splats.
    /// </summary>
    public int gooSpread;
    public bool instantSplat;
    /// <summary>
    /// While true the chunk is pinned in place each step until the player's hook targets it.
    /// </summary>
    public bool holdAtStart;
    [Tooltip("0 means no death")]
    public float lifeTime;
    public GameObject deathParticle;
    private PhysObject physObj;
    /// <summary>
    /// Center of the first goo cell. Corner adjustment may move it by one cell, and CheckGooSpread
    /// compares against it to recognise its first call.
    /// </summary>
    private Vector2 initHitPos;
    /// <summary>
    /// Result of the last cast; StartGooSpread reads its point and normal, so it must come from the
    /// cast that triggered the spread.
    /// </summary>
    private RaycastHit2D hitInfo;
    /// <summary>
    /// The object the cast hit, used as the tilemap for every validity check once the spread
    /// starts.
    /// </summary>
    private GameObject levelTileMap;
    /// <summary>
    /// Created once per chunk and shared by every tile it places; CheckJoinOrReplace only removes
    /// tiles whose holder differs from this one.
    /// </summary>
    private GooSplat splatHolder;
    /// <summary>
    /// Last nonzero velocity, so the direction of travel survives a step where the body has
    /// stopped; it feeds the one-way side test.
    /// </summary>
    private Vector3 previousVelocity = Vector3.zero;
    /// <summary>
    /// Indexed by goo prefab ID 0 to 7; Start replaces it with the array GooManager built for this
    /// goo type.
    /// </summary>
    private GameObject[] tilePrefabs = new GameObject[8];
    List<Vector3> tilePositions = new List<Vector3>();
    /// <summary>
    /// Set when a one-way platform is struck while moving mostly sideways; cleared on every new
    /// hit.
    /// </summary>
    private bool oneWaySide;
    private float prevGravScale;
    
    private void Start()
    {
        physObj = GetComponent<PhysObject>();
        // Reads the per-type array that GooManager builds in its Awake.
        tilePrefabs = GooManager.instance.GetTileIDsFromType(gooType);
        if (instantSplat)
        {
            int mask = 1 << LayerMask.NameToLayer("Default");
            // Looks up to 2 units straight down on the Default layer only. previousVelocity is set
            // as if the chunk had fallen, and a miss removes the chunk at once.
            hitInfo = Physics2D.Raycast(transform.position, Vector3.down, 2f, mask);
            if (hitInfo.collider != null)
            {
                previousVelocity = Vector3.down;
                StartGooSpread(hitInfo.collider.gameObject);
            }
            else
                GameObject.Destroy(this.gameObject);
        }
    }

    private void FixedUpdate()
    {
        // Collision is probed only while moving, because the cast direction is the normalized
        // velocity.
        if (physObj.GetRB().velocity != Vector2.zero)
            DetectCollision();
        if (holdAtStart)
        {
            // Once the player's hook targets this body it is released for good; until then HoldVel
            // keeps it at zero velocity for two physics steps' worth of time, renewed every step.
            if (Player.player.GetHookTar() == physObj)
                holdAtStart = false;
            else
                physObj.HoldVel(Vector2.zero, Time.fixedDeltaTime * 2f);
        }

        if (physObj != null)
        {
            // Bounce-on-hit is switched off every step, whatever turned it on.
            if (physObj.GetBounceOnHit())
                physObj.SetBounceOnHit(false);
            // Only nonzero velocities are stored, so previousVelocity keeps the last real
            // direction of travel.
            if (physObj.GetRB().velocity != Vector2.zero)
                previousVelocity = physObj.GetRB().velocity;
        }
    }

	private void DetectCollision()
    {
        // Casts a circle of radius 0.5 for 0.5 units along the travel direction on the Default and
        // NoGoo layers. A NoGoo-tagged hit simply removes the chunk.
        int mask = (1 << LayerMask.NameToLayer("Default")) + (1 << LayerMask.NameToLayer("NoGoo"));
        hitInfo = Physics2D.CircleCast(transform.position, 0.5f, physObj.GetRB().velocity.normalized, 0.5f, mask);
        if (hitInfo.collider != null)
        {
            oneWaySide = false;
            if (hitInfo.collider.tag == "NoGoo")
            {
                GameObject.Destroy(this.gameObject);
                return;
            }
            else if (hitInfo.collider.tag == "OneWay")
            {
                // A one-way platform counts only when Tools.CheckOneWay accepts the current
                // velocity; otherwise the chunk keeps flying. A travel direction within 60 degrees
                // of horizontal (|dot| above 0.5) marks a side hit. For example, previous velocity
                // (3, -1) gives a dot of about 0.95.
                if (!Tools.CheckOneWay(hitInfo.collider.gameObject, physObj.GetRB().velocity))
                    return;
                float leftRightCheck = Vector3.Dot(previousVelocity.normalized, Vector3.right);
                if (leftRightCheck > 0.5f || leftRightCheck < -0.5f)
                    oneWaySide = true;
            }
            // The particle spawns one unit ahead of the chunk along its velocity.
            if (deathParticle != null)
                Instantiate(deathParticle, transform.position + 1 * (Vector3)physObj.GetRB().velocity.normalized, deathParticle.transform.rotation);
            // Only the four listed goo types splat, and only faster than 1 unit per second; slower
            // hits and other types leave the chunk flying. A GooPlat takes the goo itself, and the
            // chunk is removed.
            switch (gooType)
            {
                case GooType.Acidic:
                case GooType.Bouncy:
                case GooType.Sticky:
                case GooType.Slippery:
                    if (physObj.GetRB().velocity.magnitude > 1f)
                    {
                        if (hitInfo.collider.GetComponent<GooPlat>())
                        {
                            hitInfo.collider.GetComponent<GooPlat>().SplatPlatform(gooType, lifeTime);
                            GameObject.Destroy(this.gameObject);
                        }
                        else
                            StartGooSpread(hitInfo.collider.gameObject);
                    }
                    break;
            }            
        }
    }

    /// <summary>
    /// Touching a GooBlock removes the chunk without leaving goo.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D col)
    {
        if (col.gameObject.GetComponent<GooBlock>() != null)
            GameObject.Destroy(this.gameObject);
    }
    #region Tiling Functions
    #region Goo Spread

    /// <summary>
    /// Places the first tile and starts the recursive spread. The inward normal (-hitInfo.normal)
    /// dotted with up and with right tells which face was struck: a vertical part beyond 0.5 means
    /// a floor or ceiling, anything else a wall. Prefab IDs follow GooManager's array: 1 ground, 3
    /// right wall, 4 left wall, 6 ceiling.
    /// </summary>
    void StartGooSpread(GameObject inObj)
    {
        initHitPos = hitInfo.point;
        levelTileMap = inObj;
        float upOrDownHitTest = 0f;
        float leftOrRightHitTest = 0f;
        int gooPrefabID = -1;
        SpreadDir spreadDir = SpreadDir.None;
        GooManager.ValidityStatus validity = GooManager.ValidityStatus.Pass;
        GooTile gooAtPoint = null;
        GameObject gooToMake = null;
        if (hitInfo.normal != Vector2.zero)
        {
            upOrDownHitTest = Vector3.Dot(-hitInfo.normal, Vector3.up);
            leftOrRightHitTest = Vector3.Dot(-hitInfo.normal, Vector3.right);
        }
        else
        {
            // A zero normal is handled as a floor hit.
            upOrDownHitTest = -1;
            leftOrRightHitTest = 0;
            Debug.Log("There was an error");
        }
        Tools.DrawCircle(initHitPos, 0.5f, Color.red, 2f);
        if (oneWaySide)
        {
            // Side hits on one-way platforms use the platform object's own position and a ground
            // tile. A spreadCount of 0 means neighbouring goo is never replaced on this path.
            initHitPos = inObj.transform.position;
            gooPrefabID = 1;
            spreadDir = CheckLeftRight(initHitPos, 0, true, true);
        }
        else
        {
            #region Check what side the initial hit was on
            if (upOrDownHitTest > 0.5f || upOrDownHitTest < -0.5f)
            {
                // Snaps the point to a cell center: x to the middle of its column, y half a cell
                // into the surface. Hit point (3.2, 5.0) with normal (0, 1) gives upOrDown -1, so
                // x = 3.5 and y = round(5.0) - 0.5 = 4.5, which is the cell just under the floor
                // line.
                initHitPos.x = Mathf.Floor(initHitPos.x) + 0.5f;
                if (upOrDownHitTest > 0)
                {
                    // Ceiling hit: the chosen cell is the one above the hit point.
                    initHitPos.y = Mathf.Round(initHitPos.y) + 0.5f;
                    validity = GooManager.instance.CheckTileValidity(levelTileMap, initHitPos);
                    if (validity == GooManager.ValidityStatus.Pass)
                    {
                        gooPrefabID = 6;
                    }
                    else if (validity == GooManager.ValidityStatus.NoTileFound)
                    {
                        // NoTileFound means the snapped cell is empty, as can happen near a tile
                        // edge. The corner adjust may then move initHitPos one cell sideways onto
                        // a solid tile.
                        gooPrefabID = LeftRightCornerAdjust(upOrDownHitTest);
                    }
                    else if (validity == GooManager.ValidityStatus.AlreadyGoo)
                    {
                        // Goo from another splat may be removed here when gooSpread is above 0.
                        // The ID stays the plain surface one either way.
                        CheckJoinOrReplace(initHitPos, gooSpread);
                        gooPrefabID = 6;
                    }
                }
                else
                {
                    initHitPos.y = Mathf.Round(initHitPos.y) - 0.5f;
                    validity = GooManager.instance.CheckTileValidity(levelTileMap, initHitPos);
                    if (validity == GooManager.ValidityStatus.Pass)
                    {
                        gooPrefabID = 1;
                    }
                    else if (validity == GooManager.ValidityStatus.NoTileFound)
                    {
                        gooPrefabID = LeftRightCornerAdjust(upOrDownHitTest);
                    }
                    else if (validity == GooManager.ValidityStatus.AlreadyGoo)
                    {
                        CheckJoinOrReplace(initHitPos, gooSpread);
                        gooPrefabID = 1;
                    }
                }
                // Floors and ceilings spread sideways, walls vertically.
                spreadDir = CheckLeftRight(initHitPos, gooSpread, true, true);
            }
            else
            {
                // Wall hit: y snaps to a row center, and x moves half a cell into the wall, to the
                // right when leftOrRight is positive and to the left otherwise.
                initHitPos.y = Mathf.Floor(initHitPos.y) + 0.5f;
                if (leftOrRightHitTest > 0)
                {
                    initHitPos.x = Mathf.Round(initHitPos.x) + 0.5f;
                    validity = GooManager.instance.CheckTileValidity(levelTileMap, initHitPos);
                    if (validity == GooManager.ValidityStatus.Pass)
                    {
                        gooPrefabID = 3;
                    }
                    else if (validity == GooManager.ValidityStatus.NoTileFound)
                    {
                        gooPrefabID = UpDownCornerAdjust(leftOrRightHitTest);
                    }
                    else if (validity == GooManager.ValidityStatus.AlreadyGoo)
                    {
                        CheckJoinOrReplace(initHitPos, gooSpread);
                        gooPrefabID = 3;
                    }
                }
                else
                {
                    initHitPos.x = Mathf.Round(initHitPos.x) - 0.5f;
                    validity = GooManager.instance.CheckTileValidity(levelTileMap, initHitPos);
                    if (validity == GooManager.ValidityStatus.Pass)
                    {
                        gooPrefabID = 4;
                    }
                    else if (validity == GooManager.ValidityStatus.NoTileFound)
                    {
                        gooPrefabID = UpDownCornerAdjust(leftOrRightHitTest);
                    }
                    else if (validity == GooManager.ValidityStatus.AlreadyGoo)
                    {
                        CheckJoinOrReplace(initHitPos, gooSpread);
                        gooPrefabID = 4;
                    }
                }
                spreadDir = CheckUpDown(initHitPos, gooSpread, true, true);
            }
            #endregion
        }
        // Rechecks the final cell. Any result but Pass removes the chunk without placing goo, for
        // example goo that was not replaced or an empty cell the corner adjust could not escape.
        validity = GooManager.instance.CheckTileValidity(levelTileMap, initHitPos);
        if (validity != GooManager.ValidityStatus.Pass)
        {
            GameObject.Destroy(this.gameObject);
            return;
        }
        else
        {
            if (splatHolder == null)
            {
                // The holder is created at the first tile's position and named after the goo type.
                splatHolder = new GameObject().AddComponent<GooSplat>();
                splatHolder.transform.position = initHitPos;
                splatHolder.Initialize(lifeTime, levelTileMap, gooType);
                splatHolder.gameObject.name = gooType.ToString() + " Splat Holder";
            }
            // PlaceGoo returns null for a null prefab entry, so gooAtPoint may stay null.
            gooToMake = GooManager.instance.PlaceGoo(initHitPos, tilePrefabs[gooPrefabID]);
            if (gooToMake != null)
            {
                gooAtPoint = gooToMake.GetComponent<GooTile>();
                if (gooAtPoint != null)
                {
                    gooAtPoint.Initialize(gooPrefabID, spreadDir, splatHolder, lifeTime);
                    // A first tile that spreads in one direction or none sits at an edge of the
                    // splat, so it is marked as an end tile.
                    if (gooAtPoint.GetSpreadDir() != SpreadDir.LeftRight && gooAtPoint.GetSpreadDir() != SpreadDir.UpDown)
                        gooAtPoint.SetEndTile(true);
                }
            }
        }
        CheckGooSpread(initHitPos, gooPrefabID, spreadDir, gooSpread);
    }
    /// <summary>
    /// Recursive step. It picks the prefab for the cell at nextHitPosition from the previous tile's
    /// ID and the direction moved, places it, then recurses one cell further with spreadCount
    /// reduced by one. A negative count ends that branch.
    /// </summary>
    void CheckGooSpread(Vector2 nextHitPosition, int prevGooID, SpreadDir prevDir, int spreadCount)
    {
        if (spreadCount >= 0)
        {
            Vector2 initHit = nextHitPosition;
            SpreadDir spreadDir = SpreadDir.None;
            int gooPrefabID = -1;
            GooTile gooAtPoint = null;
            GameObject gooToMake = null;
            // The first call lands on initHitPos, which StartGooSpread already filled, so it only
            // carries the ID and direction forward.
            if (initHit != initHitPos)
            {
                // Flat IDs 1, 3, 4 and 6 first probe one perpendicular neighbour. If it passes,
                // the ID becomes a corner ID (0, 2, 5 or 7) and the spread turns that way;
                // otherwise the surface ID is kept and the neighbours along the line are probed.
                // Corner IDs keep the incoming direction and map back to a flat ID on the next
                // step. For example, ground (1) moving Right with a passing cell above gives 7 and
                // turns Up, and the next cell up becomes 3.
                switch (prevGooID)
                {
                    case -1:
                        Debug.Log("You should not be here. Why are you here.");
                        break;
                    case 0:
                        spreadDir = prevDir;
                        if (prevDir == SpreadDir.Right)
                        {
                            gooPrefabID = 6;
                        }
                        else if (prevDir == SpreadDir.Down)
                        {
                            gooPrefabID = 4;
                        }
                        break;
                    case 1:
                        spreadDir = CheckUpDown(initHit, spreadCount, false, false);
                        if (spreadDir == SpreadDir.Up)
                        {
                            if (prevDir == SpreadDir.Left)
                            {
                                gooPrefabID = 5;
                            }
                            else if (prevDir == SpreadDir.Right)
                            {
                                gooPrefabID = 7;
                            }
                        }
                        else
                        {
                            spreadDir = CheckLeftRight(initHit, spreadCount);
                            gooPrefabID = 1;
                        }
                        break;
                    case 2:
                        spreadDir = prevDir;
                        if (prevDir == SpreadDir.Left)
                        {
                            gooPrefabID = 6;
                        }
                        else if (prevDir == SpreadDir.Down)
                        {
                            gooPrefabID = 3;
                        }
                        break;
                    case 3:
                        spreadDir = CheckLeftRight(initHit, spreadCount, false);
                        if (spreadDir == SpreadDir.Left)
                        {
                            if (prevDir == SpreadDir.Up)
                            {
                                gooPrefabID = 2;
                            }
                            else if (prevDir == SpreadDir.Down)
                            {
                                gooPrefabID = 7;
                            }
                        }
                        else
                        {
                            spreadDir = CheckUpDown(initHit, spreadCount);
                            gooPrefabID = 3;
                        }
                        break;
                    case 4:
                        spreadDir = CheckLeftRight(initHit, spreadCount, false, false);
                        if (spreadDir == SpreadDir.Right)
                        {
                            if (prevDir == SpreadDir.Up)
                            {
                                gooPrefabID = 0;
                            }
                            else if (prevDir == SpreadDir.Down)
                            {
                                gooPrefabID = 5;
                            }
                        }
                        else
                        {
                            spreadDir = CheckUpDown(initHit, spreadCount);
                            gooPrefabID = 4;
                        }
                        break;
                    case 5:
                        spreadDir = prevDir;
                        if (prevDir == SpreadDir.Right)
                        {
                            gooPrefabID = 1;
                        }
                        else if (prevDir == SpreadDir.Up)
                        {
                            gooPrefabID = 4;
                        }
                        break;
                    case 6:
                        spreadDir = CheckUpDown(initHit, spreadCount, false);
                        if (spreadDir == SpreadDir.Down)
                        {
                            if (prevDir == SpreadDir.Left)
                            {
                                gooPrefabID = 5;
                            }
                            else if (prevDir == SpreadDir.Right)
                            {
                                gooPrefabID = 0;
                            }
                        }
                        else
                        {
                            spreadDir = CheckLeftRight(initHit, spreadCount);
                            gooPrefabID = 6;
                        }
                        break;
                    case 7:
                        spreadDir = prevDir;
                        if (prevDir == SpreadDir.Left)
                        {
                            gooPrefabID = 1;
                        }
                        else if (prevDir == SpreadDir.Up)
                        {
                            gooPrefabID = 3;
                        }
                        break;
                }

                // Corner IDs 0, 2, 5 and 7 are null in the prefab array, so no tile is made at a
                // turn, yet the spread still continues through that cell.
                gooToMake = GooManager.instance.PlaceGoo(nextHitPosition, tilePrefabs[gooPrefabID]);
                if (gooToMake != null)
                {
                    gooAtPoint = gooToMake.GetComponent<GooTile>();
                    if (gooAtPoint != null)
                    {
                        gooAtPoint.Initialize(gooPrefabID, spreadDir, splatHolder, lifeTime);
                        if (gooAtPoint.GetSpreadDir() == SpreadDir.None)
                        {
                            gooAtPoint.SetEndTile(true);
                        }
                    }
                }
            }
            else
            {
                gooPrefabID = prevGooID;
                spreadDir = prevDir;
            }
            // The last cell of a branch is marked as an end tile.
            if (spreadCount - 1 < 0 && gooAtPoint != null)
                gooAtPoint.SetEndTile(true);
            // A fork passes each branch's single direction as its previous direction. initHit
            // moves +1 and then -2, so the second branch starts one cell on the other side of the
            // current cell.
            switch (spreadDir)
            {
                case SpreadDir.LeftRight:
                    initHit.x = initHit.x + 1;
                    CheckGooSpread(initHit, gooPrefabID, SpreadDir.Right, spreadCount - 1);
                    initHit.x = initHit.x - 2;
                    CheckGooSpread(initHit, gooPrefabID, SpreadDir.Left, spreadCount - 1);
                    break;
                case SpreadDir.Left:
                    initHit.x = initHit.x - 1;
                    CheckGooSpread(initHit, gooPrefabID, spreadDir, spreadCount - 1);
                    break;
                case SpreadDir.Right:
                    initHit.x = initHit.x + 1;
                    CheckGooSpread(initHit, gooPrefabID, spreadDir, spreadCount - 1);
                    break;
                case SpreadDir.UpDown:
                    initHit.y = initHit.y + 1;
                    CheckGooSpread(initHit, gooPrefabID, SpreadDir.Up, spreadCount - 1);
                    initHit.y = initHit.y - 2;
                    CheckGooSpread(initHit, gooPrefabID, SpreadDir.Down, spreadCount - 1);
                    break;
                case SpreadDir.Up:
                    initHit.y = initHit.y + 1;
                    CheckGooSpread(initHit, gooPrefabID, spreadDir, spreadCount - 1);
                    break;
                case SpreadDir.Down:
                    initHit.y = initHit.y - 1;
                    CheckGooSpread(initHit, gooPrefabID, spreadDir, spreadCount - 1);
                    break;
                case SpreadDir.None:
                    break;
            }
            // Unity defers Destroy until after the current frame's update, so the remaining
            // recursion still runs on this chunk. Every call repeats the request.
            GameObject.Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Probes the horizontal neighbours of fromPos: both by default, otherwise only the left one
    /// (checkLeft) or only the right one. A neighbour counts when it passes, or when it holds
    /// another splat's goo that CheckJoinOrReplace removes, which needs spreadCount above 0. A
    /// probe can therefore delete foreign goo even when that direction is not taken. Both sides
    /// passing gives LeftRight; neither gives None.
    /// </summary>
    SpreadDir CheckLeftRight(Vector2 fromPos, int spreadCount = 0, bool checkBoth = true, bool checkLeft = true)
    {
        SpreadDir returnDir = SpreadDir.None;
        GooManager.ValidityStatus validity = GooManager.ValidityStatus.Pass;
        if (checkBoth)
        {
            fromPos.x = fromPos.x + 1;
            validity = GooManager.instance.CheckTileValidity(levelTileMap, fromPos);
            if (validity == GooManager.ValidityStatus.Pass || (validity == GooManager.ValidityStatus.AlreadyGoo && CheckJoinOrReplace(fromPos, spreadCount) == 1))
            {
                returnDir = SpreadDir.Right;
            }
            fromPos.x = fromPos.x - 2;
            validity = GooManager.instance.CheckTileValidity(levelTileMap, fromPos);
            if (validity == GooManager.ValidityStatus.Pass || (validity == GooManager.ValidityStatus.AlreadyGoo && CheckJoinOrReplace(fromPos, spreadCount) == 1))
            {
                if (returnDir == SpreadDir.Right)
                    returnDir = SpreadDir.LeftRight;
                else
                    returnDir = SpreadDir.Left;
            }
        }
        else if (checkLeft)
        {
            fromPos.x -= 1;
            validity = GooManager.instance.CheckTileValidity(levelTileMap, fromPos);
            if (validity == GooManager.ValidityStatus.Pass || (validity == GooManager.ValidityStatus.AlreadyGoo && CheckJoinOrReplace(fromPos, spreadCount) == 1))
            {
                returnDir = SpreadDir.Left;
            }
        }
        else
        {
            fromPos.x = fromPos.x + 1;
            validity = GooManager.instance.CheckTileValidity(levelTileMap, fromPos);
            if (validity == GooManager.ValidityStatus.Pass || (validity == GooManager.ValidityStatus.AlreadyGoo && CheckJoinOrReplace(fromPos, spreadCount) == 1))
            {
                returnDir = SpreadDir.Right;
            }
        }
        return returnDir;
    }

    /// <summary>
    /// Vertical counterpart of CheckLeftRight: both neighbours, only the one below (checkDown), or
    /// only the one above.
    /// </summary>
    SpreadDir CheckUpDown(Vector2 fromPos, int spreadCount = 0, bool checkBoth = true, bool checkDown = true)
    {
        SpreadDir returnDir = SpreadDir.None;
        GooManager.ValidityStatus validity = GooManager.ValidityStatus.Pass;
        if (checkBoth)
        {
            fromPos.y = fromPos.y + 1;
            validity = GooManager.instance.CheckTileValidity(levelTileMap, fromPos);
            if (validity == GooManager.ValidityStatus.Pass || (validity == GooManager.ValidityStatus.AlreadyGoo && CheckJoinOrReplace(fromPos, spreadCount) == 1))
            {
                returnDir = SpreadDir.Up;
            }
            fromPos.y = fromPos.y - 2;
            validity = GooManager.instance.CheckTileValidity(levelTileMap, fromPos);
            if (validity == GooManager.ValidityStatus.Pass || (validity == GooManager.ValidityStatus.AlreadyGoo && CheckJoinOrReplace(fromPos, spreadCount) == 1))
            {
                if (returnDir == SpreadDir.Up)
                    returnDir = SpreadDir.UpDown;
                else
                    returnDir = SpreadDir.Down;
            }
        }
        else if (checkDown)
        {
            fromPos.y -= 1;
            validity = GooManager.instance.CheckTileValidity(levelTileMap, fromPos);
            if (validity == GooManager.ValidityStatus.Pass || (validity == GooManager.ValidityStatus.AlreadyGoo && CheckJoinOrReplace(fromPos, spreadCount) == 1))
            {
                returnDir = SpreadDir.Down;
            }
        }
        else
        {
            fromPos.y = fromPos.y + 1;
            validity = GooManager.instance.CheckTileValidity(levelTileMap, fromPos);
            // Debug ray only; it marks goo found above.
            if (validity == GooManager.ValidityStatus.AlreadyGoo)
                Debug.DrawRay(fromPos, Vector3.up, Color.magenta, 5);
            if (validity == GooManager.ValidityStatus.Pass || (validity == GooManager.ValidityStatus.AlreadyGoo && CheckJoinOrReplace(fromPos, spreadCount) == 1))
            {
                returnDir = SpreadDir.Up;
            }
        }
        return returnDir;
    }

    #region Corner Adjustment

    /// <summary>
    /// Used when the snapped floor or ceiling cell is empty. It returns 6 for a ceiling (tileDot
    /// &gt; 0), otherwise 1 for ground. It then moves initHitPos one cell toward the side
    /// CheckLeftRight found passing, trying the opposite side next. With LeftRight or None the
    /// position stays put.
    /// </summary>
    int LeftRightCornerAdjust(float tileDot)
    {
        int returnInt = -1;
        SpreadDir goingHIHI = CheckLeftRight(initHitPos);
        if (tileDot > 0)
        {
            returnInt = 6;
        }
        else
        {
            returnInt = 1;
        }
        if (goingHIHI == SpreadDir.Left)
        {
            if (GooManager.instance.CheckTileValidity(levelTileMap, new Vector2(initHitPos.x - 1, initHitPos.y)) == GooManager.ValidityStatus.Pass)
                initHitPos.x = initHitPos.x - 1;
            else if (GooManager.instance.CheckTileValidity(levelTileMap, new Vector2(initHitPos.x + 1, initHitPos.y)) == GooManager.ValidityStatus.Pass)
                initHitPos.x = initHitPos.x + 1;
        }
        else if (goingHIHI == SpreadDir.Right)
        {
            if (GooManager.instance.CheckTileValidity(levelTileMap, new Vector2(initHitPos.x + 1, initHitPos.y)) == GooManager.ValidityStatus.Pass)
                initHitPos.x = initHitPos.x + 1;
            else if (GooManager.instance.CheckTileValidity(levelTileMap, new Vector2(initHitPos.x - 1, initHitPos.y)) == GooManager.ValidityStatus.Pass)
                initHitPos.x = initHitPos.x - 1;
        }
        return returnInt;
    }

    /// <summary>
    /// Wall counterpart: returns 3 for a positive tileDot, otherwise 4, and shifts initHitPos one
    /// row onto a passing vertical neighbour. For Up it tries the cell below first; for Down it
    /// tries the cell above first.
    /// </summary>
    int UpDownCornerAdjust(float tileDot)
    {
        int returnInt = -1;
        SpreadDir goingHIHI = CheckUpDown(initHitPos);
        if (tileDot > 0)
        {
            returnInt = 3;
        }
        else
        {
            returnInt = 4;
        }
        if (goingHIHI == SpreadDir.Up)
        {
            if (GooManager.instance.CheckTileValidity(levelTileMap, new Vector2(initHitPos.x, initHitPos.y - 1)) == GooManager.ValidityStatus.Pass)
            {
                initHitPos.y = initHitPos.y - 1;
            }
            else if (GooManager.instance.CheckTileValidity(levelTileMap, new Vector2(initHitPos.x, initHitPos.y + 1)) == GooManager.ValidityStatus.Pass)
            {
                initHitPos.y = initHitPos.y + 1;
            }
        }
        else if (goingHIHI == SpreadDir.Down)
        {
            if (GooManager.instance.CheckTileValidity(levelTileMap, new Vector2(initHitPos.x, initHitPos.y + 1)) == GooManager.ValidityStatus.Pass)
            {
                initHitPos.y = initHitPos.y + 1;
            }
            else if (GooManager.instance.CheckTileValidity(levelTileMap, new Vector2(initHitPos.x, initHitPos.y - 1)) == GooManager.ValidityStatus.Pass)
            {
                initHitPos.y = initHitPos.y - 1;
            }
        }
        return returnInt;
    }
    #endregion
    #endregion
    /// <summary>
    /// Returns 1 after removing one GooTile at attemptedPos that belongs to another splat whose
    /// holder does not set blockOverride, and only when spreadCount is above 0; otherwise it
    /// returns -1. At most one tile is removed per call.
    /// </summary>
    int CheckJoinOrReplace(Vector2 attemptedPos, int spreadCount)
    {
        List<GooTile> gooAtPos = GooManager.instance.FindGooTileFromPos(attemptedPos);
        if (gooAtPos.Count > 0)
        {
            for (int i = 0; i < gooAtPos.Count; i++)
            {
                if (spreadCount > 0 && gooAtPos[i].GetSplatHolder() != splatHolder && gooAtPos[i].GetSplatHolder().blockOverride == false)
                {
                    gooAtPos[i].GetSplatHolder().DestroyGoo(gooAtPos[i]);
                    return 1;
                }
            }
        }
        return -1;
    }
    #endregion
}
