/*
 * Moves a wall along a fixed direction every physics step at a speed set by how far ahead the
 * player is along that direction. Below closeDist it moves at closeSpeed, beyond farDist at
 * farSpeed, and in between midCurve blends the two. Afterwards it can be clamped to a range of
 * signed distances from its start position.
 */
using UnityEngine;

public class MovingWall : MonoBehaviour
{
    public Vector2 direction = Vector2.right;
    public float closeSpeed = 5;
    public float farSpeed = 10;
    public float closeDist = 5;
    public float farDist = 10;
    public AnimationCurve midCurve;
    /// <summary>
    /// Minimum (x) and maximum (y) signed distance from the start along direction; the zero vector
    /// turns clamping off.
    /// </summary>
    public Vector2 clampDistance = Vector2.zero;
    private Vector2 startPos;

    // Start is called before the first frame update
    void Start()
    {
        startPos = transform.position;
    }

    void FixedUpdate()
    {
        UpdateMove();
    }

    //Will move the wall
    private void UpdateMove()
    {
        //Relative position in dir
        Vector2 relativePos = Tools.Proj((Player.player.transform.position - transform.position), direction);
        Debug.DrawRay(transform.position, relativePos, Color.white);

        //Scalar
        float dist = Vector2.Dot(relativePos, direction.normalized);
        
        // dist is the player's signed distance ahead of the wall along direction and is negative
        // when the player is behind.
        float tarSpeed;
        if (dist < closeDist)
        {
            tarSpeed = closeSpeed;
        }
        else if (dist > farDist)
        {
            tarSpeed = farSpeed;
        }
        else
        {
            // Example: closeDist 5, farDist 10 and a dist of 7.5 evaluate the curve at 0.5; with a
            // linear curve and speeds 5 and 10, that gives a speed of 7.5.
            dist -= closeDist;
            tarSpeed = Mathf.Lerp(closeSpeed, farSpeed, midCurve.Evaluate(dist / (farDist - closeDist)));
        }

        Tools.DrawArrowRay(transform.position, direction.normalized * tarSpeed, 0.5f, Color.magenta);
        transform.position += (Vector3)(direction.normalized * tarSpeed * Time.deltaTime);

        if (clampDistance != Vector2.zero)
            ClampDist();
    }

    //Clamps the distance of the platform if limited
    private void ClampDist()
    {
        // Signed length of the offset from start projected onto direction, negative when the
        // offset points against direction.
        float projDist = (Tools.Proj(transform.position - (Vector3)startPos, direction).magnitude * 
            ( (Vector2.Angle(transform.position - (Vector3)startPos, direction) < 90)? 1: -1));
        if (projDist < clampDistance.x)
        {
            // Snapping rebuilds the position on the line through startPos, dropping any sideways
            // offset.
            transform.position = startPos + (direction.normalized * clampDistance.x);
        }

        if (projDist > clampDistance.y)
        {
            transform.position = startPos + (direction.normalized * clampDistance.y);
        }
    }

    //Will visual the distance
    private void OnDrawGizmos()
    {
        //Close
        Gizmos.color = Color.green;
        Gizmos.DrawRay((Vector2)transform.position + (direction.normalized * closeDist) + (Tools.Perp(direction.normalized) * 10), -Tools.Perp(direction.normalized) * 20);
        
        //Far
        Gizmos.color = Color.red;
        Gizmos.DrawRay((Vector2)transform.position + (direction.normalized * farDist) + (Tools.Perp(direction.normalized) * 10), -Tools.Perp(direction.normalized) * 20);

        //Clamp
        if (clampDistance != Vector2.zero)
        {
            // Outside play mode the clamp markers follow the object, since startPos is otherwise
            // set only in Start.
            if (!Application.isPlaying)
                startPos = transform.position;

            Tools.DrawCross((Vector3)(startPos + (clampDistance.x * direction.normalized)), 1, Color.white);
            Tools.DrawCross((Vector3)(startPos + (clampDistance.y * direction.normalized)), 1, Color.white);
        }
    }
}
