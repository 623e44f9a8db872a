using UnityEngine;

public class AddToIgnoreHitbox : MonoBehaviour
{
    /// <summary>
    /// Shared by all instances; nothing here fills the array.
    /// </summary>
    public static RipjawHitbox[] damageBoxes = new RipjawHitbox[2];  //There should only ever be two of these

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
