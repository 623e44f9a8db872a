/*
 * Moves the object each frame by the camera's movement divided by depth. For example, depth 2
 * follows half the camera's motion and depth 1 moves with it fully.
 */
using UnityEngine;

public class Parallax : MonoBehaviour
{
    public float depth = 2f;

    public bool lockX;
    public bool lockY;

    public bool adjustAtStart;

    private Transform mainCam;


    private Vector3 prevCamPos = new Vector3(0f, 0f, 0f);
    private Vector3 currPos;
    private float x;
    private float y;

    // Use this for initialization
    void Awake()
    {

    }

    void Start()
    {

    }


    // Update is called once per frame
    void Update()
    {
        if (mainCam == null)
        {
            if (Camera.main != null)
            {
                mainCam = Camera.main.transform;
            }
            else
            {
                return;
            }
        }

        currPos = transform.position;

        // A depth of 0 becomes 1 to avoid dividing by zero.
        if (depth == 0)
        {
            depth = 1;
        }

        // Dividing by infinity gives 0, so layers hold still during a cutscene.
        float inversedDepth = CutsceneEvent.active ? Mathf.Infinity : depth;

        if (!lockX)
            currPos.x += (mainCam.position.x - prevCamPos.x) / inversedDepth;

        if (!lockY)
            currPos.y += (mainCam.position.y - prevCamPos.y) / inversedDepth;

        transform.position = currPos;

        // Updated even during a cutscene, so camera motion in a cutscene is never caught up
        // afterwards.
        prevCamPos = mainCam.position;
    }
}
