/*
 * Places objectTransform between its position at Start and desiredPosition, using lerpIndex as a
 * percent; for example, 50 puts it halfway.
 */
using UnityEngine;

public class LerpObjectPosition : MonoBehaviour
{

    public Transform objectTransform;
    private Vector3 startingPosition;
    public Vector3 desiredPosition;
    [Range(0,100)]
    public float lerpIndex;

    private void Start()
    {
        if(objectTransform!=null)
        {
            startingPosition = objectTransform.transform.position;
        }
    }

    private void Update()
    {
        if (objectTransform != null)
        {
            objectTransform.transform.position = Vector3.Lerp(startingPosition, desiredPosition, lerpIndex * 0.01f);
        }
    }
}
