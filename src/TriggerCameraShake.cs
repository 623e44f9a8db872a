using UnityEngine;

/// <summary>
/// Loads cameraAsset on the camera while a Player is inside the trigger and unloads it on exit or
/// disable.
/// </summary>
public class TriggerCameraShake : MonoBehaviour
{
    public CameraShakeAsset cameraAsset;
    
    // Prop that gets the CameraMovement component in the scene
    public CameraMovement camMov {
        // Looked up lazily because OnDisable or triggers can run before Start.
        get {
            if (privCamMove == null) {
                privCamMove = FindObjectOfType<CameraMovement>();
            }

            return privCamMove;
        }
    }

    private CameraMovement privCamMove;

    private bool unloaded;

    // Start is called before the first frame update
    void Start()
    {
        privCamMove = FindObjectOfType<CameraMovement>();
    }

    private void OnDisable() {
        // Only unloads if this zone's asset is still the loaded one, so disabling it does not
        // clear another zone's shake.
        if (camMov != null && !unloaded && camMov.GetLoadedAsset() == cameraAsset) {
            camMov.UnloadShakeProperties();
            unloaded = true;
        }
    }

    // Loads the properties of the script to the camera
    public void OnTriggerEnter2D(Collider2D other)
    {
        if (other.GetComponent<Player>() != null) {
            if (cameraAsset != null && camMov != null) {
                camMov.LoadShakeProperties(cameraAsset);
                unloaded = false;
            }
        }
            
    }

    // Unload the current properties of the camera
    public void OnTriggerExit2D(Collider2D other)
    {
        if (other.GetComponent<Player>() != null) {
            if (camMov != null && !unloaded) {
                camMov.UnloadShakeProperties();
                unloaded = true;    
            }
        }
    }
}
