/*
 * Sits between a left and a right Room. It measures its 2D collider's world size at Start and,
 * with debugTransitionBounds on, draws that box, its diagonals and both rooms' future camera
 * positions as gizmos.
 */
using UnityEngine;

public class HorizontalTransition : MonoBehaviour
{
    public Room leftRoom;
    public Room rightRoom;

    /// <summary>
    /// The default curve maps 0 to 0 and 1 to 1 in a straight line.
    /// </summary>
    public AnimationCurve transitionBehaviour = AnimationCurve.Linear (0, 0, 1, 1);
    public bool debugTransitionBounds;

    [HideInInspector] public Vector3 railLeftEnd;
    [HideInInspector] public Vector3 railRightEnd;

    [HideInInspector] public bool leftToRight;
    [HideInInspector] public bool rightToLeft;



    [HideInInspector]
    public float width;
    [HideInInspector]
    public float height;

    CameraMovement cameraMovement;
    bool transitionUnlocked;
    bool lockTransition;


    Vector3 leftFitRoom;
    Vector3 rightFitRoom;
    Vector3 cameraEntryPoint;
    bool allowPosCorrection;
    Vector3 railDesiredPosition;


    // Start is called before the first frame update
    void Start ()
    {
        // The trigger handlers check this for null, so they do nothing when the main camera has no
        // CameraMovement.
        cameraMovement = Camera.main.GetComponent<CameraMovement> ();

        // Bounds are in world space, so width and height include the object's scale.
        width = GetComponent<Collider2D> ().bounds.size.x;
        height = GetComponent<Collider2D> ().bounds.size.y;
    }



    private void OnTriggerEnter2D (Collider2D other)
    {

        // Only objects tagged "Player" pass this filter.
        if (other.tag == "Player" && cameraMovement != null)
        {

        }
    }

    private void OnTriggerExit2D (Collider2D other)
    {

        if (other.tag == "Player" && cameraMovement != null)
        {

        }
    }

    // Update is called once per frame
    void Update ()
    {

    }


    void CalculateConverterTranslator ()
    {


    }

    public void CalculateCameraPositionOnTransition ()
    {

    }

    void OnDrawGizmos ()
    {
        if (debugTransitionBounds)
        {
            // Size is read again here, since Start does not run in edit mode; this keeps the drawn
            // box in step with collider edits.
            width = GetComponent<Collider2D> ().bounds.size.x;
            height = GetComponent<Collider2D> ().bounds.size.y;

            // Box
            Gizmos.color = new Color (0.5f, 0.5f, 1, 1);
            // The box is centered on transform.position, so a collider with an offset is drawn
            // shifted from its real bounds.
            Gizmos.DrawLine (transform.position + new Vector3 (width / 2, height / 2), transform.position + new Vector3 (width / 2, -height / 2));
            Gizmos.DrawLine (transform.position + new Vector3 (width / 2, -height / 2), transform.position + new Vector3 (-width / 2, -height / 2));
            Gizmos.DrawLine (transform.position + new Vector3 (-width / 2, -height / 2), transform.position + new Vector3 (-width / 2, height / 2));
            Gizmos.DrawLine (transform.position + new Vector3 (-width / 2, height / 2), transform.position + new Vector3 (width / 2, height / 2));
            // The two diagonals cross at the center.
            Gizmos.DrawLine (transform.position + new Vector3 (width / 2, height / 2), transform.position + new Vector3 (-width / 2, -height / 2));
            Gizmos.DrawLine (transform.position + new Vector3 (-width / 2, height / 2), transform.position + new Vector3 (width / 2, -height / 2));

            Gizmos.DrawLine (leftFitRoom, rightFitRoom);
            Gizmos.color = Color.yellow;

           
            Gizmos.DrawSphere (cameraEntryPoint, 0.5f);

            Gizmos.DrawLine (leftFitRoom, rightFitRoom);

            
            // Both rooms must be assigned while debugging is on.
            Gizmos.DrawSphere (rightRoom.cameraFuturePosition, 0.5f);
            Gizmos.DrawSphere (leftRoom.cameraFuturePosition, 0.5f);
        }
    }
}
