/*
 * Links a top and a bottom Room through a 2D collider area, caching the collider's size and the
 * main camera's CameraMovement at start. In the editor it draws its bounds when
 * debugTransitionBounds is set. It draws the collider box with both diagonals, split into upper
 * and lower halves in separate colours when groundedOnly is set. It also draws a line between
 * topFitRoom and bottomFitRoom and spheres at cameraEntryPoint and at each room's
 * cameraFuturePosition.
 */
using UnityEngine;

public class VerticalTransition : MonoBehaviour
{
    static VerticalTransition lastTransition;
    public Color gizmo;

    public Room topRoom;
    public Room bottomRoom;

    /// <summary>
    /// Filled from the collider's world-space bounds in Start and refreshed in OnDrawGizmos.
    /// </summary>
    [HideInInspector]
    public float width;
    [HideInInspector]
    public float height;


    public bool groundedOnly;
    public bool downwardsOnly;
    public bool upwardsOnly;

    public bool debugTransitionBounds;

    [HideInInspector]
    public Vector3 railTopEnd = new Vector3();
    [HideInInspector]
    public Vector3 railBottomEnd = new Vector3();

    [HideInInspector]
    public bool topToBottom;
    [HideInInspector]
    public bool bottomToTop;

    private CameraMovement cameraMovement;
    private Player player;

    private bool wasGrounded;
    private bool transitioning;
    private bool transitionUnlocked;
    private bool lockTransition;

    private Vector3 topFitRoom;
    private Vector3 bottomFitRoom;

    private Vector3 cameraEntryPoint;

    public bool allowPosCorrection;
    Vector3 playerEntryPosition;

    private float transitionCompletion;

    public bool groundedValidated;

    public bool onTransition;

    // Start is called before the first frame update
    void Start()
    {
        // Looks up CameraMovement on Camera.main instead of searching the scene, so the main
        // camera must carry that component.
        cameraMovement = Camera.main.GetComponent<CameraMovement>();
        // Collider bounds are world-space and axis-aligned, so a rotated collider yields the size
        // of its enclosing box.
        width = GetComponent<Collider2D>().bounds.size.x;
        height = GetComponent<Collider2D>().bounds.size.y;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void UpdateEntryPoint()
    {

    }

    public void TerminateTransition()
    {
    }

    public void UpdateTransitionCompletion(float value)
    {
    }



    void OnTriggerEnter2D(Collider2D other)
    {
    }



    void CheckGroundOnly()
    {
    }

    void OnTriggerExit2D(Collider2D other)
    {
        // Reacts only to objects tagged Player, and only once Start has found a CameraMovement.
        if (other.tag == "Player" && cameraMovement != null)
        {
        }
    }

    void SetTransitionWay()
    {

    }



    public void CalculateCameraPositionOnTransition()
    {

    }

    void OnDrawGizmos()
    {
        if (debugTransitionBounds)
        {
            // Recomputed here because Start does not run in edit mode, where these gizmos are also
            // drawn.
            width = GetComponent<Collider2D>().bounds.size.x;
            height = GetComponent<Collider2D>().bounds.size.y;

            Gizmos.color = new Color(0.5f, 0.5f, 1, 1);
            // Full mode draws the collider rectangle plus both diagonals in one colour.
            if (!groundedOnly)
            {
                Gizmos.DrawLine(transform.position + new Vector3( width / 2,  height / 2, 0),
                    transform.position + new Vector3(width / 2, -height / 2, 0));
                Gizmos.DrawLine(transform.position + new Vector3(width / 2, -height / 2, 0),
                    transform.position + new Vector3(-width / 2, -height / 2, 0));
                Gizmos.DrawLine(transform.position + new Vector3(-width / 2, -height / 2, 0),
                    transform.position + new Vector3(-width / 2, height / 2, 0));
                Gizmos.DrawLine(transform.position + new Vector3(-width / 2, height / 2, 0),
                    transform.position + new Vector3(width / 2, height / 2, 0));
                Gizmos.DrawLine(transform.position + new Vector3(width / 2, height / 2, 0),
                    transform.position + new Vector3(-width / 2, -height / 2, 0));
                Gizmos.DrawLine(transform.position + new Vector3(-width / 2, height / 2, 0),
                    transform.position + new Vector3(width / 2, -height / 2, 0));
            }
            else {
                // Grounded mode splits the box at the collider's vertical centre and draws the
                // upper half with its own diagonals in this colour.
                Gizmos.color = new Color(0.8f, 0.5f, 1, 1);
                Gizmos.DrawLine(transform.position + new Vector3(width / 2, height / 2, 0),
                    transform.position + new Vector3(width / 2, 0, 0));
                Gizmos.DrawLine(transform.position + new Vector3(width / 2, 0, 0),
                    transform.position + new Vector3(-width / 2, 0, 0));
                Gizmos.DrawLine(transform.position + new Vector3(-width / 2, 0, 0),
                    transform.position + new Vector3(-width / 2, height / 2, 0));
                Gizmos.DrawLine(transform.position + new Vector3(-width / 2, height / 2, 0),
                    transform.position + new Vector3(width / 2, height / 2, 0));
                Gizmos.DrawLine(transform.position + new Vector3(width / 2, height / 2, 0),
                    transform.position + new Vector3(-width / 2, 0, 0));
                Gizmos.DrawLine(transform.position + new Vector3(-width / 2, height / 2, 0),
                    transform.position + new Vector3(width / 2, 0, 0));

                // The lower half gets a second colour so the two halves can be told apart.
                Gizmos.color = new Color(0.5f, 0.8f, 1, 1);
                Gizmos.DrawLine(transform.position + new Vector3(width / 2, 0, 0),
                    transform.position + new Vector3(width / 2, -height / 2, 0));
                Gizmos.DrawLine(transform.position + new Vector3(width / 2, -height / 2, 0),
                    transform.position + new Vector3(-width / 2, -height / 2, 0));
                Gizmos.DrawLine(transform.position + new Vector3(-width / 2, -height / 2, 0),
                    transform.position + new Vector3(-width / 2, 0, 0));
                Gizmos.DrawLine(transform.position + new Vector3(-width / 2, 0, 0),
                    transform.position + new Vector3(width / 2, 0, 0));
                Gizmos.DrawLine(transform.position + new Vector3(width / 2, 0, 0),
                    transform.position + new Vector3(-width / 2, -height / 2, 0));
                Gizmos.DrawLine(transform.position + new Vector3(-width / 2, 0, 0),
                    transform.position + new Vector3(width / 2, -height / 2, 0));

            }

            // Drawn in whichever colour the branch above set last.
            Gizmos.DrawLine(topFitRoom, bottomFitRoom);
            Gizmos.color = gizmo;
            // Spheres use the inspector gizmo colour. The two room spheres read each Room's
            // cameraFuturePosition, so both topRoom and bottomRoom must be assigned.
            Gizmos.DrawSphere(cameraEntryPoint, 0.5f);
            Gizmos.DrawSphere(topRoom.cameraFuturePosition, 0.5f);
            Gizmos.DrawSphere(bottomRoom.cameraFuturePosition, 0.5f);


        }

    }
}
