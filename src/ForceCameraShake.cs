using UnityEngine;

/// <summary>
/// Applies a shake asset to the main camera for the life of this object.
/// </summary>
public class ForceCameraShake : MonoBehaviour
{
    public CameraShakeAsset shakeSettings;



    // Start is called before the first frame update
    void Start()
    {
        if (shakeSettings != null)
        {
            CameraMovement.main.LoadShakeProperties(shakeSettings);
        }
    }

    private void OnDestroy()
    {
        // Called even when nothing was loaded, so any shake on the camera is cleared when this
        // object goes away.
        CameraMovement.main.UnloadShakeProperties();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
