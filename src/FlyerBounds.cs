/*
 * Trigger volume that gives its own box collider's world bounds to any FlyingRobot on the Enemy
 * layer that enters it, replacing that robot's patrol area; Awake looks up the collider only if
 * none is assigned.
 */
using UnityEngine;

public class FlyerBounds : MonoBehaviour
{
    BoxCollider2D col;

    // Start is called before the first frame update
    void Awake()
    {
        if (col == null)
        {
            col = GetComponent<BoxCollider2D>();
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("Enemy"))
        {
            FlyingRobot flyingRobot = other.gameObject.GetComponent<FlyingRobot>();
            if (flyingRobot != null)
            {
                flyingRobot.SetBounds(col.bounds);
            }
        }
    }
}
