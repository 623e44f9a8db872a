using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The aim cursor: moved by the stick, or put on the mouse when mouse aiming is on, kept within
/// range of the player, in unscaled time because aiming slows the game. It locks onto hookable
/// objects near it and collects the two tether targets.
/// </summary>
public class Cursor : MonoBehaviour
{
    public static bool aimWithMouse;

    public float speed = 15f;
    public bool isTether;
    public bool useArrow;           //Throw aiming: the cursor points along the aim

    private float range;
    private float lockRadius;
    private List<PhysObject> tetherTars = new List<PhysObject>();

    public void Setup(float newRange, float newLockRadius)
    {
        range = newRange;
        lockRadius = newLockRadius;
    }

    void Update()
    {
        Vector2 origin = Player.player.transform.position;
        Vector2 pos = CustomInput.lastWasKeyboard && aimWithMouse ? InputParser.MousePos() : (Vector2)transform.position + InputParser.LAnalog() * speed * Time.unscaledDeltaTime;
        Vector2 offset = pos - origin;
        if (offset.magnitude > range)
        {
            offset = offset.normalized * range;
        }
        transform.position = new Vector3(origin.x + offset.x, origin.y + offset.y, transform.position.z);
        if (useArrow && offset != Vector2.zero)
        {
            transform.rotation = Quaternion.Euler(0f, 0f, Tools.Angle(offset, Vector2.right));
        }
    }

    public Vector2 DirTo(Vector3 from)
    {
        return ((Vector2)(transform.position - from)).normalized;
    }

    /// <summary>
    /// The hookable object nearest the cursor within the lock radius, or null.
    /// </summary>
    public PhysObject GetLockTar()
    {
        PhysObject best = null;
        float bestDist = float.MaxValue;
        foreach (Collider2D hit in Physics2D.OverlapCircleAll(transform.position, lockRadius))
        {
            PhysObject phys = hit.GetComponent<PhysObject>();
            float dist = Tools.QuickDist(transform.position, hit.bounds.center);
            if (phys != null && phys.hookable && phys != Player.player && dist < bestDist)
            {
                best = phys;
                bestDist = dist;
            }
        }
        return best;
    }

    public void LockTether()
    {
        PhysObject tar = GetLockTar();
        if (tar != null && tetherTars.Count < 2 && !tetherTars.Contains(tar))
        {
            tetherTars.Add(tar);
        }
    }

    public void ClearTethers()
    {
        tetherTars.Clear();
    }

    public PhysObject[] GetTetherTars()
    {
        return tetherTars.ToArray();
    }
}
