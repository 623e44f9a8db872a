/*
 * Enemy that runs its state updates only near the camera and, while `charging` is set, checks each
 * physics step for a wall in the facing direction. On impact it damages its own hurtBox and ends
 * the charge.
 */
using UnityEngine;

public class Charger : Enemy
{
    [Header("Charger Options")]
    public bool charging;
    public int wallHitDamage = 1;
    public Vector2 wallHitKnockback = Vector2.right;

    private void Start()
    {
        Initialize();
    }

    // Update is called once per frame
    private void FixedUpdate()
    {
        if (GetHitStop())
        {
            UpdateHitstop();
            return;
        }
        PhysUpdates();

        if (Tools.OnCamera(transform.position, 30))
        {
            UpdateStates();
            if (charging)
            {
                CheckCharge();
            }
        }

    }
    private void CheckCharge()
    {
        if (CheckWall(FacingMult(), false))
        {
            Debug.Log("Doof!");
            // Knockback x is negated against FacingMult, so it pushes back from the wall that was
            // hit; y is used unchanged.
            hurtBox.Damage(wallHitDamage, new Vector2(wallHitKnockback.x * -FacingMult(), wallHitKnockback.y));
            charging = false;
        }
    }
}
