/*
 * Each frame copies this object's camera orthographic size to every camera under it;
 * GetComponentsInChildren also returns the object's own camera, which just gets its own value
 * back.
 */
using UnityEngine;

public class CameraPropertiesCopy : MonoBehaviour
{
    private Camera[] myNestedCameras;
    private Camera mainCamera;

    private void Start()
    {
        myNestedCameras = GetComponentsInChildren<Camera>();

        mainCamera = GetComponent<Camera>();
    }

    private void Update()
    {
        // Children are only resized when this object has its own camera. The array filled in Start
        // is used as is, so cameras added later are not resized.
        if (mainCamera != null)
            for (int i = 0; i < myNestedCameras.Length; i++)
            {
                myNestedCameras[i].orthographicSize = mainCamera.orthographicSize;
            }
    }

    private void RemoveAudioListeners()
    {
        for (int i = 0; i < myNestedCameras.Length; i++)
        {
            Destroy(myNestedCameras[i].GetComponent<AudioListener>());
        }
    }

}
