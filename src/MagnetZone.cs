/*
 * A trigger zone that collects magnetic PhysObjects from the PhysObject layer into physList
 * through the trigger callbacks. While active with its collider enabled, each physics step pushes
 * every listed object that is awake and centered inside the zone upward. The pullCurve scales that
 * push by how high the object sits in the zone. An object moving slower than 1 can be attached
 * when it touches the magnet or an already attached object; it becomes a sleeping kinematic child,
 * so items stack. Turning the zone off or disabling it releases everything.
 */
using System.Collections.Generic;
using UnityEngine;

public class MagnetZone : MonoBehaviour
{
    public Collider2D magnet;
    public float speed;
    public AnimationCurve pullCurve;
    public bool dontParent;

    private Collider2D col;
    public bool active = true;
    private List<PhysObject> physList = new List<PhysObject>();
    /// <summary>
    /// Holds GameObjects rather than PhysObjects, so membership is checked through phys.gameObject.
    /// </summary>
    private List<GameObject> attachedList = new List<GameObject>();
    private Vector2 lastPos = Vector2.zero;
    private ContactFilter2D filter = new ContactFilter2D();

    private void Awake()
    {
        col = GetComponent<Collider2D>();

        // Used only by the upward cast in CheckAttach.
        filter.SetLayerMask((1 << LayerMask.NameToLayer("Default")) + (1 << LayerMask.NameToLayer("PhysObject")));
    }

    private void FixedUpdate()
    {
        if(active && col.enabled)
        {
            UpdatePhys();
        }
        else
        {
            // Iterates backwards because Remove shrinks physList.
            for (int i = physList.Count - 1; i >= 0; i--)
            {
                Remove(physList[i]);
            }
        }

        lastPos = transform.position;
    }

    private void OnDisable()
    {
        for (int i = physList.Count - 1; i >= 0; i--)
        {
            Remove(physList[i]);
        }
    }

    private void UpdatePhys()
    {
        PhysObject phys;

        float maxHeight = col.bounds.size.y;
        // The top edge's y, used with maxHeight to measure depth into the zone.
        float currentDist = col.bounds.center.y + col.bounds.extents.y;

        Vector2 newVel;
        for(int i = 0; i < physList.Count; i++)
        {
            phys = physList[i];
            if(!attachedList.Contains(phys.gameObject) && col.bounds.Contains(phys.GetCol().bounds.center) && phys.GetRB().IsAwake())
            {
                // Time.deltaTime returns the fixed step inside FixedUpdate.
                newVel = Vector2.up * speed * Time.deltaTime;
                // For a zone 4 tall with its top at y 10, an object centered at y 8 gives 1 - 2/4
                // = 0.5, so the curve is read at 0.5. The bottom edge reads 0 and the top reads 1.
                newVel *= pullCurve.Evaluate(1f - ((currentDist - phys.GetCol().bounds.center.y) / maxHeight));

                // Speed is sampled before the push is added.
                bool slowMagnet = phys.GetRB().velocity.magnitude < 1f;
                phys.GetRB().velocity += newVel;

                if(slowMagnet && !dontParent)
                {
                    CheckAttach(phys);
                }
            }
        }
    }

    private bool CheckAttach(PhysObject phys)
    {
        // Only the first three hits of the short upward cast are examined.
        RaycastHit2D[] rays = new RaycastHit2D[3];
        phys.GetRB().Cast(Vector2.up, filter, rays, 0.05f);

        for(int i = 0; i < rays.Length; i++)
        {
            if (rays[i].collider != null)
            {
                // Touching an attached object counts like touching the magnet, so a chain can grow
                // downward.
                if(rays[i].collider == magnet || attachedList.Contains(rays[i].collider.gameObject))
                {
                    attachedList.Add(phys.gameObject);
                    phys.GetRB().isKinematic = true;
                    phys.transform.parent = transform;
                    phys.GetRB().velocity = Vector2.zero;
                    phys.GetRB().Sleep();
                    return true;
                }
            }
        }

        return false;
    }

    private void Add(PhysObject phys)
    {
        // Rejects duplicates, so the Enter and Stay callbacks can both call this safely; nothing
        // is added while inactive.
        if(active && phys != null && phys.magnetic && !physList.Contains(phys))
        {
            Debug.Log("Add " + phys.name);
            physList.Add(phys);
        }
    }

    private void Remove(PhysObject phys)
    {
        if (phys != null && physList.Contains(phys))
        {
            Debug.Log("Remove " + phys.name);
            physList.Remove(phys);

            // Attached objects are made dynamic again and unparented to the scene root.
            if(attachedList.Contains(phys.gameObject))
            {
                attachedList.Remove(phys.gameObject);
                phys.GetRB().isKinematic = false;
                phys.transform.parent = null;
            }
        }
    }

    /// <summary>
    /// Turning off only clears active, and the next FixedUpdate releases all objects. Turning on
    /// cycles the collider off and on.
    /// </summary>
    public void Toggle(bool activate)
    {
        active = activate;

        if(activate)
        {
            col.enabled = false;
            col.enabled = true;
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if(other.gameObject.layer == LayerMask.NameToLayer("PhysObject"))
        {
            Add(other.GetComponent<PhysObject>());
        }
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        // Re-adds bodies that were already overlapping, for example after the zone becomes active
        // again.
        if (other.gameObject.layer == LayerMask.NameToLayer("PhysObject"))
        {
            Add(other.GetComponent<PhysObject>());
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("PhysObject"))
        {
            Remove(other.GetComponent<PhysObject>());
        }
    }

}
