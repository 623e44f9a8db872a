/*
 * Each frame, moves this object to the main camera's screen point of the followed object plus an
 * offset; with no target set, it stays where it is.
 */
using UnityEngine;

public class FollowObjectInCanvasSpace : MonoBehaviour
{
    public GameObject ObjToFollow;
    [HideInInspector]
    public Vector3 positonOffset;

    // Update is called once per frame
    void Update()
    {
        if(ObjToFollow != null)
        {
            transform.position = Camera.main.WorldToScreenPoint(ObjToFollow.transform.position + positonOffset);
        }
    }
}
