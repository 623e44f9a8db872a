/*
 * When an object tagged Player enters this 2D trigger, starts a camera transition into
 * roomToBeTransitioned, unless CameraMovement already reports that room as current. Before
 * starting, it can copy its own nonzero camera bound values onto the CameraMovement.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class Transition : MonoBehaviour
{
    public Room roomToBeTransitioned;

    [Header("Camera Bounds")]
    public bool overrideCameraBounds;
    public float cameraHorInsideBound;
    public float cameraHorOutsideBound;
    public float cameraHorPushbackBound;
    public float cameraVerInsideBound;
    public float cameraVerInsideOffset;
    public float cameraVerOutsideBound;
    public float cameraVerOutsideOffset;

    [Range(0, 1)]
    public float transitionAccelerationFactor = 0.125f;

    private CameraMovement cameraMovement;

    void Start()
    {
        cameraMovement = FindObjectOfType<CameraMovement>();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void OnTriggerEnter2D(Collider2D col)
    {
        if (col.tag == "Player" && ValidateTransition())
        {
            SetTransition();
        }
    }

    private bool ValidateTransition()
    {
        // Returns false when no CameraMovement was found, so the trigger path never reaches
        // SetTransition without one.
        if (cameraMovement && cameraMovement.GetCurrentRoom() != roomToBeTransitioned)
        {
            return true;
        }
        else return false;
    }

    /// <summary>
    /// Public, so other code can start the transition directly, skipping the Player tag and
    /// current-room checks.
    /// </summary>
    public void SetTransition()
    {
        if (overrideCameraBounds)
            OverrideCameraBounds();

        cameraMovement.StartTransition(this);


    }

    /// <summary>
    /// A field left at 0 means the camera keeps its own value, so 0 itself can never be applied as
    /// an override.
    /// </summary>
    private void OverrideCameraBounds() {
        if (cameraHorInsideBound != 0) cameraMovement.cameraHorInsideBound = cameraHorInsideBound;
        if (cameraHorOutsideBound != 0) cameraMovement.cameraHorOutsideBound = cameraHorOutsideBound;
        if (cameraHorPushbackBound != 0) cameraMovement.cameraHorPushbackBound = cameraHorPushbackBound;
        if (cameraVerInsideBound != 0) cameraMovement.cameraVerInsideBound = cameraVerInsideBound;
        if (cameraVerInsideOffset != 0)cameraMovement.cameraVerInsideOffset = cameraVerInsideOffset;
        if (cameraVerOutsideBound != 0)cameraMovement.cameraVerOutsideBound = cameraVerOutsideBound;
        if (cameraVerOutsideOffset != 0)cameraMovement.cameraVerOutsideOffset = cameraVerOutsideOffset;
    }
}
