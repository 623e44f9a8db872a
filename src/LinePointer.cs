/*
 * Draws a two-point line from this object to a target each frame. A set targetObject overwrites
 * any position given by SetTargetPos.
 */
using UnityEngine;

public class LinePointer : MonoBehaviour
{

    LineRenderer myLineRenderer;
    Vector3 myPosition;
    public GameObject targetObject;
    Vector3 targetPosition;

    // Use this for initialization
    void Start()
    {
        myLineRenderer = gameObject.GetComponent<LineRenderer>();
        if(myLineRenderer==null)
        {
            // Without a LineRenderer the component removes itself.
            Destroy(this);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(targetObject!=null)
        {
            targetPosition = targetObject.transform.position;
        }
        myPosition = gameObject.transform.position;
        myLineRenderer.SetPosition(0, myPosition);
        myLineRenderer.SetPosition(1, targetPosition);
    }

    public void SetTargetPos(Vector3 newPos)
    {
        targetPosition = newPos;
    }
}
