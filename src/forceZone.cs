/*
 * Moves physics objects inside a trigger area in one of two ways. A conveyor belt first absorbs
 * matching belts beyond its right edge into one wide collider, then slides objects along its right
 * axis on every trigger-stay and gives them that speed as velocity when they leave; a wall belt
 * affects only a hanging player. A magnet zone keeps a list of magnetic objects that entered and
 * pushes each along dir, with strength from a curve of its distance to the zone's top. Objects
 * that settle near the top are parked by parenting them to the zone.
 */
using System.Collections.Generic;
using UnityEngine;

public class ForceZone : MonoBehaviour
{
    public enum ZoneType
    {
        ConveyorBelt,
        MagnetZone
    }
    public ZoneType zoneType = ZoneType.ConveyorBelt;
    public bool isActive;
    public float speed;

    [Header("Conveyor Variables")]
    public bool isWall;
    public float wallBoost;

    [Header("Magnet Variables")]
    public Vector2 dir;
    /// <summary>
    /// Sampled at distance-to-top divided by zone height, so 0 is at the top edge and 1 is a full
    /// height away.
    /// </summary>
    public AnimationCurve strengthFalloff;

    private BoxCollider2D col;
    /// <summary>
    /// Objects pulled by the magnet; the player is listed itself while carrying a magnetic object.
    /// </summary>
    private List<PhysObject> movingObjects = new List<PhysObject>();
    /// <summary>
    /// Holding means the player is listed while carrying a magnetic object; targeting means the
    /// player's hook is on a listed anchor that is not yet grabbed.
    /// </summary>
    private bool playerHoldingMag;
    private bool playerTargetingMag;
    private bool playerInZone;
    private PhysObject playerHookTar;

    // Start is called before the first frame update
    void Start()
    {
        col = GetComponent<BoxCollider2D>();

        if(zoneType == ZoneType.ConveyorBelt)
        {
            MergeConveyors();
        }        
    }

    /// <summary>
    /// Probes just past the right edge (col.size.x / 2 + 0.5 along transform.right) on the Trigger
    /// layer. A belt found there with the same right vector and speed is absorbed: this collider
    /// grows to span both and the other object is destroyed. The call then repeats, so a row of
    /// matching belts to the right is taken in one by one.
    /// </summary>
    private void MergeConveyors()
    {       
        // Bit mask with only the Trigger layer set.
        LayerMask maskTriggers = 1 << LayerMask.NameToLayer("Trigger");
        BoxCollider2D other = (BoxCollider2D)Physics2D.OverlapPoint(col.bounds.center + transform.right * (col.size.x / 2 + 0.5f), maskTriggers);

        Tools.DrawX(col.bounds.center + transform.right * col.size.x, 0.2f, Color.red, 1f);
        if (other != null && other.transform.right == transform.right)
        {
            ForceZone otherForceZone = other.gameObject.GetComponent<ForceZone>();

            if (otherForceZone != null && otherForceZone.speed == speed)
            {
                Tools.DrawArrowLine(transform.position, other.transform.position, 0.5f, Color.green, 2f);

                // The new centre is the midpoint of this belt's left edge and the other's right
                // edge. Two 4-wide belts side by side give an 8-wide collider centred on their
                // shared edge.
                Vector2 newPos = (col.bounds.center - transform.right * ((col.size.x / 2)) + (other.bounds.center + other.transform.right * (other.size.x / 2))) / 2;
                // offset is in local space, so the world midpoint is converted back.
                col.offset = transform.InverseTransformPoint(newPos);
                col.size = ((col.size.x + other.size.x) * Vector2.right) + (col.size.y * Vector2.up);
                Destroy(other.gameObject);
                MergeConveyors();
            }
        }
    }

    /// <summary>
    /// Each stay call moves the object directly by speed * fixedDeltaTime along transform.right,
    /// not through its velocity.
    /// </summary>
    private void OnTriggerStay2D(Collider2D other)
    {
        if (isActive)
        {
            if (zoneType == ZoneType.ConveyorBelt)
            {
                PhysObject obj = other.GetComponent<PhysObject>();

                if (obj)
                {
                    // Wall belts move only the player, and only while it hangs and is not rising;
                    // other objects are left alone.
                    if (isWall)
                    {
                        if (obj is Player)
                        {
                            ((Player)obj).SetDontHang(true);

                            if (!((Player)obj).CheckActState(Player.ActionState.Hanging) || obj.GetRB().velocity.y > 0)
                            {
                                return;
                            }

                            // When the vertical gap between the belt's bounds and the player's
                            // edged bounds is under two physics steps of travel (speed 3 at 0.02 s
                            // gives 0.12), the player's velocity is set to wallBoost upward.
                            if (Tools.DistBetweenBounds(col.bounds, Tools.EdgedBounds(obj.GetCol())).y < 2f * speed * Time.fixedDeltaTime)
                            {
                                obj.SetVel(Vector2.up * wallBoost);
                            }
                        }
                        else
                        {
                            return;
                        }
                    }

                    obj.transform.position += transform.right * speed * Time.fixedDeltaTime;
                }
            }
        }
    }

    private void FixedUpdate()
    {
        // Magnet pushes and player tracking run once per physics step, and only while active.
        if (isActive && zoneType == ZoneType.MagnetZone)
        {
            UpdateObjectMovement();
            UpdatePlayerInformation();
        }
    }

    private void UpdateObjectMovement()
    {
        if(movingObjects.Count > 0)
        {
            for (int i = 0; i < movingObjects.Count; i++)
            {
                // Make sure if player is targetting this object, remove cautiously from the list.
                if (Player.player.GetHookTar() != null && Player.player.GetHookTar() == movingObjects[i])
                {
                    // A hooked anchor stays listed and is remembered, so UpdatePlayerInformation
                    // can swap it for the player once grabbed; any other hooked object is released
                    // from the magnet.
                    if(movingObjects[i].tag == "Anchor")
                    {
                        playerTargetingMag = true;
                        playerHookTar = movingObjects[i];
                    }
                    else
                    {
                        RemoveObjectFromList(movingObjects[i]);
                    }                    
                }
                else
                {
                    // Distance to the top-centre of the zone's bounds drives both the parking
                    // checks and the falloff curve.
                    float distToCol = Tools.QuickDist(movingObjects[i].transform.position, ColTopPoint(col));

                    if (movingObjects[i].transform.parent != transform)
                    {
                        if (movingObjects[i].GetRB().velocity.y <= 0)
                        {
                            // An unparked object that is falling or still, and within half the
                            // zone height of the top, is parked: parented to the zone and tagged
                            // Anchor. For the player, the grabbed object is tagged and the player
                            // stopped. A parked object gets no push this step.
                            if (distToCol < col.bounds.size.y * 0.5f)
                            {
                                movingObjects[i].transform.SetParent(transform);

                                if (movingObjects[i] == Player.player)
                                {
                                    if (Player.player.GetGrabTar() != null)
                                    {
                                        Player.player.GetGrabTar().tag = "Anchor";
                                        Player.player.SetVel(Vector2.zero);
                                    }
                                }
                                else
                                {
                                    movingObjects[i].tag = "Anchor";
                                }


                                continue;
                            }
                        }
                    }

                    if (movingObjects[i].transform.parent == transform)
                    {
                        if (movingObjects[i].GetRB().velocity.y <= 0)
                        {
                            // A parked object that is not rising and stays within 0.8 of the zone
                            // height is held still for two physics steps instead of being pushed.
                            if (distToCol < col.bounds.size.y * 0.8f)
                            {
                                movingObjects[i].HoldVel(Vector2.zero, Time.fixedDeltaTime * 2f);
                                continue;
                            }
                        }
                    }

                    // Adds to the current velocity every step. With a zone 4 high and an object 2
                    // from the top, the push is dir * speed * strengthFalloff(0.5).
                    movingObjects[i].SetVel(movingObjects[i].GetRB().velocity + dir * (speed * strengthFalloff.Evaluate(distToCol / col.bounds.size.y)));
                }
            }
        }
    }

    private void UpdatePlayerInformation()
    {
        // Holding ends when the player grabs and hooks nothing. While targeting, grabbing the
        // remembered anchor switches to holding: the anchor leaves the list but stays parented,
        // and the player is listed in its place. Grabbing anything else cancels the target.
        if (playerHoldingMag)
        {
            if (Player.player.GetGrabTar() == null && Player.player.GetHookTar() == null)
            {
                RemoveObjectFromList(Player.player);
                playerHoldingMag = false;
            }
        }
        else if (playerTargetingMag)
        {
            if (playerHookTar == Player.player.GetGrabTar())
            {
                playerHoldingMag = true;
                playerTargetingMag = false;

                if (movingObjects.Contains(playerHookTar))
                {
                    RemoveObjectFromList(playerHookTar, true, false);
                }

                AddObjectToList(Player.player);
                playerHookTar = null;
            }
            else if (Player.player.GetGrabTar() != null && Player.player.GetGrabTar() != playerHookTar)
            {
                playerTargetingMag = false;
                playerHookTar = null;
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Entries are added only while active and only in magnet zones; the player is listed only
        // if already carrying a magnetic object.
        if (isActive)
        {
            if (zoneType == ZoneType.MagnetZone)
            {
                // Detect Player And Held Object
                if (other.tag == "Player")
                {
                    if (Player.player.GetGrabTar() != null && Player.player.GetGrabTar().magnetic)
                    {
                        AddObjectToList(Player.player);
                        playerHoldingMag = true;
                    }

                    playerInZone = true;
                }
                else if (other.GetComponent<PhysObject>() != null)
                {
                    PhysObject obj = other.GetComponent<PhysObject>();

                    if (obj.magnetic)
                    {
                        AddObjectToList(obj);
                    }
                }
            }
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        // Exit handling runs even while inactive; a leaving magnet object is released and dropped
        // from the list.
        if (zoneType == ZoneType.MagnetZone)
        {
            for (int i = 0; i < movingObjects.Count; i++)
            {
                if (movingObjects[i].gameObject == other.gameObject)
                {
                    RemoveObjectFromList(movingObjects[i]);
                }
            }
        }
        else if(zoneType == ZoneType.ConveyorBelt)
        {
            if (!isWall)
            {
                PhysObject obj = other.GetComponent<PhysObject>();

                if (obj)
                {
                    // Leaving a floor belt turns the belt speed into real velocity, since inside
                    // the belt objects were moved by position only.
                    obj.GetRB().velocity += (Vector2)transform.right * speed;
                }
            }
        }
    }

    /// <summary>
    /// Undoes a listing. It restores the PhysObject tag (on the grabbed object for the player),
    /// optionally unparents, ends any velocity hold and zeroes velocity. removeParenting false
    /// keeps an anchor parked.
    /// </summary>
    void RemoveObjectFromList(PhysObject physObj, bool removeSingle = true, bool removeParenting = true)
    {        
        if (physObj == Player.player)
        {
            playerHoldingMag = false;

            if (Player.player.GetGrabTar() != null)
            {
                Player.player.GetGrabTar().tag = "PhysObject";
            }

            playerInZone = false;
        }
        else
        {
            physObj.tag = "PhysObject";
        }

        if (removeParenting)
        {
            physObj.transform.SetParent(null);
        }

        physObj.EndHoldVel();
        physObj.SetVel(Vector2.zero);
        Debug.Log("Removed " + physObj.name);

        if (removeSingle)
        {
            movingObjects.Remove(physObj);
        }
    }

    void AddObjectToList(PhysObject physObj)
    {
        movingObjects.Add(physObj);
        Debug.Log("Added " + physObj.name);
    }

    public void Deactivate()
    {
        // Passing false leaves the list unchanged during the loop; Clear then empties it in one
        // go.
        for (int i = 0; i < movingObjects.Count; i++)
        {
            RemoveObjectFromList(movingObjects[i], false);
        }

        movingObjects.Clear();

        isActive = false;
        gameObject.SetActive(false);
    }

    public void Activate()
    {
        isActive = true;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Centre of the top edge of the collider's world-space bounds.
    /// </summary>
    Vector2 ColTopPoint(Collider2D col)
    {
        Vector2 point = Vector2.zero;

        point = (Vector2)col.bounds.center + new Vector2(0, col.bounds.extents.y);

        return point;
    }
}
