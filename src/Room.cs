/*
 * Describes a rectangular camera area centred on this object's transform and sized by roomSize,
 * and answers geometric questions about it. FitPoint moves a wanted camera centre so the
 * orthographic view stays inside the rectangle, and can record which edges it hit. IsPointInside
 * and ClosestPointInside test and clamp points against the half-size that FitPoint and
 * OnDrawGizmos store in roomExtent. Each frame the room passes itself to the scene's
 * CameraMovement through CameraSimulation.
 */
using UnityEngine;

public class Room : MonoBehaviour
{
    /// <summary>
    /// Half the view height used when fitting. FitPoint may replace it for a single call and then
    /// restores it.
    /// </summary>
    public float cameraOrthoSize;
    public Vector2 roomSize;

    [HideInInspector]
    public Vector2 roomExtent;

    [HideInInspector]
    public bool cameraStuckLeft;

    [HideInInspector]
    public bool cameraStuckRight;

    [HideInInspector]
    public bool cameraStuckUp;

    [HideInInspector]
    public bool cameraStuckDown;

    public bool debugRoomBounds;

    private CameraMovement camMov;


    [HideInInspector]
    public Vector3 cameraFuturePosition;
    [HideInInspector]
    public CameraMovement.CameraHorState roomHorState = CameraMovement.CameraHorState.MovingRight;
    [HideInInspector]
    public CameraMovement.CameraVerState roomVerState = CameraMovement.CameraVerState.MovingUp;

    [HideInInspector]
    public float horizontalMove, verticalMove;

    /// <summary>
    /// Bounds are inclusive, so a point exactly on an edge counts as inside. It reads the
    /// roomExtent last stored, not roomSize.
    /// </summary>
    public bool IsPointInside(Vector3 point)
    {
        bool inside = true;
        inside &= point.x <= transform.position.x + roomExtent.x;
        inside &= point.x >= transform.position.x - roomExtent.x;
        inside &= point.y <= transform.position.y + roomExtent.y;
        inside &= point.y >= transform.position.y - roomExtent.y;
        return inside;
    }
    /// <summary>
    /// Clamps x and y separately and leaves z as it is. For example, with the room at the origin
    /// and roomExtent (5,3), the point (8,-4,z) becomes (5,-3,z).
    /// </summary>
    public Vector3 ClosestPointInside(Vector3 point)
    {
        Vector3 result = point;
        if (point.x > transform.position.x + roomExtent.x)
            result.x = transform.position.x + roomExtent.x;
        if (point.x < transform.position.x - roomExtent.x)
            result.x = transform.position.x - roomExtent.x;
        if (point.y > transform.position.y + roomExtent.y)
            result.y = transform.position.y + roomExtent.y;
        if (point.y < transform.position.y - roomExtent.y)
            result.y = transform.position.y - roomExtent.y;
        return result;
    }

    public Vector3 FitPoint(Vector3 point, CutsceneEvent currentCutscene = null, bool checkingForCamera = false) {
        // The current size is saved so an active cutscene's aimedSize can drive this one fit and
        // be put back before returning.
        float previousSize = cameraOrthoSize;

        if (CutsceneEvent.active && currentCutscene != null) {
            cameraOrthoSize = currentCutscene.aimedSize;
        }

        Vector3 fittedPoint = point;
        roomExtent = roomSize * 0.5f;
        if (checkingForCamera) {
            cameraStuckLeft = false;
            cameraStuckRight = false;
            cameraStuckUp = false;
            cameraStuckDown = false;
        }
        float viewTop = point.y + cameraOrthoSize;
        float viewBottom = point.y + -cameraOrthoSize;
        float viewRight = point.x + cameraOrthoSize * 1.77777779f;
        float viewLeft = point.x + -cameraOrthoSize * 1.77777779f;
        // Only one horizontal side is corrected, and the right side wins. Example: room at x 0,
        // roomSize.x 40 (extent 20), cameraOrthoSize 5 and point.x 15 give a half-width of about
        // 8.89. viewRight is then about 23.89, which passes the edge at 20, so x becomes about
        // 11.11.
        if (viewRight >= transform.position.x + roomExtent.x)
        {
            fittedPoint.x = transform.position.x + roomExtent.x - cameraOrthoSize * 1.77777779f;
            if (checkingForCamera)
            {
                cameraStuckRight = true;
            }
        }
        else if (viewLeft <= transform.position.x - roomExtent.x)
        {
            fittedPoint.x = transform.position.x - roomExtent.x + cameraOrthoSize * 1.77777779f;
            if (checkingForCamera)
            {
                cameraStuckLeft = true;
            }
        }
        if (viewTop >= transform.position.y + roomExtent.y)
        {
            fittedPoint.y = transform.position.y + roomExtent.y - cameraOrthoSize;
            if (checkingForCamera)
            {
                cameraStuckUp = true;
            }
        }
        else if (viewBottom <= transform.position.y - roomExtent.y)
        {
            fittedPoint.y = transform.position.y - roomExtent.y + cameraOrthoSize;
            if (checkingForCamera)
            {
                cameraStuckDown = true;
            }
        }
        // When the view is taller than the room, no edge fit can work, so y is centred on the room
        // and the edge result above is overridden. For example, roomSize.y 8 with cameraOrthoSize
        // 5 gives a 10-unit view.
        if (viewTop - viewBottom > roomSize.y)
        {
            fittedPoint.y = transform.position.y;
            if (checkingForCamera)
            {
                cameraStuckUp = true;
            }
            cameraStuckDown = true;
        }
        // The same rule applies horizontally: a view wider than the room centres x.
        if (viewRight - viewLeft > roomSize.x)
        {
            fittedPoint.x = transform.position.x;
            if (checkingForCamera)
            {
                cameraStuckLeft = true;
            }
            cameraStuckRight = true;
        }
        cameraOrthoSize = previousSize;
        return fittedPoint;
    }
    void Start()
    {
        camMov = FindObjectOfType<CameraMovement>();
    }

    // Update is called once per frame
    void Update()
    {
        // Needs Start to have found a CameraMovement first.
        camMov.CameraSimulation(this);
    }

    void OnDrawGizmos()
    {
        if (debugRoomBounds)
        {
            // Recomputed here so the outline follows roomSize in the editor without FitPoint
            // having run.
            roomExtent = roomSize * 0.5f;

            Gizmos.color = Color.yellow;

            Gizmos.DrawLine(transform.position + new Vector3(roomExtent.x, roomExtent.y, 0),
                transform.position + new Vector3(-roomExtent.x, roomExtent.y, 0));
            Gizmos.DrawLine(transform.position + new Vector3(-roomExtent.x, roomExtent.y, 0),
                transform.position + new Vector3(-roomExtent.x, -roomExtent.y, 0));
            Gizmos.DrawLine(transform.position + new Vector3(-roomExtent.x, -roomExtent.y, 0),
                transform.position + new Vector3(roomExtent.x, -roomExtent.y, 0));
            Gizmos.DrawLine(transform.position + new Vector3(roomExtent.x, -roomExtent.y, 0),
                transform.position + new Vector3(roomExtent.x, roomExtent.y, 0));

        }

    }
}
