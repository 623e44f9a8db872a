using UnityEngine;

/// <summary>
/// While enabled, keeps physObject on the target's position with no velocity of its own.
/// </summary>
public class FollowObject : MonoBehaviour {
    public GameObject target;
    public PhysObject physObject;

    void FixedUpdate() {
        if (physObject == null || target == null) return;
        physObject.GetRB().MovePosition(target.transform.position);
        physObject.SetVel(Vector2.zero);
    }
}
