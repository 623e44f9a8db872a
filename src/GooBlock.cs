/*
 * Runs one block of goo whose behaviour depends on its gooType: Acidic, Swallowing or Slippery.
 * The trigger callbacks collect the PhysObjects touching the block into inObjects. Each
 * FixedUpdate then works through that list: it slows or pulls objects in swallowing goo, sinks
 * acidic blocks in acid, and hurts the player while the block is acidified. ReleaseObject undoes
 * those changes when an object leaves or the block is destroyed. A moving slippery block paints
 * goo tiles under its leading edge, and two slippery blocks that collide merge into a larger size
 * prefab that shares their GooSplat.
 */
using UnityEngine;
using System.Collections.Generic;

public class GooBlock : Goo
{
    /// <summary>
    /// Only the Swallowing code reads this. Static clamps an object's vertical speed and slows the
    /// player. Kinetic parents the object to the block and drags it to the centre.
    /// </summary>
    public enum BlockType { Static, Kinetic };

    [Range(0.0f, 1f)]
    public float walkSpeedLimiter = 1f;
    public BlockType blockType;
    /// <summary>
    /// Seconds between one-point hits on the player while the block is acidified; damageTimer
    /// counts up to it.
    /// </summary>
    public float timeUntilDamage;


    [Header("Acidic Goo Settings")]
    public float dissolveSpeed;

    [Header("Swallowing Slime Settings")]
    public float upForce;
    public float downForce;
    /// <summary>
    /// AdjustYVelocity treats maxPullDownVel and maxJumpVel as the lower and upper edges of a band
    /// of allowed vertical speeds.
    /// </summary>
    public float maxJumpVel;
    public float maxPullDownVel;
    /// <summary>
    /// Its child SpriteRenderers are tinted by SetGooToAcidic; Start defaults it to the parent, or
    /// to this object when there is no parent.
    /// </summary>
    public GameObject targetParentSpriteObject;
    public Color targetColor;

    [Header("Swallowing Slime Kinetic Settings")]
    public int numberOfAttacksToFree;
    public float timeUntilAttacksReset;

    [Header("Slippery Slime Settings")]
    public int startingSize = 1;

    [Header("Effects")]
    public string onEnterEffect;
    public string onExitEffect;

    private Color prevColor;

    private SpriteRenderer[] targetSpriteRenderers;
    private SpriteRenderer sprite;
    private Collider2D col;
    private PhysObject physObj;
    /// <summary>
    /// World point one collider height below the block's position, set in Start for Acidic goo; a
    /// dissolving block is destroyed once its centre passes below it.
    /// </summary>
    private Vector3 bottomOfAcidCol;
    private bool madeAcidic;
    /// <summary>
    /// Seconds the acidic tint lasts; changeBackTimer counts fixed steps up to it in
    /// AcidResetCheck.
    /// </summary>
    private float timeUnitlChangeBack;
    private float changeBackTimer;

    /// <summary>
    /// Velocity recorded in FixedUpdate, before the physics step that reports a collision, so
    /// merging compares speeds from before the impact.
    /// </summary>
    private Vector2 prevVelocity;

    /// <summary>
    /// PhysObjects the block currently affects. Entries can become null when objects are destroyed,
    /// and the update and exit code prune those.
    /// </summary>
    private List<PhysObject> inObjects = new List<PhysObject>();
    /// <summary>
    /// Colliders that the trigger callbacks skip; kinetic swallowing adds objects carrying their
    /// own GooBlock here, and entries are only ever added.
    /// </summary>
    private List<Collider2D> ignoreList = new List<Collider2D>();

    private bool playerCaught;
    private bool stopTrackingPlayer;
    private int attackNum;
    private float attackResetTimer;
    private float damageTimer;

    private bool setPlayersPhys = true;

    private int gooSize;
    private int lastCheck;

    /// <summary>
    /// Splat that collects this block's painted tiles; merged blocks join their splats and hand the
    /// result to the new block.
    /// </summary>
    private GooSplat gooSplat;

    private bool launched;
    private bool inAir;
    private Vector2 launchedXVel;

    /// <summary>
    /// Second entry of the manager's tile IDs for this goo type, so that array needs at least two
    /// entries.
    /// </summary>
    private GameObject slipperySlimePrefab;

    private EffectTrigger effectTrigger;
    // Use this for initialization
    void Start()
    {
        // Caches components and sets up per-type state. Acidic and Slippery goo cast the collider
        // to BoxCollider2D, so they need one.
        sprite = GetComponent<SpriteRenderer>();
        col = GetComponent<Collider2D>();
        // Looks on this object, then its parents, then its children; physObj may stay null, which
        // FixedUpdate allows but SlipperyGooEffects does not.
        physObj = GetComponent<PhysObject>();
        if (physObj == null)
        {
            physObj = GetComponentInParent<PhysObject>();
            if (physObj == null)
            {
                physObj = GetComponentInChildren<PhysObject>();
            }
            
        }

        if (targetParentSpriteObject == null)
        {
            if (transform.parent != null)
            {
                targetParentSpriteObject = transform.parent.gameObject;
            }
            else
            {
                targetParentSpriteObject = gameObject;
            }

        }
         
        switch(gooType) 
        {
            case GooType.Acidic:
                // Example: position y 5 and box height 2 give a bottom at y 3.
                bottomOfAcidCol = transform.position - new Vector3(0, ((BoxCollider2D)col).size.y, 0);
                break;
            case GooType.Swallowing:
                break;
            case GooType.Slippery:
                gooSize = startingSize;
                lastCheck = Mathf.FloorToInt(transform.position.x);


                bool newTile = false;
                slipperySlimePrefab = GooManager.instance.GetTileIDsFromType(gooType)[1];
                GameObject slime = null;
                Vector3 tilePos = Vector3.zero;

                LayerMask mask = 1 << LayerMask.NameToLayer("Default");

                // Probes straight down for ground up to 1.5 collider heights, on the Default layer
                // only.
                RaycastHit2D hit2D = Physics2D.Raycast(transform.position, Vector2.down, ((BoxCollider2D)col).size.y * 1.5f, mask);

                if (hit2D.collider != null)
                {
                    tilePos = hit2D.point;
                    // Snaps the hit to the centre of the tile beneath it: a hit at (3.2, 1.0)
                    // gives (3.5, 0.5).
                    tilePos.y = Mathf.Floor(tilePos.y) - .5f;
                    tilePos.x = Mathf.Ceil(tilePos.x) - .5f;
                   
                    GooManager.ValidityStatus status = GooManager.instance.CheckTileValidity(hit2D.collider.gameObject, tilePos);
                    if(status == GooManager.ValidityStatus.Pass)
                    {                        
                        newTile = true;
                        slime = GooManager.instance.PlaceGoo(tilePos, slipperySlimePrefab);

                    }
                }

                // A clone made by GrowSize receives its splat through SetGooSplat right after
                // Instantiate, before this Start runs, so the merged splat is kept instead of a
                // new one being made.
                if(gooSplat == null)
                {
                    gooSplat = new GameObject().AddComponent<GooSplat>();
                    gooSplat.name = " Goo Splat";
                    gooSplat.blockOverride = true;
                    // An infinite lifetime keeps the splat's tiles alive.
                    gooSplat.Initialize(Mathf.Infinity, GooType.Slippery);
                    if (newTile)
                        gooSplat.AddToWatchList(slime.GetComponent<GooTile>());
                }

                break;



        }

        effectTrigger = GetComponent<EffectTrigger>();
    }

    /// <summary>
    /// Order per physics step: tracked objects, the player's escape, the acid timeout, slippery
    /// painting, and then the velocity record that merging reads.
    /// </summary>
    void FixedUpdate()
    {
       
        if (inObjects.Count > 0)
        {
            UpdateInObjects();
        }

        if (playerCaught)
        {
            PlayerEscapeCheck();
        }

        if (madeAcidic)
        {
            AcidResetCheck();
        }

        if(gooType == GooType.Slippery)
        {
            SlipperyGooEffects();
        }

        if (physObj != null)
        {
            if (physObj.GetRB().velocity != prevVelocity)
            {
                prevVelocity = physObj.GetRB().velocity;
            }

            // A launched block is told not to bounce when it hits something.
            if (physObj.GetLaunched())
            {
                physObj.SetBounceOnHit(false);
            }
        }

        
    }

    /// <summary>
    /// Applies per-type effects to each tracked object. It removes entries in place and steps i
    /// back, so the next entry is not skipped.
    /// </summary>
    private void UpdateInObjects()
    {
        for (int i = 0; i < inObjects.Count; i++)
        {

            // Acidic goo also drops an object whose edged bounds stop overlapping the goo, even if
            // no exit callback fired; OnTriggerStay2D adds it back while it still touches.
            if (inObjects[i] == null || (gooType == GooType.Acidic && !Tools.EdgedBounds(inObjects[i].GetCol()).Intersects(col.bounds)))
            {
                ReleaseObject(inObjects[i]);
                inObjects.RemoveAt(i);
                i--;
                continue;
            }

            // Runs once for each player entry. Inside FixedUpdate Time.deltaTime equals the fixed
            // step, so with timeUntilDamage 0.5 and steps of 0.02, each hit comes 26 steps after
            // the last.
            if(madeAcidic && inObjects[i] is Player)
            {
                if (damageTimer >= timeUntilDamage)
                {
                    // Damages the Player.player singleton, not the list entry.
                    Player.player.hurtBox.Damage(1, new Vector2(), 0, null, 0, false);
                    damageTimer = 0;

                }
                else
                {
                    damageTimer += Time.deltaTime;
                }
                
            }

            switch (gooType)
            {
                case GooType.Acidic:

                    AcidicGooEffects(inObjects[i], i);

                    break;

                case GooType.Swallowing:

                    SwallowingSlimeEffects(inObjects[i]);


                    break;
                default:

                    break;
            }
        }
    }

    /// <summary>
    /// UpdateInObjects has already removed null entries, so the Kinetic branch can use inObject
    /// directly.
    /// </summary>
    private void SwallowingSlimeEffects(PhysObject inObject)
    {
        switch (blockType)
        {
            case BlockType.Static:

                if (inObject != null)
                {
                    ////Y VELOCITY CHECK
                    inObject.SetVel(AdjustYVelocity(inObject));
                    LimitPlayerMovement(inObject);
                }

                break;
            case BlockType.Kinetic:

                // Another goo block is never swallowed: its collider is ignored from then on and
                // it is released.
                if (inObject.GetComponentInChildren<GooBlock>())
                {
                    ignoreList.Add(inObject.GetCol());
                    ReleaseObject(inObject);

                    return;
                }

                // Parenting makes the caught object move with the block.
                if (inObject.transform.parent != gameObject.transform)
                {
                    inObject.transform.parent = transform;
                }

                inObject.SetVel(Vector2.zero);

                if (inObject is Player)
                {
                    Player.player.SetDontMove(true);
                    playerCaught = true;
                }

                // Exact position equality; once centred, the object's velocity is held at zero for
                // two fixed steps. Otherwise it moves downForce units per second, e.g. 4 × 0.02 =
                // 0.08 per step.
                if (inObject.transform.position == transform.position)
                {
                    inObject.HoldVel(Vector2.zero, Time.fixedDeltaTime * 2f);
                }
                else
                {
                    inObject.transform.position = Vector3.MoveTowards(inObject.transform.position, transform.position, downForce * Time.deltaTime);
                }

                break;

        }




    }

    /// <summary>
    /// Only objects holding an Acidic GooBlock are dissolved; other objects, such as the player,
    /// are only tracked for damage.
    /// </summary>
    private void AcidicGooEffects(PhysObject inObject, int listPos)
    {
        if (inObject.GetComponent<GooBlock>() || inObject.GetComponentInChildren<GooBlock>())
        {
            GooBlock dissolveBlock = inObject.GetComponent<GooBlock>();

            if (dissolveBlock == null)
            {
                dissolveBlock = inObject.GetComponentInChildren<GooBlock>();
            }

            if (dissolveBlock.gooType == GooType.Acidic)
            {
                // Freezing Y and rotation stops physics from moving the block, because
                // DissolveObject positions the parent's transform directly.
                inObject.GetRB().constraints = RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezeRotation;

                DissolveObject(dissolveBlock, listPos);
            }

        }

    }

    /// <summary>
    /// Needs physObj. Paints goo under the leading edge while the block moves sideways.
    /// </summary>
    private void SlipperyGooEffects()
    {

        // Records the horizontal part of the velocity on the first step with a held velocity;
        // landing clears it again.
        if (launchedXVel == Vector2.zero && physObj.GetHoldVel())
        {
            launchedXVel = physObj.GetRB().velocity;
            launchedXVel.y = 0;
        }
        

        if (physObj.GetRB().velocity.x != 0)
        {   
            GameObject slime = null;

            // The layer bits are distinct, so the sum equals a bitwise OR of Default and
            // GooBorder.
            LayerMask mask = (1 << LayerMask.NameToLayer("Default")) +
                (1 << LayerMask.NameToLayer("GooBorder"));

            Vector3 rayPos = transform.position;

            // A positive dot product means the block is moving along its right axis, so the ray
            // starts at the right edge; otherwise it starts at the left edge.
            if (Vector3.Dot(transform.right, (Vector3)physObj.GetRB().velocity.normalized) > 0)
            {
                rayPos.x = rayPos.x + ((BoxCollider2D)col).size.x * .5f;
            }
            else
            {
                rayPos.x = rayPos.x - ((BoxCollider2D)col).size.x * .5f;
            }
           
            RaycastHit2D[] hit2D = Physics2D.RaycastAll(rayPos, Vector2.down * 1.2f, ((BoxCollider2D)col).size.y * 1.5f, mask);
           
            GooTile hitTile = null;

            if (hit2D.Length > 0)
            {
                // Only the first hit in the array is taken as the ground.
                lastCheck = Mathf.FloorToInt(transform.position.x);


                if (hit2D[0].collider != null)
                {
                    if (inAir)
                    {
                        inAir = false;
                        launchedXVel = Vector2.zero;
                    }


                    Vector2 position = hit2D[0].point;
                    // Uses Round rather than the Floor used in Start, so a hit at y 0.98 still
                    // gives the tile centre 0.5.
                    position.y = Mathf.Round(position.y) - .5f;
                    position.x = Mathf.Ceil(position.x) - .5f;


                    if (GooManager.instance.CheckTileValidity(hit2D[0].collider.gameObject, position) == GooManager.ValidityStatus.Pass)
                    {
                        // Paints only tiles whose cell above is free, so only exposed surfaces get
                        // goo.
                        if (Tools.GetTileMapCollision(hit2D[0].collider.gameObject,
                            new Vector2(position.x, position.y + 1)) == Tools.CollisionStates.Free)
                        {
                            slime = GooManager.instance.PlaceGoo(position, slipperySlimePrefab);

                            gooSplat.AddToWatchList(slime.GetComponent<GooTile>());
                        }
                            

                    }

                }
                else
                {
                    inAir = true;
                }
            }

        }
    }

    /// <summary>
    /// Pushes vertical speed back toward the allowed band by one step. With maxJumpVel 2,
    /// maxPullDownVel -3 and downForce 1, y 5 becomes 4 and y 2.5 becomes 1.5. With upForce 2, y -6
    /// becomes -4. Speeds inside the band are returned unchanged.
    /// </summary>
    private Vector2 AdjustYVelocity(PhysObject inObject)
    {
        if (inObject.GetRB().velocity.y > maxJumpVel)
        {
            float newY = Mathf.MoveTowards(
                inObject.GetRB().velocity.y, maxPullDownVel, downForce);

            Vector2 newVel = inObject.GetRB().velocity;
            newVel.y = newY;

            return newVel;
        }
        else if (inObject.GetRB().velocity.y < maxPullDownVel)
        {
            float newY = Mathf.MoveTowards(
                inObject.GetRB().velocity.y, maxJumpVel, upForce);

            Vector2 newVel = inObject.GetRB().velocity;
            newVel.y = newY;

            return newVel;
        }

        return inObject.GetRB().velocity;
    }

    /// <summary>
    /// The walk limit applies only while maxWalkVel still equals the manager's default, so it acts
    /// once and does not compound. With a default of 6 and a limiter of 0.5, maxWalkVel becomes 3
    /// and the current velocity is halved a single time. Vertical speed is left alone while the
    /// player is jumping.
    /// </summary>
    private void LimitPlayerMovement(PhysObject inObject)
    {
        if (inObject is Player)
        {
            ((Player)inObject).SetJumpForgive(Time.deltaTime * 2);
            if (Player.player.maxWalkVel == GooManager.instance.maxPlayerWalkSpeed)
            {
                ((Player)inObject).maxWalkVel = GooManager.instance.maxPlayerWalkSpeed * walkSpeedLimiter;
                Vector2 newVel = inObject.GetRB().velocity;
                newVel.x *= walkSpeedLimiter;
                if (!((Player)inObject).CheckActState(Player.ActionState.Jumping))
                {
                    newVel.y *= walkSpeedLimiter;
                }
                ((Player)inObject).SetVel(newVel);
            }

        }
    }

    /// <summary>
    /// Undoes everything this block changed on an object. Any parent the object had is cleared,
    /// even one other than this block.
    /// </summary>
    public void ReleaseObject(PhysObject obj)
    {
        if (obj != null)
        {
            obj.transform.parent = null;

            if (obj is Player)
            {
                ((Player)obj).SetDontMove(false);

                // Puts the manager's default walk speed back, so LimitPlayerMovement can apply
                // again on the next entry.
                if (Player.player.maxWalkVel != GooManager.instance.maxPlayerWalkSpeed)
                {
                    ((Player)obj).maxWalkVel = GooManager.instance.maxPlayerWalkSpeed;
                }
            }
            obj.EndHoldVel();
        }

    }


    private void DissolveObject(GooBlock dissolveBlock, int listPos)
    {

        dissolveBlock.SetGooToAcidic(Mathf.Infinity);

        if (dissolveBlock.transform.parent.GetComponent<BoxCollider2D>() != null)
        {
            BoxCollider2D bCol = dissolveBlock.transform.parent.GetComponent<BoxCollider2D>();
            Vector3 center = dissolveBlock.transform.position + new Vector3(0, bCol.size.y * .5f, 0);

            if (center.y < bottomOfAcidCol.y)
            {
                Destroy(dissolveBlock.transform.parent.gameObject);
            }
            else
            {

                Vector3 newPos = dissolveBlock.transform.position;
                

                newPos.y = Mathf.MoveTowards(newPos.y, bottomOfAcidCol.y - ((bCol.size.y * .5f) + 1), dissolveSpeed);

                dissolveBlock.transform.parent.position = newPos;
            }

        }


    }

    /// <summary>
    /// Each attack the caught player makes counts once, in the first step of its active frames:
    /// the timer is held at zero through them and runs between attacks, dropping the count after
    /// timeUntilAttacksReset without one. Once the attack that reaches numberOfAttacksToFree is
    /// over, the player is let go, and the stay callback leaves it out until it has left the goo.
    /// </summary>
    private void PlayerEscapeCheck()
    {
        if (!Player.player.GetAtkCon().CanInterupt())
        {
            if (attackResetTimer > 0)
            {
                attackNum++;
            }
            attackResetTimer = 0;
        }
        else if (attackNum > 0 && attackNum >= numberOfAttacksToFree)
        {
            attackNum = 0;
            playerCaught = false;
            SetStopTrackingPlayer(true);
            ReleaseObject(Player.player);
            // Removes every entry for the player, so no duplicate can catch it again.
            inObjects.RemoveAll(obj => obj == Player.player);
        }
        else
        {
            // Example: with timeUntilAttacksReset 1 and 0.02-second steps, the count is cleared
            // after 50 steps without an attack.
            attackResetTimer += Time.fixedDeltaTime;
            if (attackResetTimer >= timeUntilAttacksReset)
            {
                attackNum = 0;
            }
        }
    }


    /// <summary>
    /// Counts fixed steps until timeUnitlChangeBack, then ends the acidic state and restores the
    /// saved colour. A change time of infinity never ends.
    /// </summary>
    private void AcidResetCheck()
    {

        if (changeBackTimer >= timeUnitlChangeBack)
        {
            madeAcidic = false;
            changeBackTimer = 0;
            damageTimer = 0;

            if (targetSpriteRenderers.Length > 0)
            {
                for (int i = 0; i < targetSpriteRenderers.Length; i++)
                {
                    targetSpriteRenderers[i].color = prevColor;
                }
            }
        }
        else
        {
            changeBackTimer += Time.fixedDeltaTime;
        }




    }

    /// <summary>
    /// Both blocks get this callback for the same contact, so only one side may grow. The larger
    /// block grows; on equal sizes the one with the higher x speed grows, and equal speeds merge
    /// nothing.
    /// </summary>
    private void CheckSlipperyGooCollision(GooBlock inBlock, int xDir, Vector2 passVeloctiy)
    {
        // Blocks too big to merge into any size prefab stay as they are.
        if (inBlock.gooSize + gooSize > GooManager.instance.slipperySizePrefabs.Length)
            return;
        // Both colliders become triggers before the choice, so the pair stops pushing each other
        // whichever side grows.
        inBlock.col.isTrigger = true;
        col.isTrigger = true;

        Vector2 releaseVelocity = Vector2.zero;

        // The faster block's full velocity carries into the merge: (3, 0) against (-5, 1) gives
        // (-5, 1).
        if(Mathf.Abs(prevVelocity.x) > Mathf.Abs(inBlock.prevVelocity.x))
        {
            releaseVelocity = prevVelocity;
        }
        else
        {
            releaseVelocity = inBlock.prevVelocity;
        }

        if(gooSize > inBlock.gooSize)
        {
            GrowSize(inBlock, xDir, releaseVelocity);

        }
        else
        {
            if(inBlock.gooSize == gooSize)
            {
                if(Mathf.Abs(prevVelocity.x) > Mathf.Abs(inBlock.prevVelocity.x))
                {
                    GrowSize(inBlock, xDir, releaseVelocity);
                }

            }
        }

    }

    /// <summary>
    /// Sizes add up, so sizes 1 and 2 spawn slipperySizePrefabs[2]. The new block appears one unit
    /// up and one unit toward the other block, holds the joined splat and takes the faster velocity
    /// without bouncing.
    /// </summary>
    private void GrowSize(GooBlock inBlock, int xDir, Vector2 passVelocity)
    {

        int newSize = inBlock.gooSize + gooSize;
        Vector3 newPos = Vector3.zero;
        GooBlock sizeUpBlock = null;

        gooSplat.JoinSplat(inBlock.gooSplat);

        Destroy(inBlock.gameObject);
        // Destroy waits for the end of the frame, so deactivating at once stops this block's
        // updates and collisions right away.
        gameObject.SetActive(false);

        if (newSize <= GooManager.instance.slipperySizePrefabs.Length)
        {

            newPos = transform.position;
            newPos.x += xDir;
            newPos.y += 1;

            GameObject clone = Instantiate(GooManager.instance.slipperySizePrefabs[newSize - 1], newPos, Quaternion.identity);

            sizeUpBlock = clone.GetComponent<GooBlock>();

            if (sizeUpBlock != null)
            {
                sizeUpBlock.SetGooSplat(gooSplat);

                sizeUpBlock.GetComponent<PhysObject>().SetVel(passVelocity);
                sizeUpBlock.GetComponent<PhysObject>().SetBounceOnHit(false);
            }
            

            Destroy(gameObject);

        }
        else
        {
            Destroy(inBlock.gameObject);
        }
    }

    
       
    /// <summary>
    /// Acidifies only Acidic goo. A new call replaces the timeout but keeps the elapsed time: after
    /// 3 seconds, a changeTime of 5 reverts the colour 2 seconds later.
    /// </summary>
    public void SetGooToAcidic(float changeTime)
    {
        if (gooType == GooType.Acidic)
        {
            timeUnitlChangeBack = changeTime;

            if (targetParentSpriteObject != null)
            {
                targetSpriteRenderers = targetParentSpriteObject.GetComponentsInChildren<SpriteRenderer>();

                // Only the first renderer's colour is saved, and it is restored to all of them.
                // Renderers with different tints come back uniform.
                // A block already acidified keeps the colour saved before its first change.
                if (!madeAcidic && targetSpriteRenderers != null && targetSpriteRenderers.Length > 0 && targetSpriteRenderers[0] != null)
                {
                    prevColor = targetSpriteRenderers[0].color;
                }

                for (int i = 0; i < targetSpriteRenderers.Length; i++)
                {
                    targetSpriteRenderers[i].color = targetColor;
                }
            }
            madeAcidic = true;
        }
    }


    /// <summary>
    /// Called when the player leaves, so the stay callback may track the player again and damage
    /// restarts from zero.
    /// </summary>
    private void ResetBlock()
    {
        SetStopTrackingPlayer(false);
        SetPlayerPhysChange(true);
        damageTimer = 0;
    }

    /// <summary>
    /// Releases every tracked object so none stays parented, frozen or slowed. For a kinetic block
    /// with a parent, the whole parent object is destroyed.
    /// </summary>
    public void DestroyGoo()
    {
        for(int i = 0; i < inObjects.Count; i++)
        {
            
            ReleaseObject(inObjects[i]);
        }
        inObjects.Clear();

        if(blockType == BlockType.Kinetic && transform.parent != null)
        {
            Destroy(transform.parent.gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
        
    }

    public void SetPlayerPhysChange(bool inBool)
    {
        setPlayersPhys = inBool;
    }

    public void SetStopTrackingPlayer(bool inBool)
    {
        stopTrackingPlayer = inBool;
    }

    /// <summary>
    /// GrowSize calls this on a fresh clone before its Start runs.
    /// </summary>
    public void SetGooSplat(GooSplat newSplat)
    {
        gooSplat = newSplat;
    }

    /// <summary>
    /// The parameter col hides the collider field of the same name, so in these callbacks col is
    /// the other collider.
    /// </summary>
    void OnTriggerEnter2D(Collider2D col)
    {

        if (effectTrigger != null && col.GetComponent<Player>() != null)
        {
            effectTrigger.AnimPlayEffect(onEnterEffect);
        }

        // Goo chunks are consumed instead of tracked: an acidic chunk acidifies acidic goo for the
        // chunk's lifetime, and every chunk is destroyed and dropped from the list.
        if (col.gameObject.GetComponent<GooChunk>())
        {

            GooChunk chunk = col.gameObject.GetComponent<GooChunk>();

            switch (chunk.gooType)
            {
                case GooType.Acidic:

                    if (gooType == GooType.Acidic)
                    {

                        SetGooToAcidic(chunk.lifeTime);
                    }

                    break;
            }

            Destroy(chunk.gameObject);
            inObjects.Remove(chunk.GetComponent<PhysObject>());

            return;

        }
        

        switch (gooType)
        {
            case GooType.Swallowing:
                // Enemy and Anchor objects are never affected.
                if (col.tag == "Enemy" || col.tag == "Anchor")
                {
                    return;
                }

                if (ignoreList.Contains(col)) { return; }


                // Tracks the PhysObject on the collider or on one of its parents; Enter does not
                // check for duplicates.
                if (col.GetComponentInParent<PhysObject>() != null)
                {
                    PhysObject obj = col.GetComponentInParent<PhysObject>();
                    inObjects.Add(obj);
                }

                break;

            case GooType.Acidic:
                if (col.tag == "Enemy" || col.tag == "Anchor")
                {
                    return;
                }
                if (ignoreList.Contains(col)) { return; }

                if (col.GetComponentInParent<PhysObject>() != null)
                {
                    PhysObject obj = col.GetComponentInParent<PhysObject>();
                    inObjects.Add(obj);
                }

                break;
            case GooType.Slippery:
                if(col.tag == "Enemy" || col.tag == "Anchor")
                {
                    return;
                }

                    break;
        }



    }

    /// <summary>
    /// Adds touching objects that are missing from the list each step, which brings back objects
    /// dropped by the acid bounds check. The player stays out while stopTrackingPlayer is set.
    /// </summary>
    void OnTriggerStay2D(Collider2D col)
    {
        if(col.tag == "Enemy" || col.tag == "Anchor")
        {
            return;
        }

        switch (gooType)
        {
            case GooType.Acidic:
            case GooType.Swallowing:
                if (ignoreList.Contains(col)) { return; }

                if (col.GetComponentInParent<PhysObject>() != null)
                {
                    PhysObject obj = col.GetComponentInParent<PhysObject>();

                    if (obj is Player && stopTrackingPlayer)
                    {
                        return;
                    }

                    if (!inObjects.Contains(obj))
                    {
                        inObjects.Add(obj);
                    }

                }
                break;
        }



    }

    /// <summary>
    /// Only an exit from a collider on the tracked PhysObject's own GameObject matches an entry.
    /// Null entries are pruned on the way, and the loop stops at the first match.
    /// </summary>
    void OnTriggerExit2D(Collider2D col)
    {

        if (effectTrigger != null && col.GetComponent<Player>() != null)
        {
            effectTrigger.AnimPlayEffect(onExitEffect);
        }

        if (ignoreList.Contains(col)) { return; }


        for (int i = 0; i < inObjects.Count; i++)
        {
            if (inObjects[i] != null)
            {
                if (col.gameObject == inObjects[i].gameObject)
                {
                    ReleaseObject(inObjects[i]);

                    if (inObjects[i] is Player)
                    {
                        ResetBlock();
                    }

                    inObjects.RemoveAt(i);

                    break;
                }

            }
            else
            {
                inObjects.RemoveAt(i);
                i--;
            }
            
        }



    }

    /// <summary>
    /// The new block appears on the other block's side: this block at x 5 and the other at x 4,
    /// unrotated, give a positive dot product and an xDir of -1.
    /// </summary>
    void OnCollisionEnter2D(Collision2D col)
    {
        if(gooType == GooType.Slippery)
        {
            if (col.gameObject.GetComponent<GooBlock>() != null)
            {
                GooBlock block = col.gameObject.GetComponent<GooBlock>();

                if (block.gooType == GooType.Slippery)
                {
                    CheckSlipperyGooCollision(block, Vector3.Dot(transform.right, transform.position - col.transform.position) > 0 ? -1 : 1, prevVelocity);
                    
                }
            }
        }
    }

    /// <summary>
    /// Releases all tracked objects whenever the block is destroyed, including by GrowSize.
    /// </summary>
    void OnDestroy()
    {
        DestroyGoo();
    }


}
