/*
 * A Movable that carries dynamic rigidbodies. While such a body is inside its trigger, it is
 * parented to tarParent so the platform's motion moves it. It is unparented when it leaves or when
 * the platform teleports back. If the player is under the platform when it is destroyed, the
 * player is detached.
 */
using System.Collections.Generic;
using UnityEngine;

public class MovingPlatform : Movable
{
    public Transform tarParent; //The transform held temporarily by objects.  Default is top transform.
    protected List<GameObject> parentedObjects;

    protected override void Initialize()
    {
        base.Initialize();

        parentedObjects = new List<GameObject>();
        if (tarParent == null)
            tarParent = transform;
    }

    //Handles parenting
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (parentedObjects == null || other ==  null || other.gameObject == null)
            return;

        //Parent object if not already parented
        if(!parentedObjects.Contains(other.gameObject) && other.gameObject.layer != LayerMask.NameToLayer("Trigger") && other.attachedRigidbody != null && other.attachedRigidbody.bodyType == RigidbodyType2D.Dynamic)
        {
            // Only dynamic bodies outside the Trigger layer are taken, and each object is added
            // once.
            parentedObjects.Add(other.gameObject);
            other.gameObject.transform.SetParent(tarParent);
        }
    }

    //Handles unparenting
    private void OnTriggerExit2D(Collider2D other)
    {
        if (parentedObjects == null || other == null || other.gameObject == null)
            return;

        if (parentedObjects.Contains(other.gameObject))
        {
            parentedObjects.Remove(other.gameObject);
            other.gameObject.transform.SetParent(null);
        }
    }

    private void OnDestroy()
    {
        // Detaching the player keeps it from being destroyed along with the platform's children.
        if(GetComponentInChildren<Player>() != null)
            Player.player.transform.parent = null;
    }

    public override void OnTeleport()
	{
		// Riders are dropped before a teleport so they are not carried back with the platform.
		foreach(GameObject go in parentedObjects)
		{
			go.transform.parent = null;
		}
		parentedObjects.Clear();
    	}
}
