/*
 * Links nearby blenders that sit roughly on a shared axis, draws a stretched bridge sprite between
 * each linked pair, and fills each closed 2x2 square of links with a centre sprite. Trigger enter
 * and exit keep a list of overlapping blenders current, CheckConnections turns those into links
 * while the rigidbody sleeps, and Update then draws bridges and centre sprites every frame. A link
 * is stored on both blenders: each side takes a slot, records the opposite direction and lists the
 * other in goosConnected. All bridge and centre sprites come from one static pool of 500 renderers
 * shared by every blender.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This basically blend the "squares" of tilemaps, but organically, wich is pretty cool! 
/// Not based on tiles at all, pure primitive jello goo magic.
/// </summary>
[RequireComponent(typeof(BoxCollider2D), typeof(Rigidbody2D))]
public class GooBlender : MonoBehaviour
{
    /// <summary>
    /// One link slot: the direction it points from this blender, the partner it reaches and the
    /// pooled sprite that draws it. A slot whose connectedTo is null is free.
    /// </summary>
    public class GooConnection
    {
        public enum ConnectionType { None, Up, Down, Left, Right };

        public ConnectionType connectionWay;
        public SpriteRenderer connectionSprite;
        public GooBlender owner;
        public GooBlender connectedTo;

        public float alphaValue;
        public float originalScale;
        public float connectionStrength;

        // Helps keep track of weather to draw or not this core connection.
        public bool renderable;
    }

    /// <summary>
    /// A centre fill shared by the four corners of one square. Each corner keeps the same instance
    /// in its centralConnections, so Update reaches it up to four times per frame;
    /// canBeRenderedThisFrame lets only the first call draw it.
    /// </summary>
    [System.Serializable]
    public class CentralCoreConnection
    {
        public float alphaValue;
        public GooBlender owner;
        public SpriteRenderer connectionSprite;
        /// <summary>
        /// Set once a corner loses a neighbour; from then on the sprite fades out instead of
        /// following the square.
        /// </summary>
        public bool deleting;
        public List<GooBlender> connections = new List<GooBlender>();
        public bool canBeRenderedThisFrame = true;

        /// <summary>
        /// Starts the fade-out when the square is complete and any corner still lists the leaving
        /// blender as linked. Remove does nothing when the leaving blender is not a corner, but
        /// deleting is still set.
        /// </summary>
        public void CheckIfConnectionExists(GooBlender exitingGoo)
        {
            for (int i = 0; i < connections.Count; i++)
            {
                if (connections[i].goosConnected.Contains(exitingGoo) && connections.Count == 4)
                {
                    Debug.Log("asdasd");
                    connections.Remove(exitingGoo);
                    deleting = true;
                }
            }
        }
    }

    /// <summary>
    /// Looks up the SpriteRenderer on first use and caches it; if none is attached, it searches
    /// again on each access.
    /// </summary>
    public SpriteRenderer mySprite
    {
        get
        {
            if (privMySprite == null)
            {
                this.privMySprite = this.GetComponent<SpriteRenderer>();
            }
            return privMySprite;
        }
    }

    /// <summary>
    /// Returns the centre sprite to the pool by deactivating it, since GetRenderableSprite hands
    /// out inactive renderers. Clearing connectionSprite makes both branches of ProccessCentralCore
    /// skip this entry from then on.
    /// </summary>
    public void BreakCentralCoreConnection(CentralCoreConnection coreConnection)
    {
        coreConnection.connectionSprite.gameObject.SetActive(false);
        coreConnection.connectionSprite = null;
        coreConnection.canBeRenderedThisFrame = false;
        
        coreConnection = null;
    }
    private SpriteRenderer privMySprite;
    BoxCollider2D myCollider;
    Rigidbody2D rigidBody2D;


    /// <summary>
    /// Static pool shared by every blender; a renderer counts as in use while its GameObject is
    /// active.
    /// </summary>
    static List<SpriteRenderer> cores = new List<SpriteRenderer>();
    /// <summary>
    /// Parent of the pooled renderers; Start builds the pool only while this is null.
    /// </summary>
    static GameObject coreHolder;

    /// <summary>
    /// Four slots, with at most one per direction, because CheckConnections refuses a direction
    /// already in connectedWays.
    /// </summary>
    GooConnection[] connections = new GooConnection[4];
    bool checkForCentralCoreConnection;

    /// <summary>
    /// Directions taken by this blender's links; the partner holds the opposite direction.
    /// </summary>
    public List<GooConnection.ConnectionType> connectedWays = new List<GooConnection.ConnectionType>();
    /// <summary>
    /// Blenders whose triggers overlap this one, whether linked or not.
    /// </summary>
    List<GooBlender> goosNearMe = new List<GooBlender>();
    /// <summary>
    /// Linked partners; every link adds an entry on both sides.
    /// </summary>
    public List<GooBlender> goosConnected = new List<GooBlender>();
    public List<CentralCoreConnection> centralConnections = new List<CentralCoreConnection>();

    void Start()
    {
        myCollider = GetComponent<BoxCollider2D>();
        rigidBody2D = GetComponent<Rigidbody2D>();
        // Trigger colliders on a kinematic body, so blenders detect each other by overlap but are
        // never pushed by physics.
        myCollider.isTrigger = true;
        rigidBody2D.isKinematic = true;

        for (int i = 0; i < connections.Length; i++)
        {
            connections[i] = new GooConnection();
        }

        // Create Core Holder and fill the sprite pool.
        if (coreHolder == null)
        {
            // Unity reports a destroyed holder as null after a scene reload, and the static list
            // would still hold the destroyed renderers, so it is emptied before refilling.
            cores.Clear();
            coreHolder = new GameObject();
            coreHolder.name = "_CoreHolder";

            for (int i = 0; i < 500; i++)
            {
                cores.Add(new GameObject().AddComponent<SpriteRenderer>());
                // Each pooled renderer starts far away, fully transparent and inactive, and takes
                // its material from whichever blender builds the pool.
                cores[cores.Count - 1].transform.position = new Vector3(100000, 0, 0);
                cores[cores.Count - 1].sharedMaterial = mySprite.sharedMaterial;
                cores[cores.Count - 1].transform.parent = coreHolder.transform;
                cores[cores.Count - 1].color = new Color(0, 0, 0, 0);
                cores[cores.Count - 1].gameObject.SetActive(false);
                cores[cores.Count - 1].gameObject.layer = LayerMask.NameToLayer("Goo");
            }
        }
    }

    /// <summary>
    /// Requests a square search from this blender in its next LateUpdate.
    /// </summary>
    public void EnableCoreCheck()
    {
        checkForCentralCoreConnection = true;
    }

    /// <summary>
    /// New links form only while the rigidbody sleeps, so a moving blender keeps its links but
    /// gains none. Bridges and centres are drawn every frame.
    /// </summary>
    void Update()
    {
        if (rigidBody2D.IsSleeping())
        {
            CheckConnections();
        }

        for (int i = 0; i < connections.Length; i++)
        {
            ProcessCore(connections[i]);
        }

        for (int i = 0; i < centralConnections.Count; i++)
        {
            ProccessCentralCore(centralConnections[i]);
        }
    }

    private void LateUpdate()
    {
        // This runs after every Update, so it re-arms each shared centre; next frame the first
        // corner to reach it draws it again.
        for (int i = 0; i < centralConnections.Count; i++)
        {
            centralConnections[i].canBeRenderedThisFrame = true;
        }


        if (checkForCentralCoreConnection)
        {
            checkForCentralCoreConnection = false;
            // The search treats this blender as the bottom-left corner and walks Up, Right, Down.
            // Four entries mean a closed square: self, top-left, top-right, bottom-right.
            List<GooBlender> blenders = new List<GooBlender>();
            blenders.Add(this);
            blenders = CheckSquareConnection(GooConnection.ConnectionType.Up, blenders);

            // A square is found only from its bottom-left corner, which then owns the centre.
            // HasCentralCore keeps that corner from building a second centre while its first is
            // live.
            if (blenders.Count == 4 && !HasCentralCore())
            {
                CreateCentralCoreConnection(blenders);
            }
        }
    }

    /// <summary>
    /// Counts only centres owned here that still hold a sprite and are not fading.
    /// </summary>
    private bool HasCentralCore()
    {
        for (int i = 0; i < centralConnections.Count; i++)
        {
            if (centralConnections[i].owner == this && centralConnections[i].connectionSprite != null && !centralConnections[i].deleting)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the first slot pointing in connType, or null. Asking for None returns a slot that
    /// has no direction, if one exists.
    /// </summary>
    public GooConnection GetConnection(GooConnection.ConnectionType connType)
    {
        for (int i = 0; i < connections.Length; i++)
        {
            if (connections[i].connectionWay == connType)
            {
                return connections[i];
            }
        }

        return null;
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        GooBlender goo = col.GetComponent<GooBlender>();
        // Only blenders are tracked, each one once.
        if (goo != null && !goosNearMe.Contains(goo))
            goosNearMe.Add(goo);
    }

    void OnTriggerExit2D(Collider2D col)
    {
        // A non-blender collider gives null here, which goosNearMe never contains, so
        // ClearConnection ignores it.
        ClearConnection(col.GetComponent<GooBlender>());
    }

    /// <summary>
    /// Flags the blender linked to this one in connDirection for a square search. If no slot points
    /// that way, nothing happens.
    /// </summary>
    void CentralCoreCheck(GooConnection.ConnectionType connDirection)
    {
        for (int i = 0; i < connections.Length; i++)
        {
            if (connections[i].connectionWay == connDirection)
            {
                connections[i].connectedTo.EnableCoreCheck();
            }
        }
    }

    /// <summary>
    /// Takes a pooled sprite, copies this blender's sprite and colour, and registers the one shared
    /// instance with all four corners. If the pool is empty, it returns null and registers nothing,
    /// and nothing retries until something sets the check flag again.
    /// </summary>
    CentralCoreConnection CreateCentralCoreConnection(List<GooBlender> blenders)
    {
        CentralCoreConnection coreConnection = new CentralCoreConnection();
        coreConnection.owner = blenders[0]; // First is always the original GooBlender.
        coreConnection.connections = blenders;
        coreConnection.connectionSprite = GetRenderableSprite();
        if (coreConnection.connectionSprite == null)
            return null;
        coreConnection.connectionSprite.sprite = mySprite.sprite;
        coreConnection.connectionSprite.color = mySprite.color;

        for (int i = 0; i < blenders.Count; i++)
        {
            blenders[i].centralConnections.Add(coreConnection);
        }

        return coreConnection;
    }

    void ProccessCentralCore(CentralCoreConnection centralCore)
    {
        // Spread used for opacity: the largest distance from the sprite's current position (last
        // frame's centre) to any corner, never below 1.
        float largestDistance = 1f;
        if (centralCore.connections.Count == 4 && centralCore.canBeRenderedThisFrame && centralCore.deleting == false && centralCore.connectionSprite != null)
        {
            for (int i = 0; i < centralCore.connections.Count; i++)
            {
                largestDistance = Mathf.Max(Vector3.Distance(centralCore.connectionSprite.transform.position, centralCore.connections[i].transform.position), largestDistance);
            }

            largestDistance = largestDistance * 0.25f;
            
            Color sprColor = centralCore.connectionSprite.color;
            // Target opacity. With every corner within 1 unit, 1 * 0.25 + 0.2 = 0.45; with the
            // farthest corner 2 units away, 0.5 + 0.2 = 0.7.
            var scaleChange = (largestDistance) + 0.2f;
            centralCore.alphaValue += scaleChange;

            // Moves alpha 1% of the way toward the target on each call, so the centre fades in
            // gradually: from 0 toward 0.45, the first step gives 0.0045.
            sprColor.a -= (sprColor.a - scaleChange) * 0.01f;

            // Corners 0 and 2 are this blender and its diagonal (top-right), so their midpoint is
            // the centre of the square.
            centralCore.connectionSprite.transform.position = (centralCore.connections[2].transform.position - centralCore.connections[0].transform.position) * 0.5f + centralCore.connections[0].transform.position;
            centralCore.connectionSprite.color = sprColor;

            centralCore.canBeRenderedThisFrame = false;
        }

        // Fade-out: alpha is clamped to 0..1, then drops by Time.deltaTime on each call. Once it
        // goes below zero, the sprite returns to the pool.
        if (centralCore.canBeRenderedThisFrame && centralCore.deleting && centralCore.connectionSprite != null)
        {            
            Color c = centralCore.connectionSprite.color;
            c.a = Mathf.Clamp01(c.a);
            c.a = c.a - Time.deltaTime;
            centralCore.connectionSprite.color = c;            

            if(c.a < 0)
            {
                centralCore.deleting = false;
                BreakCentralCoreConnection(centralCore);
            }
        }        
    }

    /// <summary>
    /// Drops the leaving blender from both lists, lets each shared centre react, then frees every
    /// slot that pointed at it and releases that slot's direction. Only this blender's state
    /// changes here.
    /// </summary>
    void ClearConnection(GooBlender gooBlender)
    {
        if (goosNearMe.Contains(gooBlender))
        {
            goosConnected.Remove(gooBlender);
            goosNearMe.Remove(gooBlender);

            for (int i = 0; i < centralConnections.Count; i++)
            {
                centralConnections[i].CheckIfConnectionExists(gooBlender);
            }

            for (int i = 0; i < connections.Length; i++)
            {
                if (connections[i].connectedTo == gooBlender)
                {
                    connectedWays.Remove(connections[i].connectionWay);
                    ResetConnection(connections[i]);
                }
            }
        }
    }

    /// <summary>
    /// Tries each nearby, unlinked blender in turn. Both sides need a free slot, and the offset
    /// must lie close to an axis. A match sets the direction on this side and the opposite on the
    /// other, records both in connectedWays and goosConnected, and flags a square search.
    /// </summary>
    void CheckConnections()
    {
        float dotRight = 0.0f;
        float dotUp = 0.0f;

        for (int i = 0; i < goosNearMe.Count; i++)
        {
            // 0.95 is the cosine of about 18 degrees. A neighbour at offset (1, 0.2) gives
            // dotRight of about 0.98 and links Right; one at (1, 0.5) gives about 0.89 and links
            // nothing.
            float connectionThreshold = 0.95f;
            dotRight = Vector3.Dot((goosNearMe[i].transform.position - transform.position).normalized, Vector3.right);
            dotUp = Vector3.Dot((goosNearMe[i].transform.position - transform.position).normalized, Vector3.up);

            GooConnection freeSlot = GetFreeConnection();

            if (freeSlot != null && !goosConnected.Contains(goosNearMe[i]))
            {
                GooConnection otherFreeSlot = goosNearMe[i].GetFreeConnection();
                if (otherFreeSlot != null)
                {
                    bool hasConnected = false;
                    if (freeSlot.connectedTo == null && otherFreeSlot.connectedTo != this)
                    {
                        if (dotUp > connectionThreshold)
                        {
                            // Connecting Top
                            if (goosNearMe[i].connectedWays.Contains(GooConnection.ConnectionType.Down) ||
                                connectedWays.Contains(GooConnection.ConnectionType.Up))
                            {
                                // This returns rather than skips, so a direction already taken on
                                // either side ends the whole scan for this call; the remaining
                                // neighbours wait for the next sleeping frame.
                                return;
                            }

                            freeSlot.connectionWay = GooConnection.ConnectionType.Up;
                            connectedWays.Add(GooConnection.ConnectionType.Up);

                            otherFreeSlot.connectionWay = GooConnection.ConnectionType.Down;
                            goosNearMe[i].connectedWays.Add(GooConnection.ConnectionType.Down);

                            hasConnected = true;

                            checkForCentralCoreConnection = true;
                        }
                        else if (dotUp < -connectionThreshold)
                        {
                            // Connecting Bottom
                            if (goosNearMe[i].connectedWays.Contains(GooConnection.ConnectionType.Up) ||
                            connectedWays.Contains(GooConnection.ConnectionType.Down))
                            {
                                return;
                            }

                            freeSlot.connectionWay = GooConnection.ConnectionType.Down;
                            connectedWays.Add(GooConnection.ConnectionType.Down);

                            otherFreeSlot.connectionWay = GooConnection.ConnectionType.Up;
                            goosNearMe[i].connectedWays.Add(GooConnection.ConnectionType.Up);

                            hasConnected = true;
                            checkForCentralCoreConnection = true;
                        }
                        else if (dotRight > connectionThreshold)
                        {
                            // Connecting Right
                            if (goosNearMe[i].connectedWays.Contains(GooConnection.ConnectionType.Left) ||
                            connectedWays.Contains(GooConnection.ConnectionType.Right))
                            {
                                return;
                            }

                            // Also flags the blender linked below the new neighbour for a square
                            // search.
                            goosNearMe[i].CentralCoreCheck(GooConnection.ConnectionType.Down);

                            freeSlot.connectionWay = GooConnection.ConnectionType.Right;
                            connectedWays.Add(GooConnection.ConnectionType.Right);

                            otherFreeSlot.connectionWay = GooConnection.ConnectionType.Left;
                            goosNearMe[i].connectedWays.Add(GooConnection.ConnectionType.Left);

                            hasConnected = true;
                            checkForCentralCoreConnection = true;
                        }
                        else if (dotRight < -connectionThreshold)
                        {
                            // Connecting Left
                            if (goosNearMe[i].connectedWays.Contains(GooConnection.ConnectionType.Right) ||
                            connectedWays.Contains(GooConnection.ConnectionType.Left))
                            {
                                return;
                            }

                            goosNearMe[i].CentralCoreCheck(GooConnection.ConnectionType.Down);

                            freeSlot.connectionWay = GooConnection.ConnectionType.Left;
                            connectedWays.Add(GooConnection.ConnectionType.Left);

                            otherFreeSlot.connectionWay = GooConnection.ConnectionType.Right;
                            goosNearMe[i].connectedWays.Add(GooConnection.ConnectionType.Right);

                            hasConnected = true;
                            checkForCentralCoreConnection = true;

                            // When linking Left, the neighbour lies to the left, so it is also
                            // asked to run its own square search.
                            goosNearMe[i].EnableCoreCheck();
                        }

                        // The pair is recorded on both sides only when a direction matched;
                        // otherwise both slots stay free.
                        if (hasConnected)
                        {
                            goosConnected.Add(goosNearMe[i]);
                            goosNearMe[i].goosConnected.Add(this);
                            freeSlot.connectedTo = goosNearMe[i];
                            otherFreeSlot.connectedTo = this;

                            // Both slots record this blender's x scale.
                            freeSlot.originalScale = transform.localScale.x;
                            otherFreeSlot.originalScale = transform.localScale.x;
                        }
                    }

                    // Only the slot on this side becomes renderable. Each linked pair therefore
                    // draws one bridge, from the blender that formed the link, while the partner's
                    // slot stays non-renderable.
                    freeSlot.renderable = (freeSlot.connectedTo != null) ? true : false;
                }
            }
        }
    }

    /// <summary>
    /// First slot with no partner, or null when all four are taken.
    /// </summary>
    GooConnection GetFreeConnection()
    {
        for (int i = 0; i < connections.Length; i++)
        {
            if (connections[i].connectedTo == null)
            {
                return connections[i];
            }
        }
        return null;
    }

    bool CompareConnectionStrength()
    {
        return false;
    }

    /// <summary>
    /// Hands out the first inactive pooled renderer and activates it to mark it used. Returns null
    /// when all 500 are active, and callers then draw nothing.
    /// </summary>
    SpriteRenderer GetRenderableSprite()
    {
        for (int i = 0; i < cores.Count; i++)
        {
            if (!cores[i].gameObject.activeSelf)
            {
                cores[i].gameObject.SetActive(true);
                return cores[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Draws one bridge. It takes a pooled sprite on first use, retrying on later frames if the
    /// pool was empty, then stretches it from this blender to its partner.
    /// </summary>
    void ProcessCore(GooConnection gooCon)
    {
        if (!gooCon.renderable)
            return;

        if (gooCon.connectedTo != null)
        {
            if (gooCon.connectionSprite == null)
            {
                gooCon.connectionSprite = GetRenderableSprite();
                if (gooCon.connectionSprite != null)
                    gooCon.connectionSprite.sprite = mySprite.sprite;
            }


            if (gooCon.connectionSprite != null)
            {
                gooCon.alphaValue += Time.deltaTime;
                gooCon.alphaValue = Mathf.Clamp01(gooCon.alphaValue);

                // Colour comes from this blender's sprite, but alpha carries on from the bridge's
                // current value, so it eases rather than jumps.
                Color sprColor = mySprite.color;
                sprColor.a = gooCon.connectionSprite.color.a;

                Vector3 dirOfGoo = gooCon.connectedTo.transform.position - transform.position;
                // Squaring maxDot dims bridges that lean off an axis: a straight one gives 1, and
                // one at 18 degrees gives 0.95 squared, about 0.90.
                float dotTwo = Mathf.Abs(Vector3.Dot(dirOfGoo.normalized, Vector3.up));
                float dotOne = Mathf.Abs(Vector3.Dot(dirOfGoo.normalized, Vector3.right));

                float maxDot = Mathf.Max(dotTwo, dotOne);
                maxDot = Mathf.Pow(maxDot, 2);
                // Target opacity falls with distance. Partners 1 unit apart on an axis give (1 - 1
                // + 0.68) * 1 = 0.68; at 1.68 apart the target is 0, and farther apart it is
                // negative.
                float distance = (1 - Vector3.Distance(transform.position, gooCon.connectedTo.transform.position) + 0.68f) * maxDot;

                // Alpha moves 10% of the way to the target each frame.
                sprColor.a -= (sprColor.a - distance) * 0.1f;

               
                gooCon.connectionSprite.color = sprColor;

                // The sprite is centred halfway to the partner, and its x scale is set to the full
                // gap, so a sprite one unit wide spans from centre to centre.
                gooCon.connectionSprite.transform.position = transform.position;
                gooCon.connectionSprite.transform.position += dirOfGoo * 0.5f;

                Vector3 sprLocalScale = gooCon.connectionSprite.transform.localScale;
                sprLocalScale.x = dirOfGoo.magnitude;
                gooCon.connectionSprite.transform.localScale = sprLocalScale;

                gooCon.connectionSprite.transform.rotation = Quaternion.identity;
                // Vector3.Angle is unsigned (0 to 180), so the sign comes from which blender is
                // higher. A partner at (1, -1) gives 45, flipped to -45, so the sprite points
                // down-right.
                gooCon.connectionSprite.transform.rotation = Quaternion.AngleAxis(Vector3.Angle(dirOfGoo, Vector3.right) * ((transform.position.y > gooCon.connectedTo.transform.position.y) ? -1 : 1), Vector3.forward);
            }
        }
    }

    /// <summary>
    /// Returns the slot to its free state: no direction, no partner, sprite deactivated back into
    /// the pool, not renderable.
    /// </summary>
    void ResetConnection(GooConnection conn)
    {
        conn.connectionWay = GooConnection.ConnectionType.None;

        if (conn.connectionSprite != null)
        {
            conn.connectionSprite.gameObject.SetActive(false);
        }

        conn.connectionSprite = null;

        if (conn.owner != null)
            conn.owner = null;

        conn.connectedTo = null;
        conn.alphaValue = 0;
        conn.originalScale = 0;
        conn.connectionStrength = 0;
        conn.renderable = false;
    }

    /// <summary>
    /// Walks the square clockwise from the bottom-left corner, taking Up, then Right, then Down,
    /// each step from the blender just reached. It stops at four entries or when the next link is
    /// missing, so a result shorter than 4 means no square.
    /// </summary>
    public List<GooBlender> CheckSquareConnection(
        GooConnection.ConnectionType directionToBeSearched,
        List<GooBlender> gooBlenderList)
    {
        if (gooBlenderList.Count == 4)
        {
            return gooBlenderList;
        }

        // Each recursive call runs on the last blender added, so centralGoo is this blender and
        // the slots read below are its own.
        GooBlender centralGoo = gooBlenderList[gooBlenderList.Count - 1];

        for (int i = 0; i < centralGoo.connections.Length; i++)
        {
            // Only Up, Right and Down steps exist; three steps already give four corners, so the
            // side back to the start is not checked.
            if (connections[i].connectionWay == directionToBeSearched)
            {
                if (connections[i].connectionWay == GooConnection.ConnectionType.Up)
                {
                    gooBlenderList.Add(connections[i].connectedTo);

                    return connections[i].connectedTo.CheckSquareConnection(GooConnection.ConnectionType.Right, gooBlenderList);
                }
                else if (connections[i].connectionWay == GooConnection.ConnectionType.Right)
                {
                    gooBlenderList.Add(connections[i].connectedTo);
                    return connections[i].connectedTo.CheckSquareConnection(GooConnection.ConnectionType.Down, gooBlenderList);
                }
                else if (connections[i].connectionWay == GooConnection.ConnectionType.Down)
                {
                    gooBlenderList.Add(connections[i].connectedTo);
                    return connections[i].connectedTo.CheckSquareConnection(GooConnection.ConnectionType.Left, gooBlenderList);
                }
            }

        }

        return gooBlenderList;
    }
}
